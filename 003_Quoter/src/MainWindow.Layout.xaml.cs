/*
 * Builds the main window's whole visual tree in code instead of markup. InitializeComponent
 * registers a MainWindowViewModel under the "VM" resource key and hooks Loaded and the
 * user-activity behavior. It then asks one builder per ribbon tab for its RadRibbonTab; each
 * builder makes its controls through small factory helpers that attach one click handler each, and
 * stores the controls it names in the internal fields. Below the ribbon, a view host turns the
 * bound ViewManager.Views collection into overlapping views, each built from a
 * FrameworkElementFactory template whose DataContext is rebound to the window's own DataContext by
 * an ancestor lookup. Everything ends up in one DockPanel that becomes the window's Content.
 */
#region Usings

using SytaBex.Models;
using Microsoft.Win32;
using Quoter.CompanyAdmin;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Velopack;

#endregion

namespace Quoter
{
    public partial class MainWindow : RadWindow
    {
        /// <summary>
        /// Set to this at the start of InitializeComponent.
        /// </summary>
        internal MainWindow mainWindow;
        internal System.Windows.Controls.DockPanel mainDockPanel;
        internal RadRibbonView ribbonBar;

        /// <summary>
        /// Dashboard tab controls. Several repeat Quotes tab controls with the same captions and
        /// handlers; they are separate instances because a WPF element can have only one logical
        /// parent, so each tab builds its own.
        /// </summary>
        internal RadRibbonTab rbntabDashboard;
        internal RadRibbonSplitButton ribbonDashboardButtonNewQuote;
        internal RadRibbonSplitButton ribbonDashboardOpen_Quote;
        internal RadMenuItem mnuDashboardOpenServerMyQuotes;
        internal RadMenuItem mnuDashboardOpenServerAll;
        internal RadMenuItem mnuDashboardOpenServerTeam;
        internal RadMenuItem mnuDashboardOpenLocal;
        internal RadRibbonButton ribbontBtn_RefreshDashboard;
        internal RadRibbonButton ribbontBtn_ResetDashboard;
        internal RadRibbonSplitButton ribbonDashboardIntegrationPastel;
        internal RadMenuItem mnuDashboardIntegrationPastel_Refresh;
        internal RadMenuItem mnuDashboardIntegrationPastel_Full_Refresh;
        internal RadRibbonButton ribbonDashboardLeadsNewButton;
        internal RadRibbonButton ribbonDashboardLeadsPoolButton;
        internal Quoter.Controls.TutorialVideoButton dashboardCreatingQuoteButton;
        internal Quoter.Controls.TutorialVideoButton dashboardDashboardVideoButton;
        internal Quoter.Controls.TutorialVideoButton dashboardLeadsVideoButton;
        internal RadRibbonSplitButton ribbonDashboardExitButton;
        internal RadMenuItem mnuDashboardExitLogout;

        /// <summary>
        /// Quotes tab controls. Two groups, Cumulus and Dev, are kept in fields as groups, not only
        /// through their buttons.
        /// </summary>
        internal RadRibbonTab rbntabQuotes;
        internal RadRibbonSplitButton ribbonButtonNewQuote;
        internal RadRibbonSplitButton ribbonOpen_Quote;
        internal RadMenuItem mnuOpenServerMyQuotes;
        internal RadMenuItem mnuOpenServerAll;
        internal RadMenuItem mnuOpenServerTeam;
        internal RadMenuItem mnuOpenLocal;
        internal RadMenuItem mnuCopyOption;
        internal RadRibbonSplitButton ribbonGenerate_Quote;
        internal RadRibbonSplitButton ribbonEmail_Quote;
        internal RadRibbonGroup ribbonGroupCumulus;
        internal RadRibbonSplitButton ribbonCumulus_Quote;
        internal RadRibbonButton ribbonLeadsNewButton;
        internal RadRibbonButton ribbonLeadsPoolButton;
        internal RadRibbonToggleButton ribbonStatusDraftButton;
        internal RadRibbonToggleButton ribbonStatusActiveButton;
        internal RadRibbonToggleButton ribbonStatusRejectedButton;
        internal RadRibbonToggleButton ribbonStatusAcceptedButton;
        internal RadRibbonGroup ribbonDev_Group;
        internal System.Windows.Controls.TextBox ribbonCombo_Dev_QuoteTemplate;
        internal RadRibbonButton ribbontBtn_Dev_Browse;
        internal RadRibbonButton ribbonGenerate_Quote_Dev;
        internal RadRibbonButton ribbonDev_StartMcpServer;
        internal RadRibbonSplitButton ribbonIntegrationPastel;
        internal RadMenuItem mnuIntegrationPastel_Refresh;
        internal RadMenuItem mnuIntegrationPastel_Full_Refresh;
        internal Quoter.Controls.TutorialVideoButton creatingQuoteButton;
        internal Quoter.Controls.TutorialVideoButton dashboardVideoButton;
        internal Quoter.Controls.TutorialVideoButton leadsVideoButton;
        internal RadRibbonSplitButton ribbonExitButton;
        internal RadMenuItem mnuExitLogout;

        /// <summary>
        /// Admin tab controls; badgeSetupNotes shares a Grid cell with the Setup Notes button and
        /// is drawn over it.
        /// </summary>
        internal RadRibbonTab rbntabAdmin;
        internal RadRibbonSplitButton ribbonButtonProductAdd;
        internal RadRibbonButton ribbonButtonPackageSave;
        internal RadRibbonButton ribbonButtonProductDelete;
        internal RadRibbonSplitButton ribbonAdminSubscriptionButton;
        internal RadRibbonSplitButton ribbonAdminExport;
        internal RadRibbonSplitButton ribbonAdminImport;
        internal RadRibbonButton ribbonButtonPackageEditor;
        internal RadRibbonButton ribbonButtonEditPriceLists;
        internal RadRibbonButton ribbonButtonCalcWorkbooks;
        internal RadRibbonButton ribbonButtonSetupNotes;
        internal RadBadge badgeSetupNotes;
        internal Quoter.Controls.TutorialVideoButton tutorialVideoProducts;
        internal Quoter.Controls.TutorialVideoButton tutorialVideoImportExport;
        internal Quoter.Controls.TutorialVideoButton tutorialVideoPriceUpdates;

        internal RadRibbonTab rbntabClients;
        internal RadRibbonButton ribbonButtonNewClient;

        internal RadRibbonTab rbntabCompanyAdmin;
        internal RadRibbonToggleButton rbnToggle_CompanyAdmin_ViewCompanyList;
        internal RadRibbonToggleButton rbnToggle_CompanyAdmin_ViewTargets;
        internal RadRibbonToggleButton rbnToggle_CompanyAdmin_Security;
        internal RadRibbonToggleButton rbnToggle_CompanyAdmin_Teams;

        /// <summary>
        /// Reports tab controls; the event log button and the two date pickers get their values
        /// from bindings under the ReporFrameVM path, not from code here.
        /// </summary>
        internal RadRibbonTab rbntabReports;
        internal RadRibbonButton ribbonServerEventLog;
        internal System.Windows.Controls.RadioButton dtFilterToday;
        internal System.Windows.Controls.RadioButton dtFilter7Days;
        internal System.Windows.Controls.RadioButton dtFilter14Days;
        internal System.Windows.Controls.RadioButton dtFilterLastMonth;
        internal System.Windows.Controls.RadioButton dtFilterPreviousMonth;
        internal System.Windows.Controls.RadioButton dtFilterThisYear;
        internal System.Windows.Controls.RadioButton dtFilterLastYear;
        internal RadDatePicker reportDateFrom;
        internal RadDatePicker reportDateTo;

        /// <summary>
        /// Filled by InitializeComponent: three banner images side by side in a three-column
        /// UniformGrid, plus overlay controls, two of which start collapsed.
        /// </summary>
        internal System.Windows.Controls.Image bannerTopLeft;
        internal System.Windows.Controls.Image bannerTopCenter;
        internal System.Windows.Controls.Image bannerTopRight;
        internal Quoter.ExceptionViewer.ExceptionView exceptionViewerControl;
        internal NotificationGrid notificationGrid;
        internal Quoter.InitialSetup.Wizard wizardFirstTime;

        /// <summary>
        /// Order matters here. mainDockPanel must exist before any AddDocked call, because
        /// AddDocked adds to that field. In a DockPanel, children docked Top stack downward in the
        /// order added, so the feedback button sits above the ribbon, which sits above the banners.
        /// The exception viewer docks to the bottom, and contentGrid, added last with no dock,
        /// fills what is left because a DockPanel's last child fills by default. The three children
        /// of contentGrid share one cell, so later ones draw on top: the wizard over the
        /// notifications over the views.
        /// </summary>
        private void InitializeComponent()
        {
            mainWindow = this;
            Resources["VM"] = new MainWindowViewModel();
            mainWindow.Loaded += RibbonWindow_Loaded;
            // Mouse and key activity in the window keeps the idle logout (App.LogoutIfIdle) from firing.
            Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(mainWindow).Add(new Quoter.UtilityClasses.UserActivityTrackingBehavior());

            var feedbackButton = new System.Windows.Controls.Button { Content = "Feedback" };
            feedbackButton.Click += ribbonFeedbackButton_Click;

            ribbonBar = new RadRibbonView();
            ribbonBar.Items.Add(CreateDashboardTab());
            ribbonBar.Items.Add(CreateQuotesTab());
            ribbonBar.Items.Add(CreateAdminTab());
            ribbonBar.Items.Add(CreateClientsTab());
            ribbonBar.Items.Add(CreateCompanyAdminTab());
            ribbonBar.Items.Add(CreateReportsTab());
            ribbonBar.Items.Add(CreateIntegrationsTab());
            ribbonBar.Items.Add(CreateThemeTab());

            bannerTopLeft = new System.Windows.Controls.Image();
            bannerTopCenter = new System.Windows.Controls.Image();
            bannerTopRight = new System.Windows.Controls.Image();
            var bannerPanel = new System.Windows.Controls.Primitives.UniformGrid { Columns = 3 };
            bannerPanel.Children.Add(bannerTopLeft);
            bannerPanel.Children.Add(bannerTopCenter);
            bannerPanel.Children.Add(bannerTopRight);

            // Hidden until the Dev group's exception button shows it.
            exceptionViewerControl = new Quoter.ExceptionViewer.ExceptionView { Visibility = Visibility.Collapsed };
            notificationGrid = new NotificationGrid();
            // Hidden until the package has loaded and an admin has not run the first-time setup yet.
            wizardFirstTime = new Quoter.InitialSetup.Wizard { Visibility = Visibility.Collapsed };

            var contentGrid = new System.Windows.Controls.Grid();
            contentGrid.Children.Add(CreateViewHost());
            contentGrid.Children.Add(notificationGrid);
            contentGrid.Children.Add(wizardFirstTime);

            mainDockPanel = new System.Windows.Controls.DockPanel();
            AddDocked(feedbackButton, System.Windows.Controls.Dock.Top);
            AddDocked(ribbonBar, System.Windows.Controls.Dock.Top);
            AddDocked(bannerPanel, System.Windows.Controls.Dock.Top);
            AddDocked(exceptionViewerControl, System.Windows.Controls.Dock.Bottom);
            mainDockPanel.Children.Add(contentGrid);

            Content = mainDockPanel;
        }

        /// <summary>
        /// Sets the attached Dock value and adds the element to mainDockPanel, which must already
        /// be created. The Dock value only takes effect for children before the last one, because
        /// the last child fills the remaining space.
        /// </summary>
        private void AddDocked(UIElement element, System.Windows.Controls.Dock dock)
        {
            System.Windows.Controls.DockPanel.SetDock(element, dock);
            mainDockPanel.Children.Add(element);
        }

        /// <summary>
        /// Builds the Dashboard tab with five groups: quotes, Pastel, leads, help and exit. Its Tag
        /// is the view name for this tab (see CreateViewHost).
        /// </summary>
        private RadRibbonTab CreateDashboardTab()
        {
            rbntabDashboard = new RadRibbonTab { Header = "Dashboard", Tag = "DashboardTab" };

            // The two copy items are made inline and not kept in fields. The main part of the
            // button calls ribbonQuote_New_Click; the arrow opens the copy menu.
            ribbonDashboardButtonNewQuote = CreateSplitButton("New Quote", ribbonQuote_New_Click,
                CreateMenuItem("Copy Current Quote", ribbonQuote_Copy_CurrentQuote),
                CreateMenuItem("Copy Current Option", ribbonQuote_Copy_CurrentOption));

            // The split button's main click and the "My Quotes" item share
            // ribbonQuote_Open_Server, so clicking the button itself acts like choosing My Quotes.
            mnuDashboardOpenServerMyQuotes = CreateMenuItem("My Quotes", ribbonQuote_Open_Server);
            mnuDashboardOpenServerAll = CreateMenuItem("All Quotes", ribbonQuote_Open_Server_All);
            mnuDashboardOpenServerTeam = CreateMenuItem("Team Quotes", ribbonQuote_Open_Server_Team);
            mnuDashboardOpenLocal = CreateMenuItem("Open from File", ribbonQuote_Open_Click);
            ribbonDashboardOpen_Quote = CreateSplitButton("Open Quote", ribbonQuote_Open_Server,
                mnuDashboardOpenServerMyQuotes,
                mnuDashboardOpenServerAll,
                mnuDashboardOpenServerTeam,
                mnuDashboardOpenLocal);

            ribbontBtn_RefreshDashboard = CreateButton("Refresh Dashboard", ribbontBtn_RefreshDashboard_Click);
            ribbontBtn_ResetDashboard = CreateButton("Reset Dashboard", ribbontBtn_ResetDashboard_Click);

            // Unlike Open Quote, the main part of Pastel Refresh calls
            // mnuIntegrationPastel_Refresh_Click, a handler different from both of its menu items
            // (partial and full refresh).
            mnuDashboardIntegrationPastel_Refresh = CreateMenuItem("Refresh", mnuIntegrationPastel_Partial_Refresh_Click);
            mnuDashboardIntegrationPastel_Full_Refresh = CreateMenuItem("Full Refresh", mnuIntegrationPastel_Full_Refresh_Click);
            ribbonDashboardIntegrationPastel = CreateSplitButton("Pastel Refresh", mnuIntegrationPastel_Refresh_Click,
                mnuDashboardIntegrationPastel_Refresh,
                mnuDashboardIntegrationPastel_Full_Refresh);

            ribbonDashboardLeadsNewButton = CreateButton("New Lead", ribbonLeads_New_Click);
            ribbonDashboardLeadsPoolButton = CreateButton("Lead Pool", ribbonLeads_Pool_Click);

            dashboardCreatingQuoteButton = new Quoter.Controls.TutorialVideoButton { Content = "Creating a Quote" };
            dashboardDashboardVideoButton = new Quoter.Controls.TutorialVideoButton { Content = "Dashboard" };
            dashboardLeadsVideoButton = new Quoter.Controls.TutorialVideoButton { Content = "Leads" };
            // The help videos drop down as a panel of TutorialVideoButton controls. Each one is
            // wrapped in a Grid whose left mouse press calls a ribbonDashboardHelp_* handler.
            var helpVideosButton = CreateVideoSplitButton("Help Videos", ribbonDashboardHelp_Video_Splitbutton_Click,
                CreateVideoItem(dashboardCreatingQuoteButton, ribbonDashboardHelp_CreatingQuote_Click),
                CreateVideoItem(dashboardDashboardVideoButton, ribbonDashboardHelp_DashboardVideo_Click),
                CreateVideoItem(dashboardLeadsVideoButton, ribbonDashboardHelp_LeadsVideo_Click));

            // News and the User Manual split button are kept only in locals. The main part of User
            // Manual and its first menu item both call ribbonHelp_UserManual.
            var newsButton = CreateButton("News", ribbonHelp_News);
            var tutorialsButton = CreateSplitButton("User Manual", ribbonHelp_UserManual,
                CreateMenuItem("User Manual", ribbonHelp_UserManual),
                CreateMenuItem("Tutorial: Create a Product", ribbonHelp_Tutorials_CreateAProduct),
                CreateMenuItem("Tutorial: Create a Quote", ribbonHelp_Tutorials_CreateAQuote),
                CreateMenuItem("Tutorial: Quote Options", ribbonHelp_Tutorials_QuoteOptions),
                CreateMenuItem("Tutorial: Dashboard", ribbonHelp_Tutorials_Dashboard),
                CreateMenuItem("Tutorial: Leads", ribbonHelp_Tutorials_Leads),
                CreateMenuItem("Tutorial: Reports", ribbonHelp_Tutorials_Reports),
                CreateMenuItem("Tutorial: Targets", ribbonHelp_Tutorials_Targets));

            // Only the logout item and the Exit button are kept in fields. The main Exit click
            // calls ribbonExitButton_Click, the same handler as the Quotes tab's Exit button.
            mnuDashboardExitLogout = CreateMenuItem("Log Out", menuLogout_Click);
            ribbonDashboardExitButton = CreateSplitButton("Exit", ribbonExitButton_Click, mnuDashboardExitLogout);

            // Groups appear on the tab left to right in the order they are added here.
            rbntabDashboard.Items.Add(CreateGroup(ribbonDashboardButtonNewQuote, ribbonDashboardOpen_Quote, ribbontBtn_RefreshDashboard, ribbontBtn_ResetDashboard));
            rbntabDashboard.Items.Add(CreateGroup(ribbonDashboardIntegrationPastel));
            rbntabDashboard.Items.Add(CreateGroup(ribbonDashboardLeadsNewButton, ribbonDashboardLeadsPoolButton));
            rbntabDashboard.Items.Add(CreateGroup(helpVideosButton, newsButton, tutorialsButton));
            rbntabDashboard.Items.Add(CreateGroup(ribbonDashboardExitButton));

            return rbntabDashboard;
        }

        /// <summary>
        /// Builds the Quotes tab. Its New Quote, Open Quote, Pastel, leads and exit controls repeat
        /// the Dashboard ones as new instances with the same handlers, because one element can't
        /// sit in two tabs.
        /// </summary>
        private RadRibbonTab CreateQuotesTab()
        {
            rbntabQuotes = new RadRibbonTab { Header = "Quotes", Tag = "QuotesTab" };

            ribbonButtonNewQuote = CreateSplitButton("New Quote", ribbonQuote_New_Click,
                CreateMenuItem("Copy Current Quote", ribbonQuote_Copy_CurrentQuote),
                CreateMenuItem("Copy Current Option", ribbonQuote_Copy_CurrentOption));

            mnuOpenServerMyQuotes = CreateMenuItem("My Quotes", ribbonQuote_Open_Server);
            mnuOpenServerAll = CreateMenuItem("All Quotes", ribbonQuote_Open_Server_All);
            mnuOpenServerTeam = CreateMenuItem("Team Quotes", ribbonQuote_Open_Server_Team);
            mnuOpenLocal = CreateMenuItem("Open from File", ribbonQuote_Open_Click);
            ribbonOpen_Quote = CreateSplitButton("Open Quote", ribbonQuote_Open_Server,
                mnuOpenServerMyQuotes,
                mnuOpenServerAll,
                mnuOpenServerTeam,
                mnuOpenLocal);

            // Save, save-to-file, close and reload-package buttons are kept only in locals;
            // nothing outside this method holds them.
            var saveButton = CreateButton("Save to Server", ribbonQuote_Save_Server);
            var saveFileButton = CreateButton("Save to File", ribbonQuote_Save_Click);
            var closeButton = CreateButton("Close Quote", ribbonQuote_Close_Click);
            var reloadPackageButton = CreateButton("Reload Package", ribbonQuote_Reload_Package_Click);

            // Copy Option is the only menu item of Add Option. The main click adds an option and
            // the item copies one.
            mnuCopyOption = CreateMenuItem("Copy Option", ribbonQuote_Copy_Option_Click);
            var addOptionButton = CreateSplitButton("Add Option", ribbonOption_Add_Click, mnuCopyOption);
            var deleteOptionButton = CreateButton("Delete Option", ribbonOption_Delete_Click);
            var customProductButton = CreateButton("Add Custom Product", ribbonAdd_Custom_Product);

            // Their drop-down menus are filled from the package's templates in ApplyPackageTheme.
            ribbonGenerate_Quote = CreateSplitButton("Generate Quote", ribbonGenerate_Quote_Click);
            // CreateSplitButton leaves DropDownContent unset when it gets no items, so an empty
            // RadContextMenu is set here for the menu entries to be added to later.
            ribbonGenerate_Quote.DropDownContent = new RadContextMenu();
            ribbonEmail_Quote = CreateSplitButton("Email Quote", ribbonEmail_Quote_Click);
            ribbonEmail_Quote.DropDownContent = new RadContextMenu();

            // The Cumulus group is stored in ribbonGroupCumulus and added to the tab as that same
            // object, so the field reaches the group that is actually shown.
            ribbonCumulus_Quote = CreateSplitButton("Cumulus", ribbonCumulus_Quote_Click);
            ribbonGroupCumulus = CreateGroup(ribbonCumulus_Quote);

            ribbonLeadsNewButton = CreateButton("New Lead", ribbonLeads_New_Click);
            ribbonLeadsPoolButton = CreateButton("Lead Pool", ribbonLeads_Pool_Click);
            var userButton = CreateButton("My Profile", ribbonUser_Click);

            // Four status toggles, each with its own handler.
            ribbonStatusDraftButton = CreateToggleButton("Draft", ribbonStatus_Draft_Click);
            ribbonStatusActiveButton = CreateToggleButton("Active", ribbonStatus_Active_Click);
            ribbonStatusRejectedButton = CreateToggleButton("Rejected", ribbonStatus_Rejected_Click);
            ribbonStatusAcceptedButton = CreateToggleButton("Accepted", ribbonStatus_Accepted_Click);

            // A plain TextBox holds the template path for the Dev group. Browse, Generate (Dev)
            // and the MCP button are kept in fields; Generate XML, Show Merged XML and Show
            // Exceptions are created inline in the group call.
            ribbonCombo_Dev_QuoteTemplate = new System.Windows.Controls.TextBox();
            ribbontBtn_Dev_Browse = CreateButton("Browse Template", ribbontBtn_Dev_Browse_Click);
            ribbonGenerate_Quote_Dev = CreateButton("Generate (Dev)", ribbonGenerate_Quote_Dev_Click);
            ribbonDev_StartMcpServer = CreateButton("Start MCP Server", ribbonDev_StartMcpServer_Click);
            ribbonDev_Group = CreateGroup(
                ribbonCombo_Dev_QuoteTemplate,
                ribbontBtn_Dev_Browse,
                ribbonGenerate_Quote_Dev,
                CreateButton("Generate XML", ribbonDev_GenerateXML),
                CreateButton("Show Merged XML", ribbonDev_Show_Merged_XML),
                CreateButton("Show Exceptions", ribbonDev_ToggleExceptions),
                ribbonDev_StartMcpServer);

            // Same Pastel split button as on the Dashboard tab, built again as separate instances
            // wired to the same three handlers.
            mnuIntegrationPastel_Refresh = CreateMenuItem("Refresh", mnuIntegrationPastel_Partial_Refresh_Click);
            mnuIntegrationPastel_Full_Refresh = CreateMenuItem("Full Refresh", mnuIntegrationPastel_Full_Refresh_Click);
            ribbonIntegrationPastel = CreateSplitButton("Pastel Refresh", mnuIntegrationPastel_Refresh_Click,
                mnuIntegrationPastel_Refresh,
                mnuIntegrationPastel_Full_Refresh);

            // These video buttons are wired through CreateVideoItem to the ribbonHelp_* handlers,
            // not the ribbonDashboardHelp_* ones.
            creatingQuoteButton = new Quoter.Controls.TutorialVideoButton { Content = "Creating a Quote" };
            dashboardVideoButton = new Quoter.Controls.TutorialVideoButton { Content = "Dashboard" };
            leadsVideoButton = new Quoter.Controls.TutorialVideoButton { Content = "Leads" };
            var helpVideosButton = CreateVideoSplitButton("Help Videos", ribbonHelp_Video_Splitbutton_Click,
                CreateVideoItem(creatingQuoteButton, ribbonHelp_CreatingQuote_Click),
                CreateVideoItem(dashboardVideoButton, ribbonHelp_DashboardVideo_Click),
                CreateVideoItem(leadsVideoButton, ribbonHelp_LeadsVideo_Click));

            var newsButton = CreateButton("News", ribbonHelp_News);

            mnuExitLogout = CreateMenuItem("Log Out", menuLogout_Click);
            ribbonExitButton = CreateSplitButton("Exit", ribbonExitButton_Click, mnuExitLogout);

            // Ten groups in display order. The Cumulus and Dev groups are added as the stored
            // objects rather than built here.
            rbntabQuotes.Items.Add(CreateGroup(ribbonButtonNewQuote, ribbonOpen_Quote, saveButton, saveFileButton, closeButton, reloadPackageButton));
            rbntabQuotes.Items.Add(CreateGroup(addOptionButton, deleteOptionButton, customProductButton));
            rbntabQuotes.Items.Add(CreateGroup(ribbonGenerate_Quote, ribbonEmail_Quote));
            rbntabQuotes.Items.Add(ribbonGroupCumulus);
            rbntabQuotes.Items.Add(CreateGroup(ribbonLeadsNewButton, ribbonLeadsPoolButton, userButton));
            rbntabQuotes.Items.Add(CreateGroup(ribbonStatusDraftButton, ribbonStatusActiveButton, ribbonStatusRejectedButton, ribbonStatusAcceptedButton));
            rbntabQuotes.Items.Add(ribbonDev_Group);
            rbntabQuotes.Items.Add(CreateGroup(ribbonIntegrationPastel));
            rbntabQuotes.Items.Add(CreateGroup(helpVideosButton, newsButton));
            rbntabQuotes.Items.Add(CreateGroup(ribbonExitButton));

            return rbntabQuotes;
        }

        /// <summary>
        /// Builds the Admin tab (Tag "PackageAdminTab") for products, subscriptions, import and
        /// export, price updates and package editing.
        /// </summary>
        private RadRibbonTab CreateAdminTab()
        {
            rbntabAdmin = new RadRibbonTab { Header = "Admin", Tag = "PackageAdminTab" };

            ribbonButtonProductAdd = CreateSplitButton("Add Product", ribbonAdmin_Product_Add_Click,
                CreateMenuItem("Copy Product", ribbonAdmin_Product_Add_Copy_Click));
            ribbonButtonPackageSave = CreateButton("Save Package", ribbonAdmin_Product_Save_Click);
            ribbonButtonProductDelete = CreateButton("Delete Product", ribbonAdmin_Product_Delete_Click);

            // Given no menu items, this split button gets no drop-down content here.
            ribbonAdminSubscriptionButton = CreateSplitButton("Subscriptions", ribbonAdmin_Subscription_Click);

            // The main part of Export runs ribbonAdmin_ExportCSV, the same handler as its first
            // item. Import likewise shares ribbonAdmin_Import with its first item.
            ribbonAdminExport = CreateSplitButton("Export", ribbonAdmin_ExportCSV,
                CreateMenuItem("Export to CSV", ribbonAdmin_ExportCSV),
                CreateMenuItem("Export to Excel", ribbonAdmin_ExportExcel),
                CreateMenuItem("Export to Dump", ribbonAdmin_Export_To_Dump));
            ribbonAdminImport = CreateSplitButton("Import", ribbonAdmin_Import,
                CreateMenuItem("Import", ribbonAdmin_Import),
                CreateMenuItem("Import from Dump", ribbonAdmin_Import_From_Dump));

            var priceUpdateButton = CreateButton("Price Update", ribbonAdmin_PriceUpdate);
            var customPropertyButton = CreateButton("Custom Properties", ribbonAdmin_CustomPropertyEditor);

            ribbonButtonPackageEditor = CreateButton("Package Editor", ribbonAdmin_PackageEditor);
            ribbonButtonEditPriceLists = CreateButton("Edit Price Lists", ribbonAdmin_EditPriceLists);
            ribbonButtonCalcWorkbooks = CreateButton("Calculation Workbooks", ribbonAdmin_EditWorkbooks);
            ribbonButtonSetupNotes = CreateButton("Setup Notes", ribbonAdmin_SetupNotes);
            // The badge and the Setup Notes button go into one Grid with no rows or columns. Both
            // sit in the same cell, and the badge, added second, draws over the button.
            badgeSetupNotes = new RadBadge();
            var setupNotesHost = new System.Windows.Controls.Grid();
            setupNotesHost.Children.Add(ribbonButtonSetupNotes);
            setupNotesHost.Children.Add(badgeSetupNotes);

            // These three video buttons go straight into a ribbon group through CreateVideoItem,
            // not into a drop-down.
            tutorialVideoProducts = new Quoter.Controls.TutorialVideoButton { Content = "Products" };
            tutorialVideoImportExport = new Quoter.Controls.TutorialVideoButton { Content = "Import / Export" };
            tutorialVideoPriceUpdates = new Quoter.Controls.TutorialVideoButton { Content = "Price Updates" };

            rbntabAdmin.Items.Add(CreateGroup(ribbonButtonProductAdd, ribbonButtonPackageSave, ribbonButtonProductDelete));
            rbntabAdmin.Items.Add(CreateGroup(ribbonAdminSubscriptionButton));
            rbntabAdmin.Items.Add(CreateGroup(ribbonAdminExport, ribbonAdminImport, priceUpdateButton, customPropertyButton));
            // The Online Editor button is created inline at the end of the group and has no field.
            rbntabAdmin.Items.Add(CreateGroup(ribbonButtonPackageEditor, ribbonButtonEditPriceLists, ribbonButtonCalcWorkbooks, setupNotesHost, CreateButton("Online Editor", ribbonAdmin_OnlineEditor)));
            rbntabAdmin.Items.Add(CreateGroup(
                CreateVideoItem(tutorialVideoProducts, ribbonPackage_ProductsVideo_Click),
                CreateVideoItem(tutorialVideoImportExport, ribbonPackage_ImportExportVideo_Click),
                CreateVideoItem(tutorialVideoPriceUpdates, ribbonPackage_PriceUpdates_Click)));

            return rbntabAdmin;
        }

        /// <summary>
        /// Builds the Clients tab: one group of four buttons. Only New Client is kept in a field.
        /// </summary>
        private RadRibbonTab CreateClientsTab()
        {
            rbntabClients = new RadRibbonTab { Header = "Clients", Tag = "ClientsTab" };

            ribbonButtonNewClient = CreateButton("New Client", ribbonClient_New);

            rbntabClients.Items.Add(CreateGroup(
                ribbonButtonNewClient,
                CreateButton("Merge Clients", ribbonClient_Merge),
                CreateButton("Import Clients", ribbonClient_Import),
                CreateButton("Import Contacts", ribbonContact_Import)));

            return rbntabClients;
        }

        /// <summary>
        /// Builds the Company Admin tab. The four view switches are toggle buttons kept in fields,
        /// each with its own handler. Org Chart, Refresh, Add Company and Server Settings are plain
        /// buttons created inline.
        /// </summary>
        private RadRibbonTab CreateCompanyAdminTab()
        {
            rbntabCompanyAdmin = new RadRibbonTab { Header = "Company Admin", Tag = "CompanyAdminTab" };

            rbnToggle_CompanyAdmin_ViewCompanyList = CreateToggleButton("Company List", ribbonCompanyAdmin_CompanyListView);
            rbnToggle_CompanyAdmin_ViewTargets = CreateToggleButton("Targets", ribbonCompanyAdmin_TargetView);
            rbnToggle_CompanyAdmin_Security = CreateToggleButton("Security", ribbonCompanyAdmin_SecurityView);
            rbnToggle_CompanyAdmin_Teams = CreateToggleButton("Teams", ribbonCompanyAdmin_TeamsView);

            rbntabCompanyAdmin.Items.Add(CreateGroup(
                rbnToggle_CompanyAdmin_ViewCompanyList,
                rbnToggle_CompanyAdmin_ViewTargets,
                rbnToggle_CompanyAdmin_Security,
                rbnToggle_CompanyAdmin_Teams,
                CreateButton("Org Chart", ribbonCompanyAdmin_OrgChartView)));
            rbntabCompanyAdmin.Items.Add(CreateGroup(
                CreateButton("Refresh", ribbonCompanyAdmin_Refresh),
                CreateButton("Add Company", ribbonCompanyAdmin_AddCompany),
                CreateButton("Server Settings", ribbonCompanyAdmin_ServerSettings)));

            return rbntabCompanyAdmin;
        }

        /// <summary>
        /// Builds the Reports tab. Its event log button and date pickers talk to the reports view
        /// model through bindings instead of click handlers.
        /// </summary>
        private RadRibbonTab CreateReportsTab()
        {
            rbntabReports = new RadRibbonTab { Header = "Reports", Tag = "ReportsTab" };

            // This button has no Click handler. Its Command binds to ServerEventLogCommand under
            // the ReporFrameVM path, resolved against the button's inherited DataContext.
            ribbonServerEventLog = new RadRibbonButton { Content = "Server Event Log" };
            ribbonServerEventLog.SetBinding(RadRibbonButton.CommandProperty, new System.Windows.Data.Binding("ReporFrameVM.ServerEventLogCommand"));

            // All seven radio buttons share one click handler, which tells them apart by the
            // caption (ReportFrameViewModel.DateFilterRadioChanged).
            dtFilterToday = CreateDateFilter("Today");
            dtFilter7Days = CreateDateFilter("Past 7 Days");
            dtFilter14Days = CreateDateFilter("Past 14 Days");
            dtFilterLastMonth = CreateDateFilter("Past Month");
            dtFilterPreviousMonth = CreateDateFilter("Previous Month");
            dtFilterThisYear = CreateDateFilter("This Year");
            dtFilterLastYear = CreateDateFilter("Past Year");

            // Both bindings are TwoWay: picking a date writes DateFrom or DateTo on the reports
            // view model, and changes made there move the pickers.
            reportDateFrom = new RadDatePicker();
            reportDateFrom.SetBinding(RadDatePicker.SelectedDateProperty, new System.Windows.Data.Binding("ReporFrameVM.DateFrom") { Mode = System.Windows.Data.BindingMode.TwoWay });
            reportDateTo = new RadDatePicker();
            reportDateTo.SetBinding(RadDatePicker.SelectedDateProperty, new System.Windows.Data.Binding("ReporFrameVM.DateTo") { Mode = System.Windows.Data.BindingMode.TwoWay });

            rbntabReports.Items.Add(CreateGroup(ribbonServerEventLog));
            // The seven radio buttons and the two pickers share one group, shown in this order.
            rbntabReports.Items.Add(CreateGroup(
                dtFilterToday,
                dtFilter7Days,
                dtFilter14Days,
                dtFilterLastMonth,
                dtFilterPreviousMonth,
                dtFilterThisYear,
                dtFilterLastYear,
                reportDateFrom,
                reportDateTo));
            rbntabReports.Items.Add(CreateGroup(CreateButton("Create Custom Report", ribbonReports_CreateCustom)));
            rbntabReports.Items.Add(CreateGroup(CreateButton("Refresh", ribbonReports_Refresh), CreateButton("Export", ribbonReports_Export)));

            return rbntabReports;
        }

        /// <summary>
        /// Builds the Integrations tab with a single Export button. The tab is returned but not
        /// kept in a field.
        /// </summary>
        private RadRibbonTab CreateIntegrationsTab()
        {
            var integrationsTab = new RadRibbonTab { Header = "Integrations", Tag = "IntegrationsTab" };
            integrationsTab.Items.Add(CreateGroup(CreateButton("Export", ribbonIntegrations_Export)));
            return integrationsTab;
        }

        /// <summary>
        /// The area under the ribbon. Each ribbon tab's Tag names a view (MainWindowViewManager);
        /// a view is made the first time its tab is selected and kept, and only the active one is
        /// shown. MainWindowContentTemplateSelector picks the control for each view name.
        /// </summary>
        private System.Windows.Controls.ItemsControl CreateViewHost()
        {
            // The items panel is one Grid, so every view's ContentPresenter lands in the same cell
            // and they overlap; the style below decides which one shows. Each template call builds
            // its own factory tree, so the Quotes and product-edit views each get a separate
            // product list panel.
            var viewHost = new System.Windows.Controls.ItemsControl
            {
                ItemsPanel = new System.Windows.Controls.ItemsPanelTemplate(new FrameworkElementFactory(typeof(System.Windows.Controls.Grid))),
                ItemTemplateSelector = new MainWindowContentTemplateSelector
                {
                    DashboardTemplate = CreateViewTemplate(new FrameworkElementFactory(typeof(Quoter.DashBoard.DashboardContainer)), null),
                    QuotesTemplate = CreateViewTemplate(CreateProductListPanel(CreateQuoteTabs()), null),
                    ProductEditTemplate = CreateViewTemplate(CreateProductListPanel(new FrameworkElementFactory(typeof(ProductEditFrame))), null),
                    ClientsTemplate = CreateViewTemplate(new FrameworkElementFactory(typeof(Quoter.ClientView.ClientViewMain)), null),
                    CompanyAdminTemplate = CreateViewTemplate(new FrameworkElementFactory(typeof(Quoter.CompanyAdmin.New.Views.CompanyAdminPage)), null),
                    ReportsTemplate = CreateViewTemplate(new FrameworkElementFactory(typeof(Quoter.Report.ReportFrame)), "ReporFrameVM"),
                    IntegrationsTemplate = CreateViewTemplate(new FrameworkElementFactory(typeof(Quoter.Plugins.IntegrationsFrame)), "IntegrationsFrameViewModel"),
                }
            };
            // No Source is given, so ViewManager.Views resolves against the host's inherited
            // DataContext.
            viewHost.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("ViewManager.Views"));

            // An ItemsControl wraps each item in a ContentPresenter, so the style targets that
            // type. Its bindings read ViewVisibility, ZIndex and Opacity from the view item, which
            // is the presenter's DataContext.
            var viewStyle = new Style(typeof(System.Windows.Controls.ContentPresenter));
            viewStyle.Setters.Add(new Setter(VisibilityProperty, new System.Windows.Data.Binding("ViewVisibility")));
            viewStyle.Setters.Add(new Setter(System.Windows.Controls.Panel.ZIndexProperty, new System.Windows.Data.Binding("ZIndex")));
            viewStyle.Setters.Add(new Setter(OpacityProperty, new System.Windows.Data.Binding("Opacity")));
            viewHost.ItemContainerStyle = viewStyle;
            return viewHost;
        }

        /// <summary>
        /// A view whose DataContext is the MainWindowViewModel, or the property of it that
        /// dataContextPath names.
        /// </summary>
        private static DataTemplate CreateViewTemplate(FrameworkElementFactory view, string dataContextPath)
        {
            // Setting the binding on the factory applies it to the root of every instance the
            // template creates. Without it, the root would inherit the view item from
            // ViewManager.Views as its DataContext instead of the window's view model.
            view.SetBinding(DataContextProperty, ViewModelBinding(dataContextPath));
            return new DataTemplate { VisualTree = view };
        }

        private static System.Windows.Data.Binding ViewModelBinding(string path)
        {
            // A null or empty path gives "DataContext", the window's DataContext itself;
            // "ReporFrameVM" gives "DataContext.ReporFrameVM". AncestorLevel 1 picks the nearest
            // MainWindow up the tree.
            return new System.Windows.Data.Binding(string.IsNullOrEmpty(path) ? "DataContext" : "DataContext." + path)
            {
                RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.FindAncestor, typeof(MainWindow), 1)
            };
        }

        /// <summary>
        /// The package's products (filter, discontinued switch, list) on the left of content. A
        /// selected product is published to the product editor; a double click adds it to the
        /// active quote option.
        /// </summary>
        private FrameworkElementFactory CreateProductListPanel(FrameworkElementFactory content)
        {
            // The filter pushes every keystroke to ProductFilter (TwoWay with the PropertyChanged
            // trigger) and also raises txtFilterProducts_TextChanged, so the binding and the
            // handler both see each change.
            var filter = new FrameworkElementFactory(typeof(System.Windows.Controls.TextBox));
            filter.SetValue(System.Windows.Controls.DockPanel.DockProperty, System.Windows.Controls.Dock.Top);
            filter.SetBinding(System.Windows.Controls.TextBox.TextProperty, new System.Windows.Data.Binding("ProductFilter") { Mode = System.Windows.Data.BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            filter.AddHandler(System.Windows.Controls.TextBox.TextChangedEvent, new System.Windows.Controls.TextChangedEventHandler(txtFilterProducts_TextChanged));

            var discontinued = new FrameworkElementFactory(typeof(System.Windows.Controls.CheckBox));
            discontinued.SetValue(System.Windows.Controls.DockPanel.DockProperty, System.Windows.Controls.Dock.Top);
            discontinued.SetValue(System.Windows.Controls.ContentControl.ContentProperty, "Show discontinued");
            // The binding is OneWay, so the box shows ShowDiscontinued but checking it does not
            // write the property back. Checked and Unchecked both go to
            // checkShowDiscontinued_Checked, which receives both directions of change.
            discontinued.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("ShowDiscontinued") { Mode = System.Windows.Data.BindingMode.OneWay });
            discontinued.AddHandler(System.Windows.Controls.Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler(checkShowDiscontinued_Checked));
            discontinued.AddHandler(System.Windows.Controls.Primitives.ToggleButton.UncheckedEvent, new RoutedEventHandler(checkShowDiscontinued_Checked));

            // The list shows the ProductName of each item in ProductListView. Handlers added to
            // the factory are attached to every ListView the template creates, and all of them
            // point at this window's methods.
            var products = new FrameworkElementFactory(typeof(System.Windows.Controls.ListView));
            products.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("ProductListView"));
            products.SetValue(System.Windows.Controls.ItemsControl.DisplayMemberPathProperty, "ProductName");
            products.AddHandler(System.Windows.Controls.Primitives.Selector.SelectionChangedEvent, new System.Windows.Controls.SelectionChangedEventHandler(lstProducts_SelectionChanged));
            products.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(lstProducts_PreviewMouseLeftButtonDown));
            products.AddHandler(System.Windows.Controls.Control.MouseDoubleClickEvent, new MouseButtonEventHandler(lstProducts_MouseDoubleClick));
            products.AddHandler(LoadedEvent, new RoutedEventHandler(OnProductListBox_Loaded));
            // Each call makes its own selector, so the two product panels do not share group
            // styles or context menus.
            products.SetValue(System.Windows.Controls.ItemsControl.GroupStyleSelectorProperty, CreateCategoryGroupStyleSelector());

            // A fixed 280-unit column docked left. Inside it the filter and checkbox dock to the
            // top, and the list, added last, fills the rest.
            var productPanel = new FrameworkElementFactory(typeof(System.Windows.Controls.DockPanel));
            productPanel.SetValue(System.Windows.Controls.DockPanel.DockProperty, System.Windows.Controls.Dock.Left);
            productPanel.SetValue(WidthProperty, 280.0);
            productPanel.AppendChild(filter);
            productPanel.AppendChild(discontinued);
            productPanel.AppendChild(products);

            // content is appended after productPanel, so as the last child of this DockPanel it
            // fills everything to the right of the 280-unit column.
            var panel = new FrameworkElementFactory(typeof(System.Windows.Controls.DockPanel));
            panel.AppendChild(productPanel);
            panel.AppendChild(content);
            return panel;
        }

        /// <summary>
        /// The product list is grouped by Category (prodView); each group header is the group's
        /// name, and its context menu renames the category. The menu is shared by every header,
        /// so it takes its DataContext (the CollectionViewGroup) from the header it opens on.
        /// </summary>
        private System.Windows.Controls.GroupStyleSelector CreateCategoryGroupStyleSelector()
        {
            // The menu is built once per call, outside any template, and set as a plain value on
            // the header factory; that is why one object is shared by all headers.
            var renameItem = new System.Windows.Controls.MenuItem { Header = "Rename" };
            renameItem.Click += GroupedCategoryContextMenu_Rename_Click;
            var contextMenu = new System.Windows.Controls.ContextMenu();
            contextMenu.Items.Add(renameItem);
            // A ContextMenu is not in its target's visual tree and does not inherit its
            // DataContext, so it binds itself to PlacementTarget.DataContext instead.
            contextMenu.SetBinding(DataContextProperty, new System.Windows.Data.Binding("PlacementTarget.DataContext") { RelativeSource = System.Windows.Data.RelativeSource.Self });

            var header = new FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
            // Name here is the CollectionViewGroup's Name, the category value the items were
            // grouped by.
            header.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("Name"));
            header.SetValue(ContextMenuProperty, contextMenu);

            var groupStyle = new System.Windows.Controls.GroupStyle { HeaderTemplate = new DataTemplate { VisualTree = header } };
            // The selector ignores its arguments and returns the same GroupStyle for every group
            // at every nesting level.
            return (group, level) => groupStyle;
        }

        /// <summary>
        /// One tab per open quote (DocumentManager.Quotes); the selected tab is the active quote.
        /// </summary>
        private static FrameworkElementFactory CreateQuoteTabs()
        {
            // These paths resolve against the DataContext that CreateViewTemplate sets on the
            // enclosing template root, the window's view model.
            var quoteTabs = new FrameworkElementFactory(typeof(System.Windows.Controls.TabControl));
            quoteTabs.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("DocManager.Quotes"));
            // TwoWay: clicking a tab writes DocManager.ActiveQuote, and setting ActiveQuote
            // elsewhere selects that tab.
            quoteTabs.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new System.Windows.Data.Binding("DocManager.ActiveQuote") { Mode = System.Windows.Data.BindingMode.TwoWay });
            quoteTabs.SetValue(System.Windows.Controls.ItemsControl.DisplayMemberPathProperty, "QuoteNumber");
            // Tab headers show QuoteNumber. The body of the selected tab is a QuoteTab control
            // that receives that quote as its content.
            quoteTabs.SetValue(System.Windows.Controls.TabControl.ContentTemplateProperty, new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(Quoter.QuoteView.QuoteTab)) });
            return quoteTabs;
        }

        /// <summary>
        /// Builds the Theme tab, the only tab here created without a Tag.
        /// </summary>
        private RadRibbonTab CreateThemeTab()
        {
            var themeTab = new RadRibbonTab { Header = "Theme" };

            // Seven buttons share one handler, which picks the theme by the button's caption.
            themeTab.Items.Add(CreateGroup(
                CreateThemeButton("Windows 7"),
                CreateThemeButton("Windows 8"),
                CreateThemeButton("Windows 8 Touch"),
                CreateThemeButton("Office 2016"),
                CreateThemeButton("Office 2016 Touch"),
                CreateThemeButton("Fluent"),
                CreateThemeButton("Crystal")));
            // A Test Chart button wired to ribbonDev_Org, in its own group on this tab.
            themeTab.Items.Add(CreateGroup(CreateButton("Test Chart", ribbonDev_Org)));

            return themeTab;
        }

        /// <summary>
        /// The handler is wired to Click rather than Checked, so it also runs when an already
        /// selected filter is clicked again.
        /// </summary>
        private System.Windows.Controls.RadioButton CreateDateFilter(string caption)
        {
            var radio = new System.Windows.Controls.RadioButton { Content = caption };
            radio.Click += reportDateFilterRadio_Click;
            return radio;
        }

        /// <summary>
        /// params object[] lets a group mix ribbon buttons, plain WPF controls, Grids and date
        /// pickers. Items are added in argument order, which is their order on screen; with no
        /// arguments the group is empty.
        /// </summary>
        private static RadRibbonGroup CreateGroup(params object[] items)
        {
            var group = new RadRibbonGroup();
            foreach (var item in items)
            {
                group.Items.Add(item);
            }
            return group;
        }

        /// <summary>
        /// Attaches exactly one handler, and none of these helpers detach it.
        /// </summary>
        private static RadRibbonButton CreateButton(string caption, RoutedEventHandler handler)
        {
            var button = new RadRibbonButton { Content = caption };
            button.Click += handler;
            return button;
        }

        /// <summary>
        /// Every theme button goes through CreateButton with the shared ribbonTheme_Toggle handler.
        /// </summary>
        private RadRibbonButton CreateThemeButton(string caption)
        {
            return CreateButton(caption, ribbonTheme_Toggle);
        }

        /// <summary>
        /// Wired to Click, so the handler runs on every press, both when the toggle turns on and
        /// when it turns off.
        /// </summary>
        private static RadRibbonToggleButton CreateToggleButton(string caption, RoutedEventHandler handler)
        {
            var button = new RadRibbonToggleButton { Content = caption };
            button.Click += handler;
            return button;
        }

        /// <summary>
        /// RadMenuItem.Click uses Telerik's RadRoutedEventHandler, so menu items need this separate
        /// helper and their handlers take that signature.
        /// </summary>
        private static RadMenuItem CreateMenuItem(string header, RadRoutedEventHandler handler)
        {
            var item = new RadMenuItem { Header = header };
            item.Click += handler;
            return item;
        }

        /// <summary>
        /// The main click handler is always attached. Menu items are wrapped in a new
        /// RadContextMenu only when at least one is given; with none, DropDownContent stays unset.
        /// Generate and Email Quote set a menu afterwards, while Cumulus and Subscriptions keep
        /// none.
        /// </summary>
        private static RadRibbonSplitButton CreateSplitButton(string caption, RoutedEventHandler handler, params RadMenuItem[] items)
        {
            var button = new RadRibbonSplitButton { Content = caption };
            button.Click += handler;
            if (items.Length > 0)
            {
                var menu = new RadContextMenu();
                foreach (var item in items)
                {
                    menu.Items.Add(item);
                }
                button.DropDownContent = menu;
            }
            return button;
        }

        /// <summary>
        /// Unlike CreateSplitButton, the drop-down is a StackPanel of arbitrary elements, and it is
        /// set even when no items are given.
        /// </summary>
        private static RadRibbonSplitButton CreateVideoSplitButton(string caption, RoutedEventHandler handler, params UIElement[] items)
        {
            var button = new RadRibbonSplitButton { Content = caption };
            button.Click += handler;
            var panel = new System.Windows.Controls.StackPanel();
            foreach (var item in items)
            {
                panel.Children.Add(item);
            }
            button.DropDownContent = panel;
            return button;
        }

        /// <summary>
        /// The handler goes on the wrapping Grid's MouseLeftButtonDown, not on the video button.
        /// The button is the grid's only child.
        /// </summary>
        private static System.Windows.Controls.Grid CreateVideoItem(Quoter.Controls.TutorialVideoButton videoButton, MouseButtonEventHandler handler)
        {
            var grid = new System.Windows.Controls.Grid();
            grid.MouseLeftButtonDown += handler;
            grid.Children.Add(videoButton);
            return grid;
        }
    }
}
