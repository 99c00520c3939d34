/*
 * Authenticates an email and password, either against the web service or, in offline mode, against
 * locally stored profiles, then lists the user's companies as tiles built from LoginCompany
 * objects. The login click fills companyList from the numbered "Database" entries in the returned
 * parameters and, when online, saves each company for later offline use. A tile click copies that
 * company's user fields into Global.User and checks or records offline profile data. It then logs
 * the API client in, loads rights and team, publishes the login event and opens the main window.
 * Password change and reset reuse the same form, switched by the visibility helpers and the reset
 * flag, and finish through session events whose handlers unsubscribe themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Quoter.Properties;
using Quoter.QuoterWebService;
using SecCom;
using System.Reflection;
using Quoter.Extensions;

namespace Quoter
{
    /// <summary>
    /// Data behind one company tile: display fields, license expiry and the user parameter set that
    /// becomes Global.User when the tile is picked. Companies read from the same "Database" entry
    /// share one UserData object.
    /// </summary>
    public class LoginCompany 
    {
        private System.Windows.Media.Imaging.BitmapImage _logo;
        private string _companyname;
        private string _description;
        private int _companyid;
        private string _UniqueID;
        private DateTime _Expires;
        /// <summary>
        /// Holds the whole database entry, not just this company's values;
        /// SetCurrentUserDataFromCompany copies each of its named values onto a matching
        /// Global.User property.
        /// </summary>
        private SecCom.EncodedParam _UserData;

        public LoginCompany()
        {

        }

        public System.Windows.Media.Imaging.BitmapImage Logo
        {
            get { return _logo; }
            set { _logo = value; }
        }

        public string CompanyName
        {
            get { return _companyname; }
            set { _companyname = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public int CompanyID
        {
            get { return _companyid; }
            set { _companyid = value; }
        }

        public string UniqueID
        {
            get { return _UniqueID; }
            set { _UniqueID = value; }
        }

        /// <summary>
        /// Read from the company data and only passed on to SaveUserCompany for the offline copy.
        /// </summary>
        public int OfflineProfileExpiryDays { get; set; }

        public DateTime Expires
        {
            get { return _Expires; }
            set { _Expires = value; }
        }

        public SecCom.EncodedParam UserData
        {
            get { return _UserData; }
            set { _UserData = value; }
        }

        /// <summary>
        /// TimeSpan.Days truncates toward zero, so 59 days 23 hours gives 59 and shows the marker,
        /// while 60 days 5 hours gives 60 and hides it. An expired license gives zero or less,
        /// which is also under 60. Hidden rather than Collapsed keeps the marker's space in the
        /// tile layout.
        /// </summary>
        public Visibility ShowLicenseExpiring
        {
            get
            {
                var days = _Expires.Subtract(DateTime.Now).Days;               
                return days < 60 ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Because Days truncates, a license with 0.9 days left reads 0 and is reported as expired,
        /// and 1.5 days gives "Expires in 1 days." companyselect_click applies the same rule to set
        /// CompanyLicenseExpired.
        /// </summary>
        public string ExpiryTooltip
        {
            get
            {
                var days = _Expires.Subtract(DateTime.Now).Days;
                if (days > 0)
                    return $"Expires in {days} days.";
                else
                    return "This license has expired.";
            }
        }
    }

    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window
    {
        /// <summary>
        /// Rebuilt on every login click and cleared by ShowAllInitial. A plain List does not notify
        /// the list box, so ItemsSource is reassigned after the list is filled.
        /// </summary>
        private System.Collections.Generic.List<LoginCompany> companyList = new System.Collections.Generic.List<LoginCompany>();
        /// <summary>
        /// Set by forgotPassword_Click and cleared by changePassword_Click; confirmPassword_Click
        /// passes it to ChangePassword together with the reset code text, so it records which flow
        /// the shared new-password fields belong to.
        /// </summary>
        private bool m_bAskingForReset = false;
        private bool m_bChangingPassword = false;


        /// <summary>
        /// The theme is applied after InitializeComponent. The user name box is prefilled from the
        /// last successful login saved in settings.
        /// </summary>
        public Login()
        {
            this.InitializeComponent();

            Telerik.Windows.Controls.StyleManager.ApplicationTheme = new Telerik.Windows.Controls.Windows8Theme();
            var path = Global.RootPackagePath; // This ensures global is loaded which has offline manager setup on the server
            txtUserName.Text = QuoterSettings.Settings.LastUser.SafeToString();

            // Load the login banner
            BitmapImage secondaryImage = new BitmapImage();
            // The banner is a fixed file beside the executable. Any exception while setting up the
            // image leaves the splash empty instead of stopping the window from opening.
            try
            {
                secondaryImage.BeginInit();
                secondaryImage.UriSource = new Uri(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Login_Banner_2024.jpg"), UriKind.RelativeOrAbsolute);
                secondaryImage.EndInit();
                imgSplash.Source = secondaryImage;
            }
            catch (Exception)
            {
                imgSplash.Source = null;
            }

        }

        /// <summary>
        /// The native window handle first exists here, so the style change cannot be made in the
        /// constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            this.HideMinimizeAndMaximizeButtons();
        }

        #region Login Functions


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The service call is synchronous, so the UI thread blocks until it returns. Both buttons
        /// stay disabled meanwhile, and every exit path below re-enables them except the ones that
        /// close the window or leave the tile view.
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            companyList.Clear();
            lstCompanies.ItemsSource = null;
            lblError.Visibility = Visibility.Visible;
            lblError.Foreground = Brushes.Black;
            lblError.Text = "Logging in...";
            btnLogin.IsEnabled = false;
            btnCancel.IsEnabled = false;

            lblCompanySelect.Visibility = Visibility.Hidden;

            // Forces the "Logging in..." text to lay out before the blocking call below; it is not
            // drawn until that call returns.
            UpdateLayout();

            this.Cursor = Cursors.Wait;

            try
            {
                var param = new EncodedParam();
                param["Email"] = txtUserName.Text;
                param["Password"] = txtPassword.Password;
                EncodedParam userParam = null; // We now store a collection of possible logins
                SWWebParam wparResult;
                SWWebParam wparIn;
                if (!Global.Session.OfflineMode)
                {
                    // Encode the parameters we want to send it, we must sign these as well so they can't be intercepted and
                    // modified in transit
                    wparIn = Global.Session.CreateWebParam(param);

                    // Now try and login with the encoded and signed parameters
                    wparResult = Global.Session.Service.LoginUser(wparIn);

                    // The result will be a collection of login info, one per company
                    userParam = new EncodedParam(wparResult.Data, wparResult.Key);
                }
                else
                {
                    // Offline mode
                    try
                    {
                        // A failed password check throws here so that the catch below turns it
                        // into the same error parameter form that the online path returns.
                        if (Global.OfflineManager.ValidateUser(txtUserName.Text, txtPassword.Password))
                        {
                            userParam = Global.OfflineManager.LoadUser(txtUserName.Text, true);
                        }
                        else
                            throw new Exception("Password provided is invalid.");
                    }
                    catch (Exception exip)
                    {
                        // Both paths then meet the single IsError check below, and the message
                        // appears in red under the login fields.
                        userParam = new EncodedParam();
                        userParam["_Error"] = true;
                        userParam["_Return"] = exip.Message;
                    }
                }

                // If we came back with an error, show it and stop
                if (userParam.IsError == true)
                {
                    // This early return still passes through finally, which restores the cursor.
                    // The company list stays empty and its label stays hidden.
                    lblError.Foreground = Brushes.Red;
                    lblError.Text = userParam.ReturnValue.SafeToString();
                    lblError.Visibility = Visibility.Visible;
                    btnLogin.IsEnabled = true;
                    btnCancel.IsEnabled = true;

                    return;
                }

                // The session's user ID and admin flags are read from Global.User here. They are
                // read again in SetCurrentUserDataFromCompany once the picked company's fields
                // have been copied in.
                Global.Session.UserID = Global.User.idUser;
                Global.Session.UserIsAdmin = Global.User.Admin.GetValueOrDefault();
                Global.Session.UserIsSuperAdmin = Global.User.SuperAdmin.GetValueOrDefault(); // Probable not necessary

                // Reads "Database1", "Database2" and so on until the first missing key, so entries
                // 1, 2 and 4 stop after 2. The counter advances before the type check, so an entry
                // that is not an EncodedParam is skipped without looping forever. Each entry's
                // "CompanyData" is an array of per-company parameter sets.
                int x = 1;
                while (userParam["Database" + x.ToString()] != null)
                {
                    EncodedParam dbparam = userParam["Database" + x.ToString()] as EncodedParam;
                    x += 1;
                    if (dbparam != null)
                    {
                        object[] compparams = (object[])dbparam["CompanyData"];
                        if (compparams != null)
                        {
                            foreach (EncodedParam p in compparams)
                            {
                                // Null elements and elements without parameters produce no tile.
                                if (p != null && p.Parameters != null)
                                {
                                    LoginCompany c = new LoginCompany();
                                    // The database entry, not the company's own set, is kept, so
                                    // every company from that database logs in with the same user
                                    // fields.
                                    c.UserData = dbparam;
                                    c.CompanyID = p["CompanyID"].SafeToInt32();
                                    c.CompanyName = p["CompanyName"].SafeToString();
                                    c.Description = p["Description"].SafeToString();

                                    // Only the decoded image goes on the tile; the raw bytes are
                                    // what SaveUserCompany stores for offline use.
                                    c.Logo = HelperFunctions.ImageFromBytes(p["Logo"] as byte[], 0);

                                    c.OfflineProfileExpiryDays = p["OfflineProfileExpiryDays"].SafeToInt32();
                                    c.UniqueID = p["UniqueID"].SafeToString();
                                    c.Expires = p["LicenseExpires"].SafeToDateTime();
                                    companyList.Add(c);

                                    // Save the company as an offline company
                                    if (Global.Session.OfflineMode == false)
                                        Global.OfflineManager.SaveUserCompany(dbparam["idUser"].SafeToInt32(), c.CompanyID, c.CompanyName, c.Description, p["Logo"] as byte[], c.OfflineProfileExpiryDays, c.UniqueID);
                                }
                            }
                        }
                    }
                }

                // Shown even when no company was found; the zero-count message is added further
                // down.
                lstCompanies.Visibility = Visibility.Visible;
                lstCompanies.ItemsSource = companyList;
                btnLogin.IsEnabled = true;
                btnCancel.IsEnabled = true;
                lblError.Visibility = Visibility.Hidden;
                lblCompanySelect.Visibility = Visibility.Visible;
                UpdateLayout();

                // Easy way to get the panel that the items are in to change the column count so they all fit nice
                UniformGrid ug = HelperFunctions.GetVisualChild<UniformGrid>(lstCompanies);
                // The panel is looked up only after UpdateLayout, once the list's item containers
                // exist. Columns are capped at three: 2 companies give 2 columns, and 5 give 3
                // columns over two rows.
                if (ug != null)
                    ug.Columns = Math.Min(companyList.Count, 3);

                // Layout is updated again before Center, so the position is computed after the
                // credential fields are hidden.
                HideAllForCompanySelect();

                UpdateLayout();
                Center();

                QuoterSettings.Settings.LastUser = txtUserName.Text;
                // Only the string's hash code is kept in settings, not the password text.
                QuoterSettings.Settings.ValidPassword = txtPassword.Password.GetHashCode();

                // With zero companies the emptied tile view remains and the message is shown in
                // red.
                if (companyList.Count == 0)
                {
                    // User is not linked to any company
                    lblError.Foreground = Brushes.Red;
                    lblError.Text = "You are not linked to any company profiles";
                    lblError.Visibility = Visibility.Visible;
                    btnLogin.IsEnabled = true;
                    btnCancel.IsEnabled = true;
                }

            }
            catch (Exception exi)
            {
                // Online failures offer offline mode. An unreachable endpoint gets a fixed message
                // and is only written to the local log. Any other error is also sent to the remote
                // trace, and its own message is shown.
                if (Global.Session.OfflineMode == false)
                {
                    string s;
                    if (exi is System.ServiceModel.EndpointNotFoundException)
                        s = "Unable to communicate with server, check your internet connection.";
                    else
                    {
                        Global.Session.RemoteLogTrace(exi);
                        s = exi.Message;
                    }

                    App.EmergencyWriteLog(exi);
                    if (MessageBox.Show("Failed logging in. " + s + "\nWould you like to run in Offline Mode?", "Login Failed", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        // The form stays as it is, so pressing Login again takes the offline
                        // branch with the same credentials. Answering No closes the window
                        // instead.
                        Global.Session.OfflineMode = true;
                        btnLogin.IsEnabled = true;
                        btnCancel.IsEnabled = true;
                        lblError.Visibility = Visibility.Visible;
                        lblError.Text = "Please login offline...";
                    }
                    else
                        this.Close();
                }
                else
                {
                    // In offline mode there is no fallback; the error is shown and the user can
                    // try again.
                    MessageBox.Show("Failed logging in. " + exi.Message);
                    lblError.Text = exi.Message;
                    btnLogin.IsEnabled = true;
                    btnCancel.IsEnabled = true;
                }
            }
            finally
            {
                // Runs on every path, including the early error return.
                this.Cursor = Cursors.Arrow;
            }

        }

        /// <summary>
        /// Sets each Global.User property whose name matches a parameter, found by reflection. A
        /// null value for a value-type property becomes 0 before conversion, and nullable
        /// properties convert to their underlying type. For example, null "idUser" on an int?
        /// property becomes 0. A null value for a reference-type property is skipped, so that
        /// property keeps its earlier value.
        /// </summary>
        private void SetCurrentUserDataFromCompany(EncodedParam eUserData)
        {
            foreach (Param p in eUserData.Parameters)
            {
                var i = Global.User.GetType().GetProperty(p.Name);
                if (i != null)
                {
                    object v = p.Value;
                    if (p.Value == null && i.PropertyType.IsValueType) v = 0;
                    if (v != null)
                        i.SetValue(Global.User, Convert.ChangeType(v, Nullable.GetUnderlyingType(i.PropertyType) ?? i.PropertyType), null);
                }
            }

            // Read after the copy so the session carries the picked company's user ID and admin
            // flags.
            Global.Session.UserID = Global.User.idUser;
            Global.Session.UserIsAdmin = Global.User.Admin.GetValueOrDefault();
            Global.Session.UserIsSuperAdmin = Global.User.SuperAdmin.GetValueOrDefault(); // Probable not necessary
        }

        /// <summary>
        /// Tiles and the select button both route here; only the sender's DataContext is used, so
        /// the event arguments may be null.
        /// </summary>
        private async void companyselect_click(object sender, MouseButtonEventArgs e)
        {
            var img = sender as FrameworkElement;
            if (img != null)
            {
                LoginCompany c = img.DataContext as LoginCompany;
                if (c != null)
                {
                    Cursor = Cursors.Wait;

                    // Copied first, because the offline profile save, the API login and the rights
                    // calls below all read Global.User or Session.UserID.
                    SetCurrentUserDataFromCompany(c.UserData);

                    if (Global.Session.OfflineMode)
                    {
                        // Check the expiry
                        try
                        {
                            // A stale offline profile switches the session back to online mode and
                            // restores the credential form, so the next Login click goes to the
                            // server.
                            if (Global.OfflineManager.CheckOfflineProfileExpiry(txtUserName.Text, c.UniqueID) == false)
                            {
                                MessageBox.Show("This company requires that you perform an Online login before you can use the package. Please login online.", "Login Required", MessageBoxButton.OK, MessageBoxImage.Error);
                                Global.Session.OfflineMode = false;
                                ShowAllInitial();
                                return;
                            }
                        }
                        catch (Exception exi)
                        {
                            Global.Session.RemoteLogTrace(exi);
                            MessageBox.Show(exi.Message);
                            return;
                        }
                    }
                    else
                    {
                        // Save the offline profile (the user's fields and password hash for this company) for an offline login later
                        Global.OfflineManager.SaveUser(Newtonsoft.Json.JsonConvert.DeserializeObject<SytaBex.Models.UserFull>(DataObjects.DataObjectBase.GenericObjectToJson(Global.User)), Quoter.OfflineMode.Manager.PasswordHash(txtPassword.Password), c.UniqueID);

                        // Register the last date this profile was logged into online, so we can force a new login after a period
                        Global.OfflineManager.RegisterLoginTime(txtUserName.Text, c.UniqueID);
                    }

                    // The API client is logged in for the picked company; the login event starts the cq:// pipe server and realtime notifications
                    var userLogin = new SytaBex.Models.UserLogin { UserName = txtUserName.Text, Password = txtPassword.Password, CompanyId = Guid.TryParse(c.UniqueID, out Guid companyGuid) ? companyGuid : null, Client = SytaBex.Models.ClientType.Desktop, ClientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(), ComputerName = Environment.MachineName };
                    // Online, the API client logs in for the picked company. Offline, no server is
                    // reached, so a minimal session user is built from Global.User. On failure the
                    // window stays on the tile view.
                    try
                    {
                        if (!Global.Session.OfflineMode)
                            await Global.APIClient.LoginService.Login(userLogin);
                        else
                            Global.APIClient.Session.User = new SytaBex.Models.UserBasic { UserID = Global.User.idUser, Email = Global.User.Email, FirstName = Global.User.FirstName, Surname = Global.User.Surname };
                    }
                    catch (Exception exi)
                    {
                        Global.Session.RemoteLogTrace(exi);
                        MessageBox.Show(exi.Message);
                        Cursor = Cursors.Arrow;
                        return;
                    }

                    // Store the selected company
                    Global.Session.CompanyID = c.CompanyID;
                    Global.Session.UniqueCompanyID = c.UniqueID;
                    Global.Session.CompanyName = c.CompanyName;
                    // Read as the company tile reads it (ExpiryTooltip): under one whole day left
                    // counts as expired. Generating, emailing and publishing check this flag.
                    Global.CompanyLicenseExpired = c.Expires.Subtract(DateTime.Now).Days <= 0;

                    // Rights and team for this company, before the login event and the main window read them (the server
                    // calls need the company stored above). Online they are kept for a later offline login. No team (0) is null.
                    int teamId;
                    // Online, rights and team come from the server on a worker thread so the
                    // window stays responsive. Both are then saved so a later offline login can
                    // load them.
                    if (!Global.Session.OfflineMode)
                    {
                        Global.CurrentSecurity = await Task.Run(() => Global.Session.GetCurrentUserSecurity());
                        Global.OfflineManager.SaveSecurity(Global.Session.UserID, c.UniqueID, Global.CurrentSecurity);
                        teamId = await Task.Run(() => Global.Session.GetUserTeamID(Global.Session.UserID));
                        Global.OfflineManager.SetUserTeam(Global.Session.UserID, c.CompanyID, c.UniqueID, teamId);
                    }
                    else
                    {
                        // Offline, no API login took place, so the API session's team and team
                        // member are filled here from the stored team ID.
                        Global.CurrentSecurity = Global.OfflineManager.LoadSecurity(Global.Session.UserID, c.UniqueID, Global.Session.UserIsAdmin);
                        teamId = Global.OfflineManager.GetUserTeam(Global.Session.UserID, c.UniqueID);
                        Global.APIClient.Session.Team = teamId == 0 ? null : new SytaBex.Models.Team { idTeam = teamId };
                        Global.APIClient.Session.TeamMember = teamId == 0 ? null : new SytaBex.Models.TeamMember { fidTeam = teamId, fidUser = Global.Session.UserID };
                    }
                    // A team ID of 0 is stored as null.
                    Global.TeamID = teamId == 0 ? null : teamId;

                    Global.User.UserProfileImage.ID = Global.Session.UserID;
                    Global.LatestPackageFile = Global.GetLatestPackageFile();

                    // Published only after company, rights and team are set, because handlers of
                    // the login event read them.
                    Global.EventAggregator.GetEvent<Events.UserLoginEvent>().Publish(userLogin);

                    // Load the main window
                    MainWindow mw = new MainWindow();
                    // Shown before this window closes; with WPF's default shutdown mode, closing
                    // the only open window first would end the application.
                    mw.Show();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Shows the new-password fields next to the current password. Hiding the reset-code blocks
        /// makes the current password visible again, and the links are hidden until Confirm or
        /// Cancel.
        /// </summary>
        private void changePassword_Click(object sender, MouseButtonEventArgs e)
        {
            ShowHideChangePasswordBlocks(Visibility.Visible);
            ShowResetCodeBlocks(Visibility.Hidden);
            ShowHideChangeReset(Visibility.Hidden);
            m_bChangingPassword = true;
            m_bAskingForReset = false;
        }

        /// <summary>
        /// Only an empty box is rejected, so whitespace passes. Showing the reset-code blocks hides
        /// the current password field, because the reset code takes its place in the same form.
        /// </summary>
        private void forgotPassword_Click(object sender, MouseButtonEventArgs e)
        {
            string sEmail = txtUserName.Text;

            if (sEmail.Length == 0)
                MessageBox.Show("Please enter an email address for the password reset.");
            else if (MessageBox.Show("Would you like a password reset email sent to " + sEmail + "?", "Password Reset", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                ShowResetCodeBlocks(Visibility.Visible);
                ShowHideChangePasswordBlocks(Visibility.Visible);

                m_bAskingForReset = true;
                m_bChangingPassword = false;
                lblError.Text = "Requesting password reset, please wait...";
                lblError.Visibility = Visibility.Visible;

                // Subscribed before the request is sent, so the completion event cannot arrive
                // with no handler attached.
                Global.Session.RequestPasswordResetComplete += OnPasswordResetRequestDone;
                Global.Session.RequestPasswordReset(sEmail);

                this.Cursor = Cursors.Wait;
                ShowHideChangeReset(Visibility.Hidden);
            }
        }

        void OnPasswordResetRequestDone(object sender, QuoteSession.SessionEventArgs e)
        {
            // Unsubscribing first means each request's handler runs once, and repeated requests do
            // not stack handlers.
            Global.Session.RequestPasswordResetComplete -= OnPasswordResetRequestDone;
            this.Cursor = Cursors.Arrow;
            lblError.Text = e.ReturnValue.ToString();
        }

        void OnPasswordChangeDone(object sender, QuoteSession.SessionEventArgs e)
        {
            Global.Session.ChangePasswordComplete -= OnPasswordChangeDone;
            this.Cursor = Cursors.Arrow;
            lblError.Text = e.ReturnValue.ToString();
            // The event's Value holds the success flag. On success the fields are hidden, which
            // also re-enables Login; on failure they stay open for another try.
            if ((bool)e.Value)
            {
                ShowHideChangePasswordBlocks(Visibility.Hidden);
                ShowResetCodeBlocks(Visibility.Hidden);
            }
        }

        /// <summary>
        /// Hiding the new-password blocks re-enables Login, and the hidden links come back.
        /// </summary>
        private void cancelPassword_Click(object sender, MouseButtonEventArgs e)
        {
            ShowHideChangePasswordBlocks(Visibility.Hidden);
            ShowResetCodeBlocks(Visibility.Hidden);
            ShowHideChangeReset(Visibility.Visible);
        }

        private void confirmPassword_Click(object sender, MouseButtonEventArgs e)
        {
            // Four characters is the minimum: "abc" is rejected and "abcd" passes. The two new
            // entries must match exactly, case included.
            if (txtNewPassword1.Password.Length < 4)
                MessageBox.Show("Please enter a password that is at least 4 characters long.");
            else if (!string.Equals(txtNewPassword1.Password, txtNewPassword2.Password))
                MessageBox.Show("Password and confirmation does not match.", "Try Again", MessageBoxButton.OK, MessageBoxImage.Warning);
            else
            {
                // AppStarting shows busy while leaving the window usable until
                // OnPasswordChangeDone restores the arrow.
                this.Cursor = Cursors.AppStarting;
                lblError.Text = "Requesting password change...";
                lblError.Visibility = Visibility.Visible;
                Global.Session.ChangePasswordComplete += OnPasswordChangeDone;
                Global.Session.ChangePassword(txtUserName.Text, txtResetCode.Text, m_bAskingForReset, txtPassword.Password, txtNewPassword1.Password);
            }
        }

        /// <summary>
        /// The reset code and the current password share one spot and are never visible together.
        /// </summary>
        void ShowResetCodeBlocks(Visibility sh)
        {
            lblResetCode.Visibility = sh;
            txtResetCode.Visibility = sh;
            lblPassword.Visibility = sh == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
            txtPassword.Visibility = sh == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
        }

        void ShowHideChangePasswordBlocks(Visibility sh)
        {
            lblNewPassword.Visibility = sh;
            lblConfirmPassword.Visibility = sh;
            txtNewPassword1.Visibility = sh;
            txtNewPassword2.Visibility = sh;
            lblConfirmPassword.Visibility = sh;
            ShowHideConfirmCancel(sh);
            // Login is disabled while the new-password fields are showing, so a login cannot start
            // in the middle of a change.
            btnLogin.IsEnabled = sh == Visibility.Hidden;
        }

        void ShowHideConfirmCancel(Visibility sh)
        {
            lblConfirm.Visibility = sh;
            lblCancel.Visibility = sh;
        }

        void ShowHideChangeReset(Visibility sh)
        {
            lblForgotPassword.Visibility = sh;
            lblChangePassword.Visibility = sh;
            lblProxySettings.Visibility = sh;
        }

        void HideAllForCompanySelect()
        {
            ShowHideChangePasswordBlocks(Visibility.Hidden);
            ShowHideChangeReset(Visibility.Hidden);
            lblPassword.Visibility = System.Windows.Visibility.Hidden;
            txtPassword.Visibility = System.Windows.Visibility.Hidden;
            lblEmail.Visibility = System.Windows.Visibility.Hidden;
            txtUserName.Visibility = System.Windows.Visibility.Hidden;
            // Collapsed rather than Hidden, so the button gives up its space for the company
            // tiles, while the fields above keep theirs.
            btnLogin.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Uses the primary screen size and the window's set Width and Height. On a 1920×1080
        /// screen an 800×600 window gets Left 560 and Top 240.
        /// </summary>
        void Center()
        {
            var w = System.Windows.SystemParameters.PrimaryScreenWidth;
            var h = System.Windows.SystemParameters.PrimaryScreenHeight;
            var nw = this.Width;
            var nh = this.Height;
            this.Left = w / 2 - nw / 2;
            this.Top = h / 2 - nh / 2;
        }

        /// <summary>
        /// Returns to credential entry and drops the tiles, so a new login rebuilds them.
        /// </summary>
        void ShowAllInitial()
        {
            ShowHideChangePasswordBlocks(Visibility.Hidden);
            ShowHideChangeReset(Visibility.Hidden);
            lblPassword.Visibility = System.Windows.Visibility.Visible;
            txtPassword.Visibility = System.Windows.Visibility.Visible;
            lblEmail.Visibility = System.Windows.Visibility.Visible;
            txtUserName.Visibility = System.Windows.Visibility.Visible;
            btnLogin.Visibility = System.Windows.Visibility.Visible;
            lblCompanySelect.Visibility = Visibility.Hidden;
            companyList.Clear();
            lstCompanies.ItemsSource = null;
            UpdateLayout();
        }

        #endregion

        /// <summary>
        /// Shows a message (e.g. why the user was logged out) above the company list.
        /// </summary>
        public void SetMessage(string message)
        {
            lblError.Text = message;
            lblError.Visibility = Visibility.Visible;
        }

        void btnSelectCompany_Click(object sender, RoutedEventArgs e)
        {
            // Passes the button through as the sender; the tile handler reads its DataContext, and
            // the unawaited async call returns at its first await.
            companyselect_click(sender, null);
        }

        void proxySettings_Click(object sender, MouseButtonEventArgs e)
        {
            // Opened modally, so the login window waits until the dialog closes.
            ProxySettings ps = new ProxySettings();
            ps.ShowDialog();
        }
    }
}
