/*
 * Merges a set of client records into one chosen master client through the API and reports the
 * outcome per client. Setting MasterClient marks that entry as master and clears the flag on every
 * other entry in ClientsToMerge. CommitMergeCommand confirms with the user, sends the other
 * clients' ids, writes each returned result onto the matching entry, publishes a completion event
 * and writes an audit log. A full success hides the control after two seconds, while a partial
 * success removes the merged entries so the failures stay listed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prism.Commands;

namespace Quoter.ClientView
{
    /// <summary>
    /// Interaction logic for MergeClientsControl.xaml
    /// </summary>
    public partial class MergeClientsControl : UserControl
    {
        public MergeClientsControl()
        {
            InitializeComponent();
        }
    }
    public class MergeClientsViewModel : ViewModel
    {
        private MergeClientEntryViewModel _MasterClient;
        public MergeClientEntryViewModel MasterClient
        { 
            get => _MasterClient;
            // The flags are updated after storing the value, so at most one entry in
            // ClientsToMerge has IsMaster set; assigning null clears it on all of them.
            set 
            {
                SetValueIfChanged(ref _MasterClient, value);
                if (value != null) value.IsMaster = true;
                foreach (var c in ClientsToMerge.Where(c => c != value))
                    c.IsMaster = false;
            }
        }

        /// <summary>
        /// Starts collapsed, so the control stays hidden until ControlVisibility is changed.
        /// </summary>
        Visibility _Visibility = Visibility.Collapsed;

        public Visibility ControlVisibility
        { 
            get => _Visibility; 
            set => SetValue(ref _Visibility, value);
        }

        bool _IsBusy = false;
        public bool IsBusy
        {
            get => _IsBusy;
            set => SetValue(ref _IsBusy, value);
        }

        public ObservableCollection<MergeClientEntryViewModel> ClientsToMerge { get; set; } = new ObservableCollection<MergeClientEntryViewModel>();
        public System.Windows.Input.ICommand CommitMergeCommand { get; private set; }
        public System.Windows.Input.ICommand CancelMergeCommand { get; private set; }

        public MergeClientsViewModel()
        {
            // DelegateCommand receives a void-returning async lambda, so the merge runs without
            // the caller awaiting it.
            CommitMergeCommand = new DelegateCommand(async () => await CommitMergeExecute());
            CancelMergeCommand = new DelegateCommand(() => ControlVisibility = Visibility.Collapsed);
        }

        /// <summary>
        /// Used only after a fully successful merge.
        /// </summary>
        private void CloseView()
        {
            ControlVisibility = Visibility.Hidden;
        }
        private async Task CommitMergeExecute()
        {
            if (MasterClient == null)
            {
                MessageBox.Show("Please select a client as the \"Master\" into which to merge the other clients.",
                    "Missing Selection",MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var Confirmation = MessageBox.Show($"You are about to merge the listed clients into {MasterClient.ClientVM.ClientName} (id {MasterClient.ClientVM.idClient}). This cannot be undone.\r\nAre you sure you want to continue?",
                    "Confirmation", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            // Only an explicit Yes proceeds; No, Cancel or closing the box all abort without
            // calling the API.
            if (Confirmation != MessageBoxResult.Yes) return;

            try
            {
                IsBusy = true;
                // The master's own id is left out of the list sent: with entries 5, 7 and 9 and
                // master 7, the call gets master 7 and ids [5, 9].
                var mergeClientsResult = await Global.APIClient.Clients.MergeClients(MasterClient.ClientVM.idClient, ClientsToMerge.Where(c => c.ClientVM.idClient != MasterClient.ClientVM.idClient).Select(c => c.ClientVM.idClient).ToArray());

                // Results are matched back to entries by id; a result whose id is not in the list
                // is ignored.
                foreach (var resultItem in mergeClientsResult.Results)
                {
                    var matchingClient = ClientsToMerge.FirstOrDefault(c => c.ClientVM.idClient == resultItem.idClient);
                    if (matchingClient != null) matchingClient.MergeResult = resultItem;
                }
                // Published before branching, so subscribers are notified of both full and partial
                // outcomes.
                Global.EventAggregator.GetEvent<Quoter.Events.ClientMergeComplete>().Publish(mergeClientsResult);

                if (mergeClientsResult.AllClientsMerged)
                {
                    // The master was not part of the request, so it receives a locally built
                    // success result for display.
                    MasterClient.MergeResult = new SytaBex.Models.MergeClientResult { MergeSuccess = true };
                    Global.Session.AddNotification(new NotificationMessage("Clients merged successfully")).RemoveAfter(8);

                    await Global.Session.WriteAuditAsync(new SytaBex.Models.AuditLog()
                    {
                        ActionType = SytaBex.Models.AuditLog.AuditActionType.MergeClients,
                        Description = $"Merged {ClientsToMerge.Count} clients {string.Join(",", ClientsToMerge.Select(c => c.ClientVM.ClientName))} into {MasterClient.ClientVM.ClientName}",
                        DataKey = MasterClient.ClientVM.idClient,

                    });
                    // The pause leaves the per-entry results visible before the control is hidden.
                    await Task.Delay(2000);
                    CloseView();
                }
                else
                {
                    // Entries whose result reports success are removed, leaving the ones that
                    // failed in the list.
                    foreach(var res in mergeClientsResult.Results.Where(c => c.MergeSuccess == true))
                    {
                        var matchingClient = ClientsToMerge.FirstOrDefault(c => c.ClientVM.idClient == res.idClient);
                        if (matchingClient != null) ClientsToMerge.Remove(matchingClient);
                    }

                    // Counts come from the results: 3 results with 2 successes logs "Merged 2
                    // clients" and "1 clients failed"; a MergeSuccess that is not true counts as a
                    // failure.
                    await Global.Session.WriteAuditAsync(new SytaBex.Models.AuditLog()
                    {
                        ActionType = SytaBex.Models.AuditLog.AuditActionType.MergeClients,
                        Description = $"Merged {mergeClientsResult.Results.Count(c => c.MergeSuccess == true)} clients into {MasterClient.ClientVM.ClientName}. {mergeClientsResult.Results.Count(c => c.MergeSuccess != true)} clients failed to merge.",
                        DataKey = MasterClient.ClientVM.idClient,
                    });

                    Global.Session.AddNotification(new NotificationMessage("Not all clients merged successfully. Remaining clients in the list failed."));
                }
            }
            catch(Exception e)
            {
                // Failures from the API call, the event or the audit write end here; results
                // already assigned to entries are kept.
                Global.Session.AddNotification(new NotificationMessage("Unable to merge clients",e.Message));
            }
            finally
            {
                // Cleared on every exit from the try block, whether it succeeds or throws.
                IsBusy = false;
            }
        }
    }
}
