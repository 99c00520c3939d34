/*
 * Editable view model over one Memo record. Most setters write straight into the wrapped model
 * through SetValueIfChanged. The quote, client and lead contexts only feed display text and, at
 * save time, missing client and lead ids. Attachments are held twice: as view models in
 * Attachments and as raw records on the memo. Add, delete and Save keep the two lists in step.
 * Subtype lists and the subtype-required flag are read from package settings keyed by memo type,
 * or by reminder type for reminders. Commands open the edit window, toggle reminders, save (create
 * when idMemo is zero, otherwise update), delete, and publish events through the global event
 * aggregator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using SytaBex.Models;
using Quoter.ClientView;
using Quoter.Events;
using Quoter.Leads;
using Unity;
using Telerik.Windows.Controls;
using Prism.Events;
using Memo = SytaBex.Models.Memo;
using Quoter.UtilityClasses;
using NLog;
using NLog.Targets;

namespace Quoter.QuoteView.Memos
{
	public class MemoViewModel : ChangedTrackingViewModel<MemoViewModel>
	{
		/// <summary>
		/// Starts as an empty Memo so a view model built with the parameterless constructor, as
		/// MemoWindow does, can be filled property by property.
		/// </summary>
		Memo _memo = new Memo();

		/// <summary>
		/// Only QuoteNumber reads this context. Save takes the attachment quote id from the memo
		/// itself, not from here.
		/// </summary>
		private qtQuote _quoteContext;
		[ChangeTrackingIgnore]
		public qtQuote QuoteContext
		{
			get => _quoteContext;
			set => SetValue(ref _quoteContext, value);
		}

		private ClientViewModel _clientContext;
		[ChangeTrackingIgnore]
		public ClientViewModel ClientContext
		{
			get => _clientContext;
			set => SetValue(ref _clientContext, value);
		}

		private LeadItemViewModel _leadContext;
		[ChangeTrackingIgnore]
		public LeadItemViewModel LeadContext
		{
			get => _leadContext;
			set => SetValue(ref _leadContext, value);
		}

		public ObservableCollection<MemoAttachmentViewModel> Attachments { get; set; } = new ObservableCollection<MemoAttachmentViewModel>();

		#region ViewModel Properties

		public MemoViewModel()
		{
			// Every instance subscribes, so each deletion reaches all live memo view models.
			// Instances that don't hold the attachment are unaffected, because Remove just returns
			// false. Passing false as Prism's keep-alive flag keeps only a weak reference to the
			// subscriber.
			Global.EventAggregator.GetEvent<AttachmentDeleted>().Subscribe(a =>
			{
				this.Attachments.Remove(a);
				this._memo.Attachments?.Remove(a.Attachment);
			}, ThreadOption.UIThread, false);
		}

		public MemoViewModel(Memo memo) : this()
		{
			this.Memo = memo;

			// Images of existing attachments load synchronously here, whereas AttachFileToMemo
			// loads them on a background task.
			if (memo.Attachments != null && memo.Attachments.Count > 0)
			{
				foreach (var attachment in memo.Attachments)
				{
					MemoAttachmentViewModel attachmentVm = new MemoAttachmentViewModel(attachment);
					this.Attachments.Add(attachmentVm);
					attachmentVm.LoadImage();
				}
			}

			// Rebuilds the "time before" offset from the two stored dates. For example, a reminder
			// at 10:00 with notification at 9:30 gives 30 minutes. Save reverses this through
			// CalculateRelativeDate.
			if (memo.ReminderDate.HasValue && memo.ReminderNotificationDate.HasValue)
			{
				var timeSpan = memo.ReminderDate.Value.Subtract(memo.ReminderNotificationDate.Value);
				this.TimeBefore.FromTimeSpan(timeSpan);
			}
		}

		/// <summary>
		/// The setter is private; Save replaces _memo with the object the API returns.
		/// </summary>
		public Memo Memo
		{
			get => _memo;
			private set => _memo = value;
		}

		public string Title
		{
			get => _memo.Title; set
			{
				SetValueIfChanged<string>(_memo.Title, value, (v) => _memo.Title = v);
			}
		}

		public string Notes
		{
			get => _memo.Notes;
			set
			{
				SetValueIfChanged(_memo.Notes, value, v => _memo.Notes = v);
			}
		}

		public string Persons
		{
			get => _memo.Persons;
			set
			{
				SetValueIfChanged(_memo.Persons, value, v => _memo.Persons = v);
			}
		}

		public MemoType MemoType
		{
			get => _memo.MemoType;
			set
			{
				// AvailableSubTypes and SubTypeRequired are computed from MemoType, so both are
				// re-announced when it changes.
				SetValueIfChanged(_memo.MemoType, value, v =>
				{
					_memo.MemoType = v;

					RaisePropertyChanged(nameof(AvailableSubTypes));
					RaisePropertyChanged(nameof(SubTypeRequired));
				});
			}
		}

		public ReminderType ReminderType
		{
			get => _memo.ReminderType;
			set
			{
				// For reminders the subtype settings depend on ReminderType too, hence the same
				// notifications.
				SetValueIfChanged(_memo.ReminderType, value, v =>
				{
					_memo.ReminderType = v;

					RaisePropertyChanged(nameof(AvailableSubTypes));
					RaisePropertyChanged(nameof(SubTypeRequired));
				});
			}
		}

		public string SubType
		{
			get => _memo.SubType;
			set
			{
				SetValueIfChanged(_memo.SubType, value, v => _memo.SubType = v);
			}
		}

		/// <summary>
		/// Maps to the memo's Created field.
		/// </summary>
		public DateTime? Timestamp
		{
			get => _memo.Created;
			set
			{
				SetValueIfChanged(_memo.Created, value, v => _memo.Created = v);
			}
		}

		public DateTime? ReminderDate
		{
			get => _memo.ReminderDate;
			set
			{
				SetValueIfChanged(_memo.ReminderDate, value, v => _memo.ReminderDate = v);
			}
		}

		private Visibility _MemoVisibility = Visibility.Visible;
		[ChangeTrackingIgnore]
		public Visibility MemoVisibility
		{
			get => _MemoVisibility;
			set => this.SetValueIfChanged(ref _MemoVisibility, value);
		}

		[ChangeTrackingIgnore]
		public TimeBeforeSource TimeBefore { get; } = new TimeBeforeSource();

		public int? UserID
		{
			get => _memo.fidUser;
			set
			{
				SetValueIfChanged(_memo.fidUser, value, v => _memo.fidUser = v);
			}
		}

		[ChangeTrackingIgnore]
		public bool ReminderIsDone => _memo.MemoType == MemoType.Reminder && _memo.ReminderDone.HasValue;

		/// <summary>
		/// Reminders due today are excluded, so one set for earlier today counts as due, not
		/// expired. With a null ReminderDate, the lifted comparison is false and the reminder is
		/// not expired.
		/// </summary>
		[ChangeTrackingIgnore]
		public bool IsReminderExpired => !this.IsReminderDueToday && _memo.MemoType == MemoType.Reminder && _memo.ReminderDate < DateTime.Now;

		/// <summary>
		/// A null ReminderDate makes the date comparison false.
		/// </summary>
		[ChangeTrackingIgnore]
		public bool IsReminderDueToday => _memo.MemoType == MemoType.Reminder && _memo.ReminderDate?.Date == DateTime.Now.Date;

		[ChangeTrackingIgnore]
		public string Story => _memo.Story;

		[ChangeTrackingIgnore]
		public string MainTitle
		{
			get
			{
				switch (this.MemoType)
				{
					case MemoType.Meeting:
						return $"Meeting titled '{this.Title}' with {this.Persons}";
					case MemoType.Call:
						return $"Call titled '{this.Title}' with {this.Persons}";
					case MemoType.Email:
						return $"Email titled '{this.Title}' to {this.Persons}";
					case MemoType.CheckIn:
						return $"Check-in: {Title}";
					case MemoType.Note:
						return $"Note: {Title}";
					case MemoType.Reminder:
						return $"{_memo.ReminderTypeString} Reminder: {Title}";
					case MemoType.Image:
						return $"Images: {Title}";
					case MemoType.Document:
						return $"Documents: {Title}";
				}

				// Memo types with no case above get an empty title.
				return "";
			}
		}

		public string UserName => _memo.UserName;

		public string ClientName => _memo.ClientName;

		/// <summary>
		/// The quote context's number wins over the number stored on the memo.
		/// </summary>
		public string QuoteNumber => QuoteContext?.QuoteNumber ?? _memo.QuoteNumber;

		/// <summary>
		/// Both coordinates must exist and lie within valid ranges; for example, latitude 91
		/// disables the map command.
		/// </summary>
		[ChangeTrackingIgnore]
		public bool CanOpenCheckInMap => this.MemoType == MemoType.CheckIn
									  && _memo.Latitude.HasValue
									  && _memo.Longitude.HasValue
									  && _memo.Latitude >= -90
									  && _memo.Latitude <= 90
									  && _memo.Longitude >= -180
									  && _memo.Longitude <= 180;

		[ChangeTrackingIgnore]
		public string[] AvailableSubTypes
		{
			get
			{
				string key;
				// Reminder falls to null in this switch and is then re-keyed by reminder type
				// below.
				switch (this.MemoType)
				{
					case MemoType.Call:
						key = "MemoCallSubtypes";
						break;
					case MemoType.Email:
						key = "MemoEmailSubtypes";
						break;
					case MemoType.Meeting:
						key = "MemoMeetingSubtypes";
						break;
					case MemoType.Note:
						key = "MemoNoteSubtypes";
						break;
					case MemoType.Image:
						key = "MemoImageSubtypes";
						break;
					case MemoType.Document:
						key = "MemoDocumentSubtypes";
						break;
					default:
						key = null;
						break;
				}

                if (this.MemoType == MemoType.Reminder)
				{
					switch (this.ReminderType)
					{
						case ReminderType.Call:
							key = "MemoCallSubtypes";
							break;
						case ReminderType.Email:
							key = "MemoEmailSubtypes";
							break;
						case ReminderType.Meeting:
							key = "MemoMeetingSubtypes";
							break;
						case ReminderType.ContractReview:
							key = "MemoReminderContractReviewSubtypes";
							break;
						case ReminderType.Followup:
							key = "MemoReminderFollowupSubtypes";
							break;
						default:
							key = null;
							break;
					}
				}

				var settingsString = PackageSettings.GetSetting(Global.Package, key, (string)null);

				// An absent or blank setting yields null rather than an empty array.
				if (string.IsNullOrWhiteSpace(settingsString))
					return null;


				// The setting is one entry per line. For "Intro\r\nFollow-up\n\n", empty entries
				// are dropped and the trim removes "\r", giving ["Intro","Follow-up"]. A line
				// holding only spaces survives the split and becomes "" after the trim.
				string[] results = settingsString.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
				return results.Select(s => s.Trim()).ToArray();
			}
		}

		[ChangeTrackingIgnore]
		public bool SubTypeRequired
		{
			get
			{
				string key;
				switch (this.MemoType)
				{
					case MemoType.Call:
						key = "MemoCallSubtypeRequired";
						break;
					case MemoType.Email:
						key = "MemoEmailSubtypeRequired";
						break;
					case MemoType.Meeting:
						key = "MemoMeetingSubtypeRequired";
						break;
					case MemoType.Note:
						key = "MemoNoteSubtypeRequired";
						break;
					case MemoType.Image:
						key = "MemoImageSubtypeRequired";
						break;
					case MemoType.Document:
						key = "MemoDocumentSubtypeRequired";
						break;
					case MemoType.Reminder:
						switch (this.ReminderType)
						{
							case ReminderType.Call:
								key = "MemoCallSubtypeRequired";
								break;
							case ReminderType.Email:
								key = "MemoEmailSubtypeRequired";
								break;
							case ReminderType.Meeting:
								key = "MemoMeetingSubtypeRequired";
								break;
							case ReminderType.ContractReview:
								key = "MemoReminderContractReviewSubtypeRequired";
								break;
							case ReminderType.Followup:
								key = "MemoReminderFollowupSubtypeRequired";
								break;
							default:
								key = null;
								break;
						}
						break;
					default:
						key = null;
						break;
				}

				// Check-ins and unmatched reminder types never require a subtype.
				if (string.IsNullOrWhiteSpace(key))
					return false;

				// Without a package, a subtype is never required.
				return Global.Package != null && PackageSettings.GetSetting(Global.Package, key, false);
			}
		}

		[ChangeTrackingIgnore]
		public string? LeadId => !_memo.fidLead.HasValue ? null : $"Lead #{_memo.fidLead}";
		#endregion

		#region ViewModel Commands

		ICommand _SelectFileCommand;
		public ICommand SelectFileCommand
		{
			get
			{
				// Commands are created lazily on first access and then reused.
				if (_SelectFileCommand == null)
					_SelectFileCommand = new DelegateCommand(SelectFileCommandExecute);

				return _SelectFileCommand;
			}
		}

		ICommand _ReminderDoneCommand;
		public ICommand ReminderDoneCommand
		{
			get
			{
				if (_ReminderDoneCommand == null)
					_ReminderDoneCommand = new DelegateCommand(ReminderDoneCommandExecute);

				return _ReminderDoneCommand;
			}
		}

		private void ReminderDoneCommandExecute(object commandParameter)
		{
			// Toggles the reminder: sets it done now, or clears the done time if it was already
			// set, so the same command undoes itself.
			_memo.ReminderDone = _memo.ReminderDone == null ? DateTime.Now : null;

			this.SetChanged(true);

			this.RaisePropertyChanged(nameof(ReminderIsDone));

			// Runs in the background, so the command returns before saving finishes.
			// MemoReminderDone is published only after Save succeeds; failures become
			// notifications.
			Task.Run(async () =>
			{
				try
				{
					await Save();

					Global.EventAggregator.GetEvent<MemoReminderDone>().Publish(this);
				}
				catch (Exception ex)
				{
					Global.Session.AddNotification(new NotificationMessage("Unable to save memo", ex.Message));
				}
			});
		}

		private void SelectFileCommandExecute(object commandParameter)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog()
			{
				Multiselect = true,
				Title = "Select files to attach"
			};
			
			// ShowDialog returns a nullable bool; cancel or null counts as false.
			if (openFileDialog.ShowDialog().GetValueOrDefault())
			{
				foreach (var filePath in openFileDialog.FileNames)
				{
					AttachFileToMemo(filePath);
				}
			}
		}

		ICommand _AddToCalendarCommand;
		public ICommand AddToCalendarCommand
		{
			get
			{
				if (_AddToCalendarCommand == null)
					_AddToCalendarCommand = new DelegateCommand(AddToCalendarExecute, AddToCalendarCanExecute);

				return _AddToCalendarCommand;
			}
		}

		private bool AddToCalendarCanExecute(object obj)
		{
			// Calendar export needs a reminder that has a date.
			return Memo?.MemoType == MemoType.Reminder && Memo.ReminderDate.HasValue;
		}

		private void AddToCalendarExecute(object obj)
		{
			Task.Run(async () =>
			{
				CalendarAttachmentCreator calendarEvent = new CalendarAttachmentCreator();
				await calendarEvent.CreateAndOpenEvent(this);
			});
		}

		ICommand _OpenCheckInMapCommand;
		public ICommand OpenCheckInMapCommand
		{
			get
			{
				if (_OpenCheckInMapCommand == null)
					_OpenCheckInMapCommand = new DelegateCommand(OpenCheckInMap, CanOpenCheckInMapCommand);

				return _OpenCheckInMapCommand;
			}
		}

		private bool CanOpenCheckInMapCommand(object obj)
		{
			return CanOpenCheckInMap;
		}
	

		private void OpenCheckInMap(object obj)
		{
			// Invariant culture keeps '.' as the decimal separator. Under a comma-decimal culture,
			// 48.5 would otherwise become "48,5" and corrupt the lat,lon query. The command's
			// can-execute check requires both values.
			string lat = _memo.Latitude.Value.ToString(CultureInfo.InvariantCulture);
			string lon = _memo.Longitude.Value.ToString(CultureInfo.InvariantCulture);

			var url = $"https://www.google.com/maps/search/?api=1&query={lat},{lon}";

			try
			{
				// UseShellExecute hands the URL to the shell so the default browser opens it.
				Process.Start(new ProcessStartInfo(url)
				{
					UseShellExecute = true
				});
			}
			catch (Exception ex)
			{
				Global.Session.AddNotification(new NotificationMessage("Unable to open Google Maps", ex.Message));
			}
		}
		#endregion

		/// <summary>
		/// Returns null for a blank path, a missing file, or any exception during setup, which is
		/// swallowed. ValidateFile runs before anything is added, so a throwing validation leaves
		/// both lists untouched. On success the attachment is in both lists and the memo is marked
		/// changed.
		/// </summary>
		internal MemoAttachmentViewModel? AttachFileToMemo(string filePath)
		{
			if (string.IsNullOrWhiteSpace(filePath))
				return null;

			if (!System.IO.File.Exists(filePath))
				return null;

			try
			{

				MemoAttachmentViewModel attachmentVM = new MemoAttachmentViewModel()
				{
					FileName = System.IO.Path.GetFileName(filePath),
					Size = new System.IO.FileInfo(filePath).Length,
					LocalPath = filePath
				};
				attachmentVM.ValidateFile(filePath);

				// The image loads on a thread-pool thread while the attachment is already listed.
				Task.Run(attachmentVM.LoadImage);

				this.Attachments.Add(attachmentVM);

				if (_memo.Attachments == null)
					_memo.Attachments = new List<Attachment>();

				_memo.Attachments.Add(attachmentVM.Attachment);
				this.SetChanged(true);

				return attachmentVM;
			}
			catch (Exception)
			{
			}

			return null;
		}

		/// <summary>
		/// Order matters here. The reminder notification date is derived first. Changed, uploadable
		/// attachments are then uploaded, using the memo's current ids; for a new memo idMemo is
		/// still 0 at this point. Next, the model's attachment list is rebuilt and missing ids are
		/// filled. Finally the API call runs and its result replaces _memo.
		/// </summary>
		internal async Task Save()
		{
			if (_memo.MemoType == MemoType.Reminder)
				_memo.ReminderNotificationDate = _memo.ReminderDate.HasValue ? TimeBefore.CalculateRelativeDate(_memo.ReminderDate.Value) : null;

			foreach (var att in this.Attachments.Where(a => a.IsChanged() && a.IsValidForUpload))
			{
                att.Attachment.fidQuote = _memo.fidQuote;
				att.Attachment.fidMemo = _memo.idMemo;
				await att.SaveAndUpload();
			}

            // Rebuilds the model list from the view models so it holds the uploaded attachment
            // objects. If the list is null, both calls are skipped and it stays null.
            this._memo.Attachments?.Clear();
			this._memo.Attachments?.AddRange(this.Attachments.Select(a => a.Attachment));

			// Zero is treated as unset, just like null.
			if (_memo.fidClient == null || _memo.fidClient == 0)
			{
				if (ClientContext != null)
					_memo.fidClient = ClientContext.ClientModel.idClient;
			}

			if (_memo.fidLead == null || _memo.fidLead == 0)
			{
				if (LeadContext != null)
					_memo.fidLead = LeadContext.Lead.idLead;
			}

			if (_memo.fidCreatedBy == null || _memo.fidCreatedBy == 0)
				_memo.fidCreatedBy = Global.Session.UserID;

			if (_memo.fidUser == null || _memo.fidUser == 0)
				_memo.fidUser = Global.Session.UserID;

			if (_memo.idMemo == 0)
			{
				// From here the getters read the returned object; the Attachments collection is
				// not rebuilt from it.
				_memo = await Global.APIClient.Memos.Create(_memo);
			}
			else
			{
				_memo = await Global.APIClient.Memos.Update(_memo);
			}

			// Clears the edit state only after a successful create or update; an exception from
			// the API leaves the memo marked changed.
			this.ClearChangedTracking();
			this.RaisePropertyChanged(nameof(Story));
		}



		ICommand saveCommand;
		public ICommand SaveCommand
		{
			get
			{
				if (saveCommand == null)
					saveCommand = new DelegateCommand(SaveCommandExecute);

				return saveCommand;
			}
		}

		private void SaveCommandExecute(object commandParameter)
		{
            // When a subtype is required but blank, an alert shows on the UI thread and the window
            // stays open.
            if (SubTypeRequired && string.IsNullOrWhiteSpace(SubType))
            {
				Application.Current.Dispatcher.Invoke(() => 
					RadWindow.Alert(new DialogParameters()
					{
						Content = "Please select a category for this memo.",
						Owner = commandParameter as Window
					})
				);
			}
			else 
			{
				// New memos are not saved here; NewMemoEvent hands this view model to its
				// subscriber. Existing memos save in the background. The window closes right away
				// in both cases without awaiting the save.
				if (_memo.idMemo == 0)
					Global.EventAggregator.GetEvent<NewMemoEvent>().Publish(this);
				else
				{
					Task.Run(async () =>
					{
						try
						{
							await Save();
						}
						catch (Exception ex)
						{
							Global.Session.AddNotification(new NotificationMessage("Unable to save memo", ex.Message));
						}
					});
				}

				var win = commandParameter as Window;

				// Failures here are swallowed, such as a parameter that is not a Window, or a
				// window not shown as a dialog, where setting DialogResult throws.
				try
				{
					win.DialogResult = true;
					win.Close();
				}
				catch (Exception ex)
				{

				}
			}
		}


		ICommand _EditCommand;
		public ICommand EditCommand
		{
			get
			{
				if (_EditCommand == null)
					_EditCommand = new DelegateCommand(EditCommandExecute);

				return _EditCommand;
			}
		}

		private void EditCommandExecute(object obj)
		{
			// The editor is bound to this same instance, so changes made in it land on this view
			// model directly.
			var win = new MemoWindow(this)
			{
				Owner = Global.TheMainWindow.ParentOfType<Window>()
			};

			win.ShowDialog();
		}


		ICommand _DeleteCommand;
		public ICommand DeleteCommand
		{
			get
			{
				if (_DeleteCommand == null)
					_DeleteCommand = new DelegateCommand(async (o) => await DeleteCommandExecute(o));

				return _DeleteCommand;
			}
		}

		private async Task DeleteCommandExecute(object obj)
		{
			// Confirm returns at once; the deletion runs in the Closed callback and only if the
			// user confirmed. An unsaved memo (id 0) skips the API call but still publishes
			// MemoDeleted so listeners drop it.
			RadWindow.Confirm(new DialogParameters(){
				Content = "Are you sure you want to delete this memo?",
				Owner = Global.TheMainWindow,
				Closed = async (o, e) =>
				{
					if (e.DialogResult.GetValueOrDefault())
					{
						try
						{
							if (_memo.idMemo != 0)
								await Global.APIClient.Memos.Delete(_memo.idMemo);

							Global.EventAggregator.GetEvent<MemoDeleted>().Publish(this);
						}
						catch (Exception ex)
						{
							Global.Session.AddNotification(new NotificationMessage("Unable to delete memo", ex.Message));
						}
					}
				}
			});
		}
	}
}
