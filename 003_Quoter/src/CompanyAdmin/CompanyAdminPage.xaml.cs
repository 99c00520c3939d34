/*
 * Runs the company administration page: a company list with its users, an org chart, and target
 * and security frames, with one of these shown at a time. PerformCompanyRefresh subscribes
 * OnFullCompanyDownload to the session and requests the full company structure. That handler
 * rebuilds Companies from the returned CompanyInfo list as bindable Company and qtUser objects.
 * Click handlers get their data object from the clicked element, then either load it into the
 * one-item PropertyFrameItems edit frame under a matching DataTemplate, or call the session to
 * detach, attach, save or resend. m_CurrentCompany passes the company picked by the last add, edit
 * or org-chart selection on to the user save.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Quoter.Extensions;
using System;
using System.Collections.Generic;
using static Quoter.QuoteSession;


namespace Quoter.CompanyAdmin
{
    /// <summary>
    /// Interaction logic for CompanyAdminPage.xaml
    /// </summary>
    public partial class CompanyAdminPage : UserControl
    {
        
        /// <summary>
        /// Bound to lstCompanies in the constructor; it is refilled only by OnFullCompanyDownload,
        /// which clears it first.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Company> Companies = new System.Collections.ObjectModel.ObservableCollection<Company>();  
        /// <summary>
        /// Bound to propertyFrame; every handler here clears it before adding, so it holds at most
        /// one object, the one being edited.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<object> PropertyFrameItems = new System.Collections.ObjectModel.ObservableCollection<object>();
        /// <summary>
        /// Set by clickAddUser, clickEditUser and the org-chart selection; btnSaveUserDetails reads
        /// it to know which company the saved user belongs to.
        /// </summary>
        Company m_CurrentCompany = null;
        /// <summary>
        /// Guards against overlapping downloads: set in PerformCompanyRefresh and cleared only when
        /// OnFullCompanyDownload runs.
        /// </summary>
        bool m_bIsRefreshing = false;

        public CompanyAdminPage()
        {
            InitializeComponent();
            lstCompanies.ItemsSource = Companies;
            propertyFrame.ItemsSource = PropertyFrameItems;
        }


        /// <summary>
        /// The side borders and splitter are shown for the org chart and company list views and
        /// hidden for the target and security views.
        /// </summary>
        void SetMainGridVisibility(Visibility v)
        {
            leftBorder.Visibility = v;
            rightBorder.Visibility = v;
            gridSplitter.Visibility = v;
        }

        internal void OnViewOrgChart()
        {
            // Each view method hides all four panels first, so only the one it then makes visible
            // is ever shown.
            CollapseFrames();
            this.orgChart.Visibility = System.Windows.Visibility.Visible;
            SetMainGridVisibility(Visibility.Visible);
        }

        internal void OnViewCompanyList()
        {
            CollapseFrames();
            this.lstCompanies.Visibility = System.Windows.Visibility.Visible;
            SetMainGridVisibility(Visibility.Visible);
        }

        internal void OnViewTarget()
        {
            CollapseFrames();
            this.targetFrame.Visibility = Visibility.Visible;
            SetMainGridVisibility(Visibility.Collapsed);
        }

        internal void OnViewSecurity()
        {
            CollapseFrames();
            this.securityFrame.Visibility = Visibility.Visible;
            SetMainGridVisibility(Visibility.Collapsed);
        }

        void CollapseFrames()
        {
            this.targetFrame.Visibility = Visibility.Collapsed;
            this.orgChart.Visibility = Visibility.Collapsed;
            this.lstCompanies.Visibility = Visibility.Collapsed;
            this.securityFrame.Visibility = Visibility.Collapsed;
        }
        
        /// <summary>
        /// Completion handler for GetFullCompanyStructure; it replaces the whole company list with
        /// the downloaded structure.
        /// </summary>
        internal void OnFullCompanyDownload(object sender, SessionEventArgs e)
        {
            // The list is cleared even when the result is null or empty, so a failed or empty
            // download leaves no companies shown.
            Companies.Clear();
            // Unsubscribing here means each PerformCompanyRefresh call handles exactly one
            // completion and handlers don't pile up.
            Global.Session.GetFullCompanyStructureComplete -= OnFullCompanyDownload;


            List<DataObjects.Web.CompanyInfo> companies = e.Value as List<DataObjects.Web.CompanyInfo>;
            if (companies != null && companies.Count > 0)
            {
                foreach (DataObjects.Web.CompanyInfo company in companies)
                {
                    // rebuild a version of the company that the UI can bind
                    Company c = new Company();
                    c.idCompany = company.CompanyId;
                    c.CompanyName = company.Name;
                    c.Description = company.Description;
                    c.Logo =  HelperFunctions.ImageFromBytes(company.Logo, 0);
                    c.UniqueID = company.UniqueId;
                    c.License = new LicenseInfoData();
                    // License.CompanyID is set only when license data came back; otherwise it
                    // stays 0, and the LicenseInfo handlers refuse edits for CompanyID 0.
                    c.License.CompanyUniqueId = c.UniqueID;
                    if (company.LicenseInfo != null)
                    {
                        c.License.CompanyID = company.CompanyId;
                        c.License.CurrentUsers = company.LicenseInfo.CurrentUsers;
                        c.License.Expires = company.LicenseInfo.Expires;
                        c.License.MaxUsers = company.LicenseInfo.MaxUsers;
                    }
                    

                    foreach (DataObjects.Web.FullUser user in company.Users)
                    {
                        // Each server FullUser is converted to a qtUser by serialising it to JSON
                        // and deserialising that text as qtUser.
                        string json = user.ToJson();
                        qtUser u = DataObjects.DataObjectBase.FromJson<qtUser>(json);
                        c.Users.Add(u);
                    }

                    Companies.Add(c);
                }
            }

            // Clearing the flag lets the next PerformCompanyRefresh start a new download.
            m_bIsRefreshing = false;
        }

        internal void PerformCompanyRefresh()
        {
            if (this.InDesignMode()) 
                return;

            // we had a problem with 2 refreshes going at once (when the window came into focus because
            // of a message box, and when the user clicked 'view organisation) - crashing everything.
            if (!m_bIsRefreshing)
            {
                m_bIsRefreshing = true;
                // The handler is subscribed before the request is sent, so the completion event
                // can't be missed.
                Global.Session.GetFullCompanyStructureComplete += OnFullCompanyDownload;
                Global.Session.GetFullCompanyStructure(true, true, false, null);
            }

            // The security view refreshes from its own view model whether or not a company
            // download was started above.
            if ( securityFrame.Visibility == System.Windows.Visibility.Visible)
            {
                // Security section has its own refresh
                if (Resources["SecurityViewModel"] is Security.SecuritySetupViewModel vm)
                    vm.RefreshFromServer();
            }
        }

        private void btnDetachUser_Click(object sender, RoutedEventArgs e)
        {
            // this loops back to the company...
            Company company= null;
            // The user list sits inside a company item, so the nearest parent ItemsControl's
            // DataContext is the owning company.
            ItemsControl ic = HelperFunctions.TryFindParent<ItemsControl>(sender as DependencyObject);
            if (ic != null)
            {
                company = ic.DataContext as Company;
            }

            //... and the user.
            qtUser user = HelperFunctions.ObjectFromSource<qtUser, Button>(sender);
            if (user != null && company != null)
            {
                // remove direct from the server / db
                if (user.idUser == 0)
                {
                    // An idUser of 0 marks a user added locally by clickAddUser and never saved,
                    // so it is only removed from the local list with no server call.
                    company.Users.Remove(user);
                    PropertyFrameItems.Clear();                    
                }
                else
                {
                    string strmessage = string.Format("Are you sure you want to detach {0} {1} from {2}?", user.FirstName, user.Surname, company.CompanyName);
                    if (MessageBox.Show(strmessage, "Detach Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // The user is removed locally and the edit frame cleared only if the
                        // server detach reports success; on failure the list is unchanged.
                        if (Global.Session.DetachUser(user.idUser, company.UniqueID))
                        {
                            company.Users.Remove(user);
                            PropertyFrameItems.Clear();
                        }
                    }
                }
            }
        }

        private void btnProfilePic_Click(object sender, RoutedEventArgs e)
        {
            qtUser user = sender.GetDataContextObject<qtUser>();
            if (user != null)
            {
                // get an image file 
                Microsoft.Win32.OpenFileDialog openFile = new Microsoft.Win32.OpenFileDialog();
                openFile.Filter = "Image Files|*.jpg;*.bmp;*.ico;*.png;*.jpeg";
                if (openFile.ShowDialog() == true)
                {
                    System.Windows.Media.Imaging.BitmapImage pic = new System.Windows.Media.Imaging.BitmapImage();

                    pic.BeginInit();
                    // The file is decoded at 256 pixels wide, and OnLoad caching reads it fully
                    // during EndInit, before ClampBitmapImage limits it to 256 by 256.
                    pic.DecodePixelWidth = 256;
                    pic.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    pic.UriSource = new Uri(openFile.FileName);
                    pic.EndInit();

                    pic = HelperFunctions.ClampBitmapImage(pic, 256, 256);
                    
                    // this is not needed as it is done automatically when added to the image control, but when
                    // uploading the image we require the image to be frozen otherwise you would get the error 'must be
                    // created on the ui thread'
                    if (pic.CanFreeze) pic.Freeze();
                    
                    user.UserProfileImage.SetValue(pic);
                }
            }
        }

        private void btnResendWelcome_Click(object sender, RoutedEventArgs e)
        {
            qtUser user = HelperFunctions.ObjectFromSource<qtUser, Button>(sender);
            if (user != null)
            {
                // The welcome email is sent using the user's Email and FirstName as currently held
                // in the UI object.
                Global.Session.ResendWelcomeEmail(user.Email, user.FirstName);    
            }
            
        }

        private void btnSaveCompanyDetails_Click(object sender, RoutedEventArgs e)
        {
            Company company = HelperFunctions.ObjectFromSource<Company, Button>(sender);
            if (company != null)
            {
                // A company id of 0 means it has no server record, and only a message is shown;
                // for any other id this handler throws.
                if (company.idCompany == 0)
                {
                    MessageBox.Show("Company creation is available in the SytaBex Portal.", "Create Company", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                    throw new Exception("Unsupported");
            }
        }

        private void btnSaveUserDetails_Click(object sender, RoutedEventArgs e)
        {
            qtUser user = HelperFunctions.ObjectFromSource<qtUser, Button>(sender);
            if (user != null)
            {
                // A blank or whitespace email stops the save before any server call.
                if (string.IsNullOrWhiteSpace(user.Email))
                {
                    MessageBox.Show("Please enter an email address.", "No Email Address", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (Global.Session.UpdateUserDetails(user, m_CurrentCompany.UniqueID))
                {
                    // set the image first, then attatch to copmany - so when you add a user and attatch them to a
                    // company, you can set the save the profile pic first, and the user is copied over to the company
                    Global.Session.SetUserImage(user, HelperFunctions.BytesFromImage(user.UserProfileImage.Value), "ProfilePic", "");

                    if (m_CurrentCompany != null)
                        Global.Session.AttachUserToCompany(user.idUser, m_CurrentCompany.idCompany, m_CurrentCompany.UniqueID);
                }
            }
        }

        private void btnSelectCompanyLogo_Click(object sender, RoutedEventArgs e)
        {
            Company company = HelperFunctions.ObjectFromSource<Company, Button>(sender);
            if (company != null)
            {
                // get an image file 
                Microsoft.Win32.OpenFileDialog openFile = new Microsoft.Win32.OpenFileDialog();
                openFile.Filter = "Image Files|*.jpg;*.bmp;*.ico;*.png;*.jpeg";
                if (openFile.ShowDialog() == true)
                {
                    System.Windows.Media.Imaging.BitmapImage pic = new System.Windows.Media.Imaging.BitmapImage();

                    pic.BeginInit();
                    // The logo is loaded and clamped the same way as a profile picture, but it is
                    // not frozen before being assigned.
                    pic.DecodePixelWidth = 256;
                    pic.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    pic.UriSource = new Uri(openFile.FileName);
                    pic.EndInit();

                    pic = HelperFunctions.ClampBitmapImage(pic, 256, 256);

                    company.Logo = pic;
                }
            }
        }

        private void OnCompanyUniqueIDToClipboard_Click(object sender, RoutedEventArgs e)
        {
            Company company = HelperFunctions.ObjectFromSource<Company, Button>(sender);
            if(company != null)
            {
                // Copies the company's UniqueID string to the clipboard as plain text.
                Clipboard.SetText(company.UniqueID);
            }
        }

        
        #region EditCompanyDetails

        /// <summary>
        /// Adds an unsaved user with a placeholder email to the company's local list and opens it
        /// for editing; nothing reaches the server until Save.
        /// </summary>
        void clickAddUser(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Company company = HelperFunctions.ObjectFromSource<Company, TextBlock>(sender);
            if (company != null)
            {
                // Remembered so that btnSaveUserDetails later attaches the new user to this
                // company.
                m_CurrentCompany = company;
                qtUser u = new qtUser();
                u.Email = "new_user@somewhere.com";
                company.Users.Add(u);
                DataTemplate template = mainGrid.Resources["UserDetailsTemplate"] as DataTemplate;
                if (template != null)
                {
                    PropertyFrameItems.Clear();
                    PropertyFrameItems.Add(u);
                    // Setting ItemTemplate after filling the collection shows the single item with
                    // the user details layout; if the resource is missing, the user is still added
                    // but not shown.
                    propertyFrame.ItemTemplate = template;
                }
            }
        }

        void clickAttachUser(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Company company = HelperFunctions.ObjectFromSource<Company, TextBlock>(sender);
            if (company != null)
            {
                // The dialog is owned by the Window that contains the main window, so it opens
                // modally over it.
                AttachUserByEmail aube = new AttachUserByEmail();
                aube.Owner = Global.TheMainWindow.ParentOfType<Window>();
                if (aube.ShowDialog() == true)
                {
                    // The attach is sent by email address only; company.Users is not changed here.
                    Global.Session.AttachUserToCompany(aube.txtEmail.Text, company.idCompany, company.UniqueID);
                }
            }
        }

        void clickEditCompany(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Company company = HelperFunctions.ObjectFromSource<Company, TextBlock>(sender);
            if (company != null)
            {
                DataTemplate template = mainGrid.Resources["CompanyDetailsTemplate"] as DataTemplate;
                if (template != null)
                {
                    PropertyFrameItems.Clear();
                    PropertyFrameItems.Add(company);
                    propertyFrame.ItemTemplate = template;
                }
            }
        }

        void clickEditUser(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Check if the click was inside a Company item's DataTemplate.
            // This loops back to the company...
            ItemsControl ic = HelperFunctions.TryFindParent<ItemsControl>(sender as DependencyObject);
            if (ic != null)
            {
                // If no parent ItemsControl is found, m_CurrentCompany keeps its previous value;
                // if one is found whose DataContext is not a Company, it becomes null.
                m_CurrentCompany = ic.DataContext as Company;
            }

            //... and the user.
            qtUser user = HelperFunctions.ObjectFromSource<qtUser, TextBlock>(sender);
            if (user != null)
            {
                LoadUserIntoEditFrame(user);
            }
            
        }

        void LoadUserIntoEditFrame(qtUser user)
        {
            DataTemplate template = mainGrid.Resources["UserDetailsTemplate"] as DataTemplate;
            if (template != null)
            {
                PropertyFrameItems.Clear();
                PropertyFrameItems.Add(user);
                propertyFrame.ItemTemplate = template;
            }
        }

        /// <summary>
        /// Shows an org chart division in the edit frame with the division template; it is only
        /// reached from org chart selection.
        /// </summary>
        void LoadDivisionIntoEditFrame(OrgChart.OrgChartNodeDivision division)
        {
            DataTemplate template = mainGrid.Resources["OrgChartDivisionTemplate"] as DataTemplate;
            if (template != null)
            {
                PropertyFrameItems.Clear();
                PropertyFrameItems.Add(division);
                propertyFrame.ItemTemplate = template;
            }
        }

        private void OnOrgChart_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is OrgChart.OrgChartNodeUser)
            {
                OrgChart.OrgChartNodeUser user = e.NewValue as OrgChart.OrgChartNodeUser;
                int userid = user.UserID;

                // Org chart users are matched only within the session's own company;
                // SingleOrDefault throws if two companies share that UniqueID or two users share
                // the id.
                Company company = Companies.SingleOrDefault(c => c.UniqueID == Global.Session.UniqueCompanyID);
                if (company != null)
                {
                    qtUser thisUser = company.Users.SingleOrDefault(u => u.idUser == userid);
                    if (thisUser != null)
                    {
                        m_CurrentCompany = company;
                        LoadUserIntoEditFrame(thisUser);
                    }
                }
            }
            else if (e.NewValue is OrgChart.OrgChartNodeDivision)
            {
                // Division nodes need no company lookup and go straight to the edit frame.
                LoadDivisionIntoEditFrame(e.NewValue as OrgChart.OrgChartNodeDivision);
            }
        }
        #endregion

        private void OnControl_VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A refresh starts on a visibility change only while no companies are loaded, so the
            // first showing loads data and later ones reuse it.
            if (this.Companies.Count == 0)
            {
                PerformCompanyRefresh();
            }
        }
        
    }
}
