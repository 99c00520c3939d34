/*
 * Holds the editable list of deal stages for the setup grid. Stages are fetched from the API on
 * construction and wrapped in StageViewModel instances ordered by Sort, and every later change to
 * the collection renumbers Sort across the Draft, Active, Accepted and Rejected groups.
 * ValidateForSave checks names, statuses and that each of the four groups is non-empty, and
 * SaveStages then sends every stage in one bulk call and replaces the collection with what the
 * server returns. Load, delete, save and validation failures all go through Invalidate, so IsValid
 * and ValidationError are shared by all of them.
 */
using SytaBex.Models;
using NLog;
using Prism.Commands;
using Quoter.Tags;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Quoter.StagesSetup
{
	public class StageSetupViewModel : ViewModel
	{
		static private readonly Logger logger = LogManager.GetCurrentClassLogger();

		private string _ValidationError;
		private List<Stage> _InitialLoadOfStages;
		private ICommand _DeleteStageCommand;

		#region Properties

		public ObservableCollection<StageViewModel> Stages { get; set; } = new ObservableCollection<StageViewModel>();
		public TagPalette ColourPalette { get; set; } = new TagPalette();
		public string ValidationError
		{
			get => _ValidationError;
			set => SetValueIfChanged(ref _ValidationError, value, nameof(ValidationError));
		}
		public bool IsValid
		{
			get => _IsValid;
			set => SetValueIfChanged(ref _IsValid, value, nameof(IsValid));
		}
		private bool _IsValid = true;

		public ICommand DeleteStageCommand => _DeleteStageCommand ?? (_DeleteStageCommand = new DelegateCommand<StageViewModel>(DeleteStage));

		#endregion

		#region Construction

		public StageSetupViewModel()
		{
			// LoadStages is started on the thread pool and not awaited, so the constructor returns
			// with an empty Stages; its exceptions are caught inside LoadStages and reported
			// through Invalidate.
			Task.Run(LoadStages);
		}

		#endregion

		#region Stage Creation and Updating

		async public Task LoadStages()
		{
			try
			{
				SetStages(await Global.APIClient.Stages.Get());
			}
			catch (SytaBex.ClientAPI.Exceptions.APICommunicationException e)
			{
				// API errors show the server's own response message; only other exceptions are
				// logged.
				var response = await e.GetResponseErrorMessageAsync();
				Invalidate(response);
			}
			catch (Exception ex)
			{
				logger.Error(ex, "Unable to retrieve quote stages");
				Invalidate("Unable to retrieve deal stages: " + ex.Message);
			}
		}

		private void SetStages(IEnumerable<Stage> stages)
		{
			// Seems we need to remove event handler before changing collection to prevent Sort getting changed twice
			Stages.CollectionChanged -= NewCollection_CollectionChanged;

			// A new collection is built and swapped in, so bindings follow the PropertyChanged
			// raised below rather than the old instance; the handler is attached only after
			// filling, so the initial adds do not trigger renumbering.
			var newCollection = new ObservableCollection<StageViewModel>();
			_InitialLoadOfStages = stages.ToList();
			foreach (var stage in _InitialLoadOfStages.OrderBy(s => s.Sort))
			{
				newCollection.Add(new StageViewModel(stage));
			}

			Stages = newCollection;			
			RaisePropertyChanged(nameof(Stages));
			newCollection.CollectionChanged += NewCollection_CollectionChanged;
		}

		private void NewCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Any add, remove or move renumbers Sort across all stages.
			ApplySortIndicies();
		}

		public void DeleteStage(StageViewModel stageVm)
		{
			RadWindow.Confirm(new DialogParameters
			{
				Content = $"Are you sure you want to delete {stageVm.Stage.Name}? This cannot be undone.",
				Header = "Confirm Stage Deletion",
				Owner = Application.Current.Windows.OfType<RadWindow>().SingleOrDefault(x => x.IsActiveWindow) ?? Global.TheMainWindow,
				Closed = async (o, e) =>
				{
					if (e.DialogResult.GetValueOrDefault())
					{
						try
						{
							// A stage whose idStage is 0 is removed from the list without an API
							// call.
							if (stageVm.Stage.idStage != 0)
								await Global.APIClient.Stages.Delete(stageVm.Stage.idStage);

							// The removal follows an await, so it is posted to the UI dispatcher;
							// it also fires CollectionChanged and so renumbers Sort.
							await Application.Current.Dispatcher.BeginInvoke(new Action(() => Stages.Remove(stageVm)));
						}
						catch (SytaBex.ClientAPI.Exceptions.APICommunicationException commsEx)
						{							
							var responseMessage = await commsEx.GetResponseErrorMessageAsync();
							Invalidate(responseMessage);
						}
						catch (Exception ex)
						{
							Invalidate(ex.Message);
						}
					}
				}
			});

		}

		public async Task<bool> SaveStages()
		{
			try
			{
				// New stages with idStage 0 are sent too; on success the returned stages replace
				// the collection, so server-assigned values appear in the grid.
				var stagesToSave = Stages.Select(s => s.Stage).ToArray();
				var stagesSaved = await Global.APIClient.Stages.CreateBulk(stagesToSave);
				SetStages(stagesSaved);
				return true;
			}
			catch (SytaBex.ClientAPI.Exceptions.APICommunicationException commsEx)
			{
				logger.Error(commsEx, "Unable to save quote stages");
				var responseMessage = await commsEx.GetResponseErrorMessageAsync();
				Invalidate(responseMessage);
			}
			catch (Exception ex)
			{
				logger.Error(ex, "Unable to save quote stages");
				Invalidate(ex.Message);
			}

			return false;
		}

		#endregion

		#region Validation and Fixing

		public bool ValidateForSave()
		{
			// State is reset first so earlier load or save errors are cleared; each failing check
			// below overwrites ValidationError, so only the last failure's message remains.
			IsValid = true;
			ValidationError = null;

			if (Stages.Any(s => s.Stage.MainStatus == StageViewModel.UnassignedStatus))
			{
				Invalidate("There are deal stages with an unassigned status - please correct before saving");
			}

			CheckForAnyStagesIn(QuoteStatusEnum.Draft);
			CheckForAnyStagesIn(QuoteStatusEnum.Active);
			CheckForAnyStagesIn(QuoteStatusEnum.Accepted);
			CheckForAnyStagesIn(QuoteStatusEnum.Rejected);

			if (Stages.Any(s => string.IsNullOrWhiteSpace(s.Stage.Name)))
				Invalidate("All stages must have a name");

			if (IsValid)
			{
				// Sort values are rewritten only when every check has passed.
				ApplySortIndicies();
			}

			return IsValid;
		}

		private void ApplySortIndicies()
		{
			// With two Draft, one Active, one Accepted and one Rejected stage, Draft gets 1 and 2,
			// Active 3, Accepted 4 and Rejected 5; within a group, collection order is kept, and
			// unassigned stages keep their old Sort.
			int sortIndex = 1;
			ApplySortIndex(QuoteStatusEnum.Draft, ref sortIndex);
			ApplySortIndex(QuoteStatusEnum.Active, ref sortIndex);
			ApplySortIndex(QuoteStatusEnum.Accepted, ref sortIndex);
			ApplySortIndex(QuoteStatusEnum.Rejected, ref sortIndex);
		}

		private void CheckForAnyStagesIn(QuoteStatusEnum status)
		{
			// MainStatus is a string, so it is compared against the enum member's name.
			if (!Stages.Any(s => s.Stage.MainStatus == status.ToString()))
				Invalidate($"There are no deal stages in {status} category");
		}

		private void ApplySortIndex(QuoteStatusEnum status, ref int sortIndex)
		{
			foreach (var stageVm in Stages.Where(s => s.Stage.MainStatus == status.ToString()))
			{
				stageVm.Sort = sortIndex++;
			}
		}

		private void Invalidate(string message)
		{
			IsValid = false;
			ValidationError = message;
		}

		#endregion

	}

}
