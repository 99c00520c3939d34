/*
 * Code-behind for the target admin screen, driven by a TargetSetupViewModel that arrives as
 * DataContext. When the DataContext changes, it moves its PropertyChanged subscription to the new
 * view model and asks it to refresh from the server. When EditMode changes, it switches between
 * the existing-schedule editor and the new-schedule configurator. Editor and configurator events
 * are forwarded to the view model's CommitEditCommand and CancelEditCommand, and grid selection is
 * pushed into SelectedUsers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;

using Quoter.Extensions;
using Quoter.Targets.Setup.RecurrenceControls;
using System.Net.Http;
using System.Net.Http.Json;
using Quoter.Targets;
using Telerik.Windows.Controls;
using System.Timers;
using System.Collections;


namespace Quoter.Targets.Setup
{
    public partial class TargetAdminFrame : UserControl
    {
        ObservableCollection<TargetRecurrenceSchedule> m_AvailableSchedules = new ObservableCollection<TargetRecurrenceSchedule>();
        ObservableCollection<TargetUserViewModel> m_Users = new ObservableCollection<TargetUserViewModel>();
  
        bool m_bFetchStarted = false;
        String sOldName = null;

        TargetSetupViewModel m_VM;

        public TargetAdminFrame()
        {
            InitializeComponent();
            
        }

        void OnUsersGrid_SelectedChanged(object sender, SelectionChangeEventArgs e)
        {
            //because GridView selection change is one way, do two way here
            var gv = sender as RadGridView;
            if (gv != null && m_VM != null)
            {
                IList items = gv.SelectedItems;
                // Cast does not copy, so SelectedUsers gets a view over the grid's SelectedItems
                // list, not a snapshot. Enumerating it throws InvalidCastException if any selected
                // item is not a TargetUserViewModel.
                m_VM.SelectedUsers = items.Cast<TargetUserViewModel>();
            }
        }

        private void OnDataContext_Changed(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing the replaced view model stops it from switching this frame's editors
            // after it is gone.
            if (e.OldValue is TargetSetupViewModel oldVM)
                oldVM.PropertyChanged -= OnVM_PropertyChanged;
            //This frame lazy-loads viewmodel, so update screen contents when vm arrives...
            if ((m_VM = e.NewValue as TargetSetupViewModel) != null)
            {
                m_VM.PropertyChanged += OnVM_PropertyChanged;
                // The subscription is made before the refresh, so property changes raised by the
                // refresh reach this frame.
                m_VM.RefreshTargetInfoFromServer();
            }
        }

        /// <summary>
        /// The editor popup holds both editors: the configurator for a new schedule, the edit
        /// control (bound to CurrentEditSchedule) for an existing one.
        /// </summary>
        private void OnVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "EditMode")
            {
                // Any mode other than Existing shows the new-schedule configurator.
                bool existing = m_VM.EditMode == TargetSetupViewModel.ScheduleEditMode.Existing;
                currentschedule_editor.Visibility = existing ? Visibility.Visible : Visibility.Collapsed;
                newschedule_configurator.Visibility = existing ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void newschedule_configurator_DoneEditing(object sender, EventArgs e)
        {
            m_VM.CommitEditCommand.Execute(sender); //(sender is TargetRecurrenceSchedule).  See invocation in code behind of RecurrenceConfigurator.xaml
        }


        private void newschedule_configurator_CancelEditing(object sender, EventArgs e)
        {
            // For cancel, the configurator's DataContext object is passed to the command, not the
            // configurator itself.
            m_VM.CancelEditCommand.Execute(sender.GetDataContextObject<Object>());
        }


        private void currentschedule_editor_RecurrenceEditFinished(object sender, EventArgs e)
        {
            // For the existing-schedule editor, the edited schedule is taken from the editor's
            // DataContext.
            m_VM.CommitEditCommand.Execute(sender.GetDataContextObject<Object>());
        }

        private void currentschedule_editor_RecurrenceEditCanceled(object sender, EventArgs e)
        {
            m_VM.CancelEditCommand.Execute(sender.GetDataContextObject<Object>());
        }

    }//EOC
}//EON
