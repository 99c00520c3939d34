using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SytaBex.Models;

namespace Quoter.Leads
{
    /// <summary>
    /// Interaction logic for LeadCreationWindow.xaml: creates a new lead, or edits the copy of a
    /// lead given as ViewModel, and saves it to the server. DialogResult is true once saved.
    /// </summary>
    public partial class LeadCreationWindow : Window
    {
        public enum LeadWindowMode { Create, Edit }

        /// <summary>
        /// CanAssign lets the user pick who the lead goes to (or nobody); ForSelf gives a new lead
        /// to the current user.
        /// </summary>
        public enum LeadWindowAssignment { CanAssign, ForSelf }

        private static readonly List<LeadCreationWindow> OpenWindows = new List<LeadCreationWindow>();

        private LeadItemViewModel m_ViewModel;
        private bool m_OwnsViewModel;
        private LeadsToAssignUserList m_UserList;

        public LeadCreationWindow()
        {
            InitializeComponent();
        }

        public LeadWindowMode WindowMode { get; set; }

        public LeadWindowAssignment Assignment { get; set; }

        /// <summary>
        /// The lead being edited; a window in Create mode makes its own for a new lead.
        /// </summary>
        public LeadItemViewModel ViewModel
        {
            get
            {
                if (m_ViewModel == null)
                {
                    m_ViewModel = new LeadItemViewModel(new Lead { Created = DateTime.Now });
                    m_OwnsViewModel = true;
                    DataContext = m_ViewModel;
                }
                return m_ViewModel;
            }
            set
            {
                m_ViewModel = value;
                m_OwnsViewModel = false;
                DataContext = value;
            }
        }

        /// <summary>
        /// The open editor of a saved lead, so a second edit activates it rather than opening
        /// another; null when there is none.
        /// </summary>
        internal static LeadCreationWindow InstanceForLead(int idLead)
        {
            if (idLead == 0)
                return null;
            return OpenWindows.FirstOrDefault(w => w.m_ViewModel?.Lead?.idLead == idLead);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            OpenWindows.Add(this);
            DataContext = ViewModel;
            Title = WindowMode == LeadWindowMode.Create ? "New Lead" : "Edit Lead";

            bool canAssign = Assignment == LeadWindowAssignment.CanAssign;
            labelAssignTo.Visibility = canAssign ? Visibility.Visible : Visibility.Collapsed;
            comboAssignTo.Visibility = canAssign ? Visibility.Visible : Visibility.Collapsed;
            if (canAssign)
            {
                m_UserList = new LeadsToAssignUserList(true);
                comboAssignTo.ItemsSource = m_UserList;
                comboAssignTo.SelectedIndex = 0; // Unassigned
                int? assignedId = ViewModel.Lead.AssignedToUser?.UserID;
                if (assignedId.HasValue)
                {
                    // The users arrive after the list is made, so the current assignee is selected then.
                    m_UserList.OnLoadedCallback = () =>
                        comboAssignTo.SelectedItem = m_UserList.FirstOrDefault(u => u.UserID == assignedId.Value) ?? comboAssignTo.SelectedItem;
                }
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            OpenWindows.Remove(this);
            // A lead made here is still read by the opener after the window closes; disposing only
            // ends its memo subscriptions.
            if (m_OwnsViewModel)
                m_ViewModel?.Dispose();
        }

        /// <summary>
        /// Mandatory fields must be filled first. The lead is saved, then assigned when the
        /// assignee changed (Create mode with ForSelf assigns it to the current user).
        /// </summary>
        private async void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            var model = ViewModel;
            if (MandatoryAttribute.PerformValidation(typeof(LeadItemViewModel), model, out string message, null) > 0)
            {
                MessageBox.Show(message, "Lead", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            buttonSave.IsEnabled = false;
            try
            {
                int? previousAssignee = model.Lead.AssignedToUser?.UserID;
                if (!await model.SaveAsync())
                    return;

                int? assignTo = null;
                string userName = null;
                if (Assignment == LeadWindowAssignment.CanAssign && comboAssignTo.SelectedItem is LeadsAssignToUserModel user && user.UserID > 0)
                {
                    assignTo = user.UserID;
                    userName = user.Name;
                }
                else if (Assignment == LeadWindowAssignment.ForSelf && WindowMode == LeadWindowMode.Create)
                {
                    assignTo = Global.Session.UserID;
                    userName = Global.User?.FirstName + " " + Global.User?.Surname;
                }

                if (assignTo.HasValue && assignTo != previousAssignee)
                    await model.AssignToUserAsync(model.Lead.idLead, assignTo, userName);

                DialogResult = true;
            }
            finally
            {
                buttonSave.IsEnabled = true;
            }
        }
    }
}
