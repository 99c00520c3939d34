/*
 * A base view model for one plugin integration. It holds display text, busy and message state, and
 * a PluginWithEvents record that is registered with the client API before settings are saved or
 * activation is switched. Settings go through a SettingsStorage keyed by the plugin identifier.
 * LoadSettings fetches the settings and then reads the log level; SaveSettings validates,
 * registers, stores the settings and then pushes the log level. Subclasses can hook in by
 * overriding ValidateSettings, PrepareSettingsWindow and the other virtual members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using SytaBex.ClientAPI;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.ClientAPI.Utility;
using SytaBex.Models.Plugins;

using static SytaBex.Models.Plugins.LogItem;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Prism.Commands;

using Quoter.Extensions;

using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;


namespace Quoter.Plugins
{
	public abstract class IntegrationItem : ViewModel
	{
		/// <summary>
		/// Replaced by the object that RegisterPlugin returns, so later calls work on the record
		/// the API handed back.
		/// </summary>
		protected PluginWithEvents ActualPlugin;
		internal string Identifier => this.ActualPlugin.Identifier;
		internal SettingsStorage _SettingsStorage;

		protected IClient ClientAPI
		{
			get
			{
				// When no client was passed in, Global.APIClient is used instead; the public
				// four-argument constructor always passes null, so it always takes this path.
				IClient clientAPI = this._ClientAPI;
				if (clientAPI == null)
				{
					clientAPI = Global.APIClient;
				}
				return clientAPI;
			}
		}

		private readonly IClient _ClientAPI = null;

		private string _Name;
		public string Name
		{
			get { return _Name; }
			private set
			{
				SetValue(ref _Name, value);
			}
		}

		private string _ShortDescription;
		public string ShortDescription
		{
			get { return _ShortDescription; }
			private set
			{
				SetValue(ref _ShortDescription, value);
			}
		}

		private string _LongDescription;

		public string LongDescription
		{
			get { return _LongDescription; }
			private set
			{
				SetValue(ref _LongDescription, value);
			}
		}

		private bool _Busy;
		public bool Busy
		{
			get { return _Busy; }
			set
			{
				SetValue(ref _Busy, value);
			}
		}

		private string _Message;
		public string Message
		{
			get { return _Message; }
			set
			{
				SetValue(ref _Message, value);
			}
		}

		private string _ErrorMessage;
		public string ErrorMessage
		{
			get { return _ErrorMessage; }
			set
			{
				SetValue(ref _ErrorMessage, value);

				// A non-blank error clears any progress message so only the error shows. Setting
				// null or whitespace leaves Message untouched.
				if (!String.IsNullOrWhiteSpace(value)) this.Message = null;
			}
		}

		private bool _IsActive = false;

		public bool IsActive
		{
			get { return _IsActive; }
			set
			{
				SetValue(ref _IsActive, value);
				// Mirrors the flag into the plugin record, so the record sent on the next
				// registration carries the current state.
				ActualPlugin.Active = value;
			}
		}

		private Uri _ImageUri;

		public Uri ImageUri
		{
			get { return _ImageUri; }
			protected set
			{
				SetValue(ref _ImageUri, value);
			}
		}

		private Uri _SquareImageUri;
		public Uri SquareImageUri
		{
			// Falls back to ImageUri when no square image has been set.
			get { return _SquareImageUri ?? _ImageUri; }
			protected set
			{
				SetValue(ref _SquareImageUri, value);
			}
		}

		/// <summary>
		/// Creates the plugin record and the commands but not _SettingsStorage. The settings
		/// methods therefore rely on one of the named constructors, which chain through here.
		/// </summary>
		public IntegrationItem()
		{
			ActualPlugin = new PluginWithEvents();

			this.OpenSettingsWindowCommand = new Prism.Commands.DelegateCommand(async () => await OpenSettingsWindow());
			this.ToggleActiveCommand = new Prism.Commands.DelegateCommand(async () => await ToggleActive());
		}

		public IntegrationItem(string name, string description, string longDescription, Guid identifier) : this(name, description, longDescription, identifier, null)
		{

		}

		/// <summary>
		/// The Guid becomes its default string form, and that string is the Identifier used for
		/// storage and every plugin API call.
		/// </summary>
		protected IntegrationItem(string name, string description, string longDescription, Guid identifier, IClient clientAPI) : this(name, description, longDescription, identifier.ToString(), clientAPI)
		{

		}

		protected IntegrationItem(string name, string description, string longDescription, string identifier, IClient clientAPI) : this()
		{
			this._ClientAPI = clientAPI;

			// Writes the backing fields directly rather than through the private setters.
			this._Name = name;
			this._ShortDescription = description;
			this._LongDescription = longDescription;

			this.ActualPlugin.Name = this._Name;
			this.ActualPlugin.Description = this._ShortDescription;
			this.ActualPlugin.Identifier = identifier;

			// Skipped in the designer, so design-time instances never build a storage that uses
			// the API client.
			if (!this.InDesignMode()) _SettingsStorage = new SettingsStorage(this.ClientAPI.Plugins, this.Identifier);
		}

		public Prism.Commands.DelegateCommand OpenSettingsWindowCommand { get; private set; }
		public Prism.Commands.DelegateCommand ToggleActiveCommand { get; private set; }

		public LogTypeEnum LogLevel
		{
			get
			{
				return this.ActualPlugin.LogLevel;
			}
			set
			{
				SetValueIfChanged(this.ActualPlugin.LogLevel, value, l => this.ActualPlugin.LogLevel = l);
			}
		}

		/// <summary>
		/// Lists every LogTypeEnum value in declaration order, for a picker.
		/// </summary>
		public IEnumerable<LogTypeEnum> LogLevels => Enum.GetValues(typeof(LogTypeEnum)).Cast<LogTypeEnum>();

		public virtual async Task LoadSettings(bool refreshCache = false)
		{
			// Settings are fetched first and the log level is read afterwards. Both use the
			// storage or client from construction.
			await _SettingsStorage.FetchSettings(refreshCache);

			await this.LoadLogLevel();
		}

		public virtual async Task<bool> SaveSettings()
		{
			try
			{
				this.Busy = true;
				this.ErrorMessage = null;

				// A failed validation returns false before anything is registered or sent.
				if(!await ValidateSettings())
				{
					this.ErrorMessage = "Validation for these settings failed. Please correct settings and try again.";
					return false;
				}

				await RegisterPlugin();
				this.Message = "Saving settings...";
				await _SettingsStorage.SaveSettings();
				// The log level is pushed only after the settings have been stored.
				await this.ClientAPI.Plugins.SetLogLevel(this.Identifier, this.LogLevel);
				this.Message = null;

				return true;
			}
			catch (APICommunicationException ex)
			{
				// For API failures the error text comes from the response rather than from the
				// exception message.
				string error = await ex.GetResponseErrorMessageAsync();
				this.ErrorMessage = "Unable to save settings: " + error;
				return false;
			}
			catch (Exception e)
			{
				this.ErrorMessage = "Unable to save settings: " + e.Message;
				return false;
			}
			finally
			{
				// Runs on every exit, including a failed validation, so Busy never stays set.
				this.Busy = false;
			}
		}

		public virtual Task<bool> ValidateSettings() => Task.FromResult(true);

		public virtual T GetSettingValue<T>(string key, T defaultValue = default)
		{
			return _SettingsStorage.GetSettingValue(key, defaultValue);
		}

		public virtual void SetSettingValue<T>(string key, T value, SettingsStorage.IntegrationSettingsStorage storage = SettingsStorage.IntegrationSettingsStorage.Default, SettingsStorage.IntegrationSettingsProtection protection = SettingsStorage.IntegrationSettingsProtection.None)
		{
			_SettingsStorage.SetSettingValue(key, value, storage, protection);
			// The key is raised as a property name, so bindings to a property named like the key
			// refresh.
			RaisePropertyChanged(key);
		}

		private async Task OpenSettingsWindow()
		{
			await PrepareSettingsWindow();
						
			IntegrationSettingsWindow window = new IntegrationSettingsWindow();
			// The owner is the nearest Window ancestor of the main window. ShowDialog then blocks
			// until the settings dialog closes, with this item as its data context.
			window.Owner = Global.TheMainWindow.ParentOfType<Window>();
			window.DataContext = this;

			window.ShowDialog();
		}

		protected virtual Task PrepareSettingsWindow()
		{
			// By default the only preparation is reloading the log level; overrides can do more
			// first.
			return LoadLogLevel();
		}

		private async Task LoadLogLevel()
		{
			// Information is the fallback level. Critical collapses into Error, and Information,
			// None and any other value map to Info; for example, Critical becomes
			// LogTypeEnum.Error.
			var logLevel = await this.ClientAPI.Plugins.GetLogLevel(this.Identifier, Microsoft.Extensions.Logging.LogLevel.Information);
			this.LogLevel = logLevel switch
			{
				Microsoft.Extensions.Logging.LogLevel.Trace => LogTypeEnum.Trace,
				Microsoft.Extensions.Logging.LogLevel.Debug => LogTypeEnum.Debug,
				Microsoft.Extensions.Logging.LogLevel.Warning => LogTypeEnum.Warning,
				Microsoft.Extensions.Logging.LogLevel.Error => LogTypeEnum.Error,
				Microsoft.Extensions.Logging.LogLevel.Critical => LogTypeEnum.Error,
				_ => LogTypeEnum.Info,
			};
		}

		public virtual async Task ToggleActive()
		{
			// If registration fails, the toggle is skipped, RegisterPlugin has already set
			// ErrorMessage, and Busy is cleared below.
			this.Busy = true;

			if (await this.RegisterPlugin())
			{
				try
				{
					this.Message = "Activating...";
					// Calls the opposite of the current state. IsActive flips only after that call
					// returns, so a failed call leaves the state and ActualPlugin.Active
					// unchanged.
					if (this.IsActive) await this.ClientAPI.Plugins.DeactivatePlugin(this.Identifier);
					else await this.ClientAPI.Plugins.ActivatePlugin(this.Identifier);

					this.IsActive = !this.IsActive;
					this.Message = this.IsActive ? "Activated successfully" : "Deactivated successfully";
				}
				catch (APICommunicationException ex)
				{
					this.ErrorMessage = "Unable to change plugin active status: " + await ex.GetResponseErrorMessageAsync();
				}
				catch (Exception ex)
				{
					this.ErrorMessage = "Unable to change plugin active status: " + ex.Message;
				}
			}
			// This is reached on every path, because both API failures are caught above.
			this.Busy = false;
		}

		public virtual async Task<bool> RegisterPlugin()
		{
			try
			{
				// Registration returns the plugin record, which then replaces the local one.
				this.ActualPlugin = await this.ClientAPI.Plugins.RegisterPlugin(this.ActualPlugin);

				return true;
			}
			catch (APICommunicationException ex)
			{
				this.ErrorMessage = "Unable to register plugin: " + await ex.GetResponseErrorMessageAsync();
				return false;
			}
			catch (Exception ex)
			{
				this.ErrorMessage = "Unable to register plugin: " + ex.Message;
				return false;
			}
		}
	}
}
