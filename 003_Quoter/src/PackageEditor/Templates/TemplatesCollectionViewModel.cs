/*
 * Holds the templates shown in package maintenance and fills each one's access-control lists of
 * available users and teams. LoadAvailableTeamsAndUsersAsync resolves the access service from the
 * global container, asks it to populate every template's AccessControl, and then reapplies each
 * resource's stored user and team strings as the selection. Failures are logged and shown in a
 * message box rather than thrown to the caller.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using NLog;
using Prism.Commands;
using Quoter.PriceListUI;
using Quoter.Services;
using Unity;

namespace Quoter.PackageEditor.Templates
{
    public class TemplatesCollectionViewModel : ViewModel
    {
        private ObservableCollection<UserTeamLink> m_AvailableUsersAndTeams;
        public ObservableCollection<UserTeamLink> AvailableUsersAndTeams
        {
            get { return m_AvailableUsersAndTeams; }
            set { this.SetValue(ref m_AvailableUsersAndTeams, value); }
        }

        /// <summary>
        /// Starts as an empty collection, so loading can run before any templates are assigned; the
        /// load works on whatever collection is current when it runs.
        /// </summary>
        private ObservableCollection<QuoteTemplateViewModel> _Templates = new ObservableCollection<QuoteTemplateViewModel>();

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public TemplatesCollectionViewModel()
        {
        }

        public ObservableCollection<QuoteTemplateViewModel> Templates
        {
            get { return _Templates; }
            set { this.SetValue(ref _Templates, value); }
        }

        internal async Task LoadAvailableTeamsAndUsersAsync()
        {
            try
            {
                var accessService = Global.Container.Resolve<AccessControlService>();
                // The selector tells the service which object on each template to fill with the
                // available users and teams.
                await accessService.PopulateAccessControlForItemsAsync(_Templates, t => t.AccessControl);

                // This runs after population, so the stored comma-separated strings are applied to
                // lists that already hold the available users and teams.
                foreach (var template in _Templates)
                {
                    template.AccessControl.ApplySelection(template.Resource.UsersAccess, template.Resource.TeamsAccess);
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging and display, so an awaiting caller sees
                // a completed task with no error.
                Logger.Error(ex, "Error loading available teams and users for template maintenance.");
                // Dispatcher.Invoke runs the message box on the UI thread, because the failure may
                // be caught on a thread-pool continuation after the await.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show("An error occurred while loading available teams and users: " + ex.Message,
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                });
            }
        }
    }
}
