/*
 * Main window of the quoting application: its constructor registers itself and its notification
 * grid in the shared Global state, builds a grouped, sorted and filtered view over a new global
 * product list, and starts background work such as opening a quote from a custom protocol action,
 * publishing subscriptions and uploading offline quotes. Most ribbon state is then driven by Prism
 * event-aggregator subscriptions: package-load events disable controls at Start, enable some at
 * ResourcesLoaded and the rest at Completed, while resync events toggle the Pastel integration
 * controls. The product view is only attached to the view model once the package is fully loaded.
 * Selecting a ribbon tab navigates to the view named by that tab's Tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DataObjects;
using FontAwesome5;
using Newtonsoft.Json;
using NLog;
using Prism.Events;
using Quoter.Events;
using Quoter.ExceptionViewer;
using Quoter.Extensions;
using Quoter.InitialSetup;
using Quoter.Integration;
using Quoter.OfflineMode;
using Quoter.Plugins;
using Quoter.Properties;
using Quoter.QuoteDocumentView;
using Quoter.Security;
using Quoter.SplashNews;
using Quoter.TemplateDebugging;
using Quoter.UtilityClasses;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;
using Telerik.Windows.Controls.TabControl;
using Quoter.MCP;

namespace Quoter;

/// <summary>
///     Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : RadWindow
{
    private FileSystemWatcher m_watcher;

    private McpServerHost _mcpServer;
    /// <summary>
    /// Default collection view over Global.ProductList, made in the constructor; it is set on
    /// VM.ProductListView only when a package load completes, and set back to null on the VM when a
    /// new load starts.
    /// </summary>
    private ICollectionView prodView = null;

    /// <summary>
    /// Set false when a package load starts or fails and true when it completes.
    /// </summary>
    private bool bPackageLoaded = false;
    /// <summary>
    /// Notifications raised when a failed package load starts a full resync; they are removed when
    /// any later resync completes or fails.
    /// </summary>
    private readonly List<NotificationMessage> _packageLoadFullResyncNotifications = new List<NotificationMessage>();
    // Dropped when the window closes, so a closed window's handlers don't run after the next login.
    private readonly List<SubscriptionToken> _subscriptionTokens = new List<SubscriptionToken>();

    /// <summary>
    /// Static, so these debug and live-PDF windows are shared by the whole process rather than
    /// owned by one MainWindow instance.
    /// </summary>
    public static TemplateOutputWindow TemplateDebugWindow;
    public static TemplateDebugging.LivePDFView DesignerLivePDFViewWindow;
    public static QuoteDocumentView.LivePDFView LivePDFViewWindow;

    /// <summary>
    /// Looked up from the window resources on every access; the "as" cast yields null if the "VM"
    /// resource is missing or of another type.
    /// </summary>
    public MainWindowViewModel VM => Resources["VM"] as MainWindowViewModel;

    public MainWindow()
    {
        // Neither catch rethrows, so after a XAML or other startup failure the user sees message
        // boxes, but construction still carries on with the steps below.
        try
        {
            Logger.Trace("Setting show in taskbar");
            RadWindowInteropHelper.SetShowInTaskbar(this, true);
            RadWindowInteropHelper.SetAllowTransparency(this, false);
            Logger.Trace("Initializing main window");
            InitializeComponent();
            Logger.Trace("Setting data context");
            DataContext = Resources["VM"];
        }
        catch (XamlParseException xx)
        {
            Logger.Error(xx, "XamplParseException on main window load");
            MessageBox.Show($"{xx} Uri = {xx.BaseUri} Line = {xx.LineNumber} Pos = {xx.LinePosition}");
            MessageBox.Show(xx.StackTrace);
        }
        catch (Exception x)
        {
            Logger.Error(x, "Exception on main window load");
            MessageBox.Show(x.Message);
            MessageBox.Show(x.StackTrace);
        }

        // Stops here in the designer, so none of the Global session, package or background-task
        // wiring below runs at design time.
        if (this.InDesignMode())
            return;

        Logger.Trace("Setting WindowState.Maximized");
        WindowState = WindowState.Maximized;

        Global.TheMainWindow = this;

        Global.DocManager.ActiveDocChanged += OnActiveDocChange;
        Global.Session.notifyGrid = notificationGrid;

        ribbonBar.SelectionChanged += ribbonBar_SelectionChanged;

        //load branding information for the top of the window.
        try
        {
            // Any exception from one of the three branding lookups skips the rest and raises a
            // single notification that is passed to RemoveAfter(5).
            bannerTopLeft.Source = HelperFunctions.TryGetBrandingImage("top_banner_left.png");
            bannerTopCenter.Source = HelperFunctions.TryGetBrandingImage("top_banner_center.png");
            bannerTopRight.Source = HelperFunctions.TryGetBrandingImage("top_banner_right.png");
        }
        catch (Exception)
        {
            Global.Session.AddNotification(
                new NotificationMessage("Branding", "Branding images failed to load successfully")).RemoveAfter(5);
        }

        // Restores the saved list view mode and tree sort mode as selected indexes.
        VM.ProductViewStyleSelectedIndex = QuoterSettings.Settings.ProductListViewMode;
        VM.ProductTreeSortSelectedIndex =
            QuoterSettings.Settings.ProductTreeSortMode;

        Logger.Trace("Starting load of products, packages, etc");

        try
        {
            // Global.ProductList is replaced with a new list, and the default view over it groups
            // items by Category.
            Global.ProductList = new qtProductList();
            prodView = CollectionViewSource.GetDefaultView(Global.ProductList);
            prodView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));

            // The saved sort index is cast straight to ProductTreeSortMode, so the index has to
            // follow the enum's order.
            VM.ProdTreeMaster = new ProductListTreeMaster((ProductTreeSortMode)VM.ProductTreeSortSelectedIndex);
            // Filter rules in order: non-qtProduct items are hidden; a product whose price list
            // entry is Disabled is hidden unless ShowDiscontinued is on, even if its text matches;
            // an empty filter shows everything else; otherwise the text is compared
            // case-insensitively. Example: filter "Bolt" becomes "bolt" and matches a product
            // named "Hex BOLT" through its ProductName.
            prodView.Filter = item =>
            {
                qtProduct objQuoterPart = item as qtProduct;
                if (objQuoterPart == null)
                    return false;
                if (objQuoterPart.PriceListPrice != null && objQuoterPart.PriceListPrice.Disabled &&
                    !VM.ShowDiscontinued)
                    return false;
                if (VM.ProductFilter.Length == 0)
                    return true;
                var ProductFilter = VM.ProductFilter.ToLower();
                // Look for category matches...
                if (objQuoterPart.Category.SafeToString().ToLower().Contains(ProductFilter) ||
                    objQuoterPart.ProductName.SafeToString().ToLower().Contains(ProductFilter) ||
                    objQuoterPart.PartNumber.SafeToString().ToLower().Contains(ProductFilter) ||
                    objQuoterPart.ItemCode.SafeToString().ToLower().Contains(ProductFilter) ||
                    objQuoterPart.Description.SafeToString().ToLower().Contains(ProductFilter) ||
                    objQuoterPart.Tags.SafeToString().ToLower().Contains(ProductFilter))
                    return true;
                // A parent also stays visible when any child matches, but a child's Tags are not
                // searched, unlike the parent's.
                foreach (qtProduct objChild in objQuoterPart.Children)
                    if (objChild.Category.SafeToString().ToLower().Contains(ProductFilter) ||
                        objChild.ProductName.SafeToString().ToLower().Contains(ProductFilter) ||
                        objChild.PartNumber.SafeToString().ToLower().Contains(ProductFilter) ||
                        objChild.ItemCode.SafeToString().ToLower().Contains(ProductFilter) ||
                        objChild.Description.SafeToString().ToLower().Contains(ProductFilter))
                        return true;

                return false;
            };
            // Sorted by Category first, which keeps the order in line with the Category grouping,
            // then by CustomSortString, then by BasePrice, all ascending.
            prodView.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
            prodView.SortDescriptions.Add(new SortDescription("CustomSortString", ListSortDirection.Ascending));
            prodView.SortDescriptions.Add(new SortDescription("BasePrice", ListSortDirection.Ascending));

            // Selects the first product only when the list is not empty.
            if (Global.ProductList.Count > 0)
                VM.SelectedProduct = Global.ProductList[0];

            Logger.Trace("Applying package theme");
            ApplyPackageTheme(); //package load will need to re-invoke this method.


            Logger.Trace("Removing admin items");
            HideAdminOnlyStuff();

            SubscribeToPackageLoadEvents(); //These events control callbacks for progressive update of UI elements
            HelpdeskChecker();
            // Only a custom protocol action of type Quote is acted on here, and the open is
            // attempted on a thread-pool task so the constructor does not wait for it.
            if (Global.CustomProtocolAction != null &&
                Global.CustomProtocolAction.Action == CustomURLProtocol.CustomProtocolAction.ActionType.Quote)
            {
                Task.Run(Global.CustomProtocolAction.AttemptOpenQuote);
            }

            Logger.Trace("Loading local cache database");
            LoadSQLiteDBCache();

            SetupDragDrop();

            Logger.Trace("Running subscription publish button update");
            Task.Run(RepopulateSubscriptioPublishButton);
                
            SubscribeToResyncEvents();
            SubscribeToStageChangedEvent();

            Global.Package.SavePackageFailed += OnSavePackageFailed;

            // A saved quote refreshes the status checks on the UI thread; the token is kept so the
            // subscription can be dropped with the others.
            _subscriptionTokens.Add(Global.EventAggregator.GetEvent<Events.QuoteSaved>().Subscribe(details => UpdateStatusChecks(), ThreadOption.UIThread));

            // The Pastel integration is loaded only when it is the configured integration style.
            if (Global.IntegrationManager.IntegrationStyle == IntegrationType.Pastel) LoadPastelIntegration();

        }
        catch (Exception Ex)
        {
            // An exception at any step above skips the remaining steps, is logged locally and sent
            // to the remote log, and the window is still constructed.
            Logger.Error(Ex, "Exception during main window load");
            Global.Session.RemoteLogTrace(Ex);
        }

        // Quotes saved while offline are uploaded, and the lead pool is kept, only when this
        // session is online.
        if (!Global.Session.OfflineMode)
        {
            Logger.Trace("Starting offline mode upload task");
            // Starts the upload task on a new QuoteRepository instance and creates the lead pool
            // manager.
            new QuoteRepository().StartUploadTask();
            Global.LeadPoolManager = new Leads.LeadPoolManager();
        }

        Logger.Trace("Main window construction complete");

    }

    /// <summary>
    /// Handles Global.Package.SavePackageFailed by logging, showing the error message as a
    /// notification with no RemoveAfter timeout, and sending the error to the remote log.
    /// </summary>
    private void OnSavePackageFailed(object s, qtPackage.SavePackageEventArgs args)
    {
        Logger.Trace($"SavePackageFailed: {args.Error.Message}");
        Global.Session.AddNotification(new NotificationMessage("Failed saving package", args.Error.Message));
        Global.Session.RemoteLogTrace(args.Error);
    }

    private void SubscribeToStageChangedEvent()
    {
        // A quote stage change refreshes the status checks on the UI thread, just as a saved quote
        // does.
        _subscriptionTokens.Add(Global.EventAggregator.GetEvent<Events.QuoteStageChanged>().Subscribe(s => UpdateStatusChecks(), ThreadOption.UIThread));
    }

    /// <summary>
    /// Three ResyncEvent subscriptions, each on the UI thread, passing false for keeping a strong
    /// subscriber reference, with a filter that lets through one EventType: Started disables the
    /// six Pastel controls, Failed clears the resync notifications and enables them again, and
    /// Completed only clears the notifications, leaving the controls as they are.
    /// </summary>
    private void SubscribeToResyncEvents()
    {
        //Subscribe to indicate that a resync has started

        _subscriptionTokens.Add(Global.EventAggregator.GetEvent<Events.ResyncEvent>().Subscribe(
            t =>
            {
                Logger.Trace("ResyncStarting");

                ribbonDashboardIntegrationPastel.IsEnabled = false;
                mnuDashboardIntegrationPastel_Refresh.IsEnabled = false;
                mnuDashboardIntegrationPastel_Full_Refresh.IsEnabled = false;
                ribbonIntegrationPastel.IsEnabled = false;
                mnuIntegrationPastel_Refresh.IsEnabled = false;
                mnuIntegrationPastel_Full_Refresh.IsEnabled = false;
            }
            , ThreadOption.UIThread
            , false
            , state => state.EventType == ResyncEvent.ResyncEventType.Started));

        //Subscribe to indicate that a resync has ended badly!
        _subscriptionTokens.Add(Global.EventAggregator.GetEvent<Events.ResyncEvent>().Subscribe(
            t =>
            {
                Logger.Trace("ResyncFailed");
                ClearPackageLoadFullResyncNotifications();

                ribbonDashboardIntegrationPastel.IsEnabled = true;
                mnuDashboardIntegrationPastel_Refresh.IsEnabled = true;
                mnuDashboardIntegrationPastel_Full_Refresh.IsEnabled = true;
                ribbonIntegrationPastel.IsEnabled = true;
                mnuIntegrationPastel_Refresh.IsEnabled = true;
                mnuIntegrationPastel_Full_Refresh.IsEnabled = true;
            }
            , ThreadOption.UIThread
            , false
            , state => state.EventType == ResyncEvent.ResyncEventType.Failed));

        //Subscribe to indicate that a resync has ended successfully!
        _subscriptionTokens.Add(Global.EventAggregator.GetEvent<Events.ResyncEvent>().Subscribe(
            t =>
            {
                Logger.Trace("ResyncCompleted");
                ClearPackageLoadFullResyncNotifications();
            }
            , ThreadOption.UIThread
            , false
            , state => state.EventType == ResyncEvent.ResyncEventType.Completed));

    }

    /// <summary>
    /// AddNotification can return null; only a returned notification is tracked, so that a later
    /// clear can remove it.
    /// </summary>
    private void AddPackageLoadFullResyncNotification()
    {
        NotificationMessage notification = Global.Session.AddNotification(new NotificationMessage("Resync", "Attempting full resync of data to ensure package load success."));
        if(notification != null)
        {
            _packageLoadFullResyncNotifications.Add(notification);
        }
    }

    private void ClearPackageLoadFullResyncNotifications()
    {
        // Iterates over a ToList snapshot, then empties the tracking list, so each notification is
        // removed once.
        foreach(var notification in _packageLoadFullResyncNotifications.ToList())
        {
            Global.Session.RemoveNotification(notification);
        }
        _packageLoadFullResyncNotifications.Clear();
    }

    /// <summary>
    /// Five PackageLoadEvent subscriptions, each filtered to one PackageLoadState (Start,
    /// ResourcesLoaded, SpecificTablesLoaded, Completed, Failed) and run on the UI thread. Controls
    /// disabled at Start stay disabled until a Completed or Failed handler enables them.
    /// </summary>
    private void SubscribeToPackageLoadEvents()
    {
        //Subscribe to indicate that all downstream functionality can't work until we're done
        _subscriptionTokens.Add(Global.EventAggregator.GetEvent<Events.PackageLoadEvent>().Subscribe(
            
            a =>
            {
                Logger.Trace("PackageLoadStart");
                // Marks the product list busy and sets the view model's product view to null while
                // data is being replaced.
                VM.ProductLoadBusy = true;
                VM.ProductListView = null;
                bPackageLoaded = false;

                ribbonButtonEditPriceLists.IsEnabled = false;
                ribbonButtonCalcWorkbooks.IsEnabled = false;
                ribbonDashboardButtonNewQuote.IsEnabled = false;
                ribbonButtonNewQuote.IsEnabled = false;
                ribbonButtonPackageEditor.IsEnabled = false;
                ribbonButtonPackageSave.IsEnabled = false;
                ribbonButtonProductAdd.IsEnabled = false;
                ribbonButtonProductDelete.IsEnabled = false;
                ribbonDashboardOpen_Quote.IsEnabled = false;
                ribbonOpen_Quote.IsEnabled = false;
                mnuDashboardIntegrationPastel_Refresh.IsEnabled = false;
                mnuDashboardIntegrationPastel_Full_Refresh.IsEnabled = false;
                ribbonDashboardIntegrationPastel.IsEnabled = false;
                mnuIntegrationPastel_Refresh.IsEnabled = false;
                mnuIntegrationPastel_Full_Refresh.IsEnabled = false;
                ribbonIntegrationPastel.IsEnabled = false;
                ribbonAdminExport.IsEnabled = false;
                ribbonAdminImport.IsEnabled = false;

                badgeSetupNotes.Visibility = Visibility.Collapsed;
            }
            , ThreadOption.UIThread
            , false
            , state => state.State == PackageLoadEvent.PackageLoadState.Start));

        //Subscribe to resource loading and allow dashboard functionality
        _subscriptionTokens.Add(Global.EventAggregator.GetEvent<Events.PackageLoadEvent>().Subscribe(
            a =>
            {
                Logger.Trace("PackageResourcesLoaded");

                // Once resources are loaded the lead buttons and setup notes work, even though
                // quoting and package editing still wait for Completed.
                ribbonDashboardLeadsNewButton.IsEnabled = true;
                ribbonDashboardLeadsPoolButton.IsEnabled = true;
                ribbonLeadsNewButton.IsEnabled = true;
                ribbonLeadsPoolButton.IsEnabled = true;
                
                ribbonButtonSetupNotes.IsEnabled = true;
                UpdateSetupNotesBadge();

                // The first-time wizard is shown only to admins whose package lacks "1" in the
                // system resource "firsttimesetuprun"; GetValueOrDefault treats a null Admin flag
                // as false.
                if (Global.User.Admin.GetValueOrDefault() && Global.Package.GetResourceText("firsttimesetuprun", qtPackageResource.PackageResouceType.System) != "1")
                {
                    wizardFirstTime.PrepareToShow();
                    wizardFirstTime.Visibility = Visibility.Visible;
                }

                // Runs again here because the theme depends on package resources that were not
                // loaded when the constructor first called it.
                ApplyPackageTheme();

                // Title is "<MainWindowTitle resource> - <CompanyName>", for example "X" and "Y"
                // give "X - Y"; a missing title resource leaves the text as " - Y".
                object title = Application.Current.TryFindResource("MainWindowTitle");
                string sNewTitle =
                    $"{title} - {Global.Package.GetResourceText("CompanyName", qtPackageResource.PackageResouceType.System)}";

                ribbonBar.Title = sNewTitle;
                Header = sNewTitle;
            }
            , ThreadOption.UIThread
            , false
            , state => state.State == PackageLoadEvent.PackageLoadState.ResourcesLoaded));

        //Subscribe to specific tables loading
        _subscriptionTokens.Add(Global.EventAggregator.GetEvent<Events.PackageLoadEvent>().Subscribe(
            a =>
            {
                // Only logged; no UI state depends on this stage.
                Logger.Trace("PackageTablesLoaded");
            }
            , ThreadOption.UIThread
            , false
            , state => state.State == PackageLoadEvent.PackageLoadState.SpecificTablesLoaded));

        
        //Subscribe to full package load functionality - allow buttons!
        _subscriptionTokens.Add(Global.EventAggregator.GetEvent<Events.PackageLoadEvent>().Subscribe(
            a =>
            {
                Logger.Trace("PackageFullyLoaded");
                // Completion enables the quote, package, product, Pastel and admin import/export
                // controls and clears the package editor and save tooltips.
                ribbonButtonEditPriceLists.IsEnabled = true;
                ribbonButtonCalcWorkbooks.IsEnabled = true;
                ribbonDashboardButtonNewQuote.IsEnabled = true;
                ribbonButtonNewQuote.IsEnabled = true;
                ribbonButtonPackageEditor.IsEnabled = true;
                ribbonButtonPackageEditor.ToolTip = null;
                ribbonButtonPackageSave.IsEnabled = true;
                ribbonButtonPackageSave.ToolTip = null;
                ribbonButtonProductAdd.IsEnabled = true;
                ribbonButtonProductDelete.IsEnabled = true;
                ribbonDashboardOpen_Quote.IsEnabled = true;
                ribbonOpen_Quote.IsEnabled = true;
                mnuDashboardIntegrationPastel_Refresh.IsEnabled = true;
                mnuDashboardIntegrationPastel_Full_Refresh.IsEnabled = true;
                ribbonDashboardIntegrationPastel.IsEnabled = true;
                mnuIntegrationPastel_Refresh.IsEnabled = true;
                mnuIntegrationPastel_Full_Refresh.IsEnabled = true;
                ribbonIntegrationPastel.IsEnabled = true;
                VM.ProductLoadBusy = false;
                ribbonAdminExport.IsEnabled = true;
                ribbonAdminImport.IsEnabled = true;
                // The view is attached and then refreshed so the filter and sort run on the loaded
                // products; the category tree is then rebuilt and filtered with the same filter
                // text and ShowDiscontinued flag.
                VM.ProductListView = prodView;
                prodView.Refresh();
                VM.ProdTreeMaster.LoadCategoryTree(null);
                VM.ProdTreeMaster.Filter(VM.ProductFilter, VM.ShowDiscontinued, null);
                bPackageLoaded = true;

                //make sure the current price list is selected if there are multiple available
                VM.RefreshPriceLists();
                // Price lists are refreshed before a selection is made, and the latest or current
                // list for the user is chosen.
                VM.SelectedPriceList = Global.Package.PriceLists.LatestOrCurrentForUser();

                //check for new news articles in splash screen
                Logger.Trace("Checking for latest news articles");
                // News and plugin checks run on thread-pool tasks so they do not hold up the UI
                // thread.
                Task.Run(() => SplashNewsViewModel.ShowMissedLatestArticles());

                //run plugin version check
                var secobj = Global.Session.GetCurrentUserSecurity();
                // The plugin check runs only for users with at least one of the user, integration,
                // development or package-editor permissions.
                if (secobj.ManageUsers || secobj.ManageIntegrations || secobj.DevelopmentInterface || secobj.PackageEditor)
                {
                    Task.Run(() => PluginStateCheck.Check());
                }
                
            }
            , ThreadOption.UIThread
            , false
            , state => state.State == PackageLoadEvent.PackageLoadState.Completed));

        _subscriptionTokens.Add(Global.EventAggregator.GetEvent<Events.PackageLoadEvent>().Subscribe(
            a =>
            {
                Logger.Trace("PackageLoadFailed");
                // A failed load turns the Pastel controls back on and clears the busy flag, but
                // the quote and package buttons disabled at Start stay disabled, and setup notes
                // are disabled too.
                mnuDashboardIntegrationPastel_Refresh.IsEnabled = true;
                mnuDashboardIntegrationPastel_Full_Refresh.IsEnabled = true;
                ribbonDashboardIntegrationPastel.IsEnabled = true;
                mnuIntegrationPastel_Refresh.IsEnabled = true;
                mnuIntegrationPastel_Full_Refresh.IsEnabled = true;
                ribbonIntegrationPastel.IsEnabled = true;
                VM.ProductLoadBusy = false;
                ribbonButtonSetupNotes.IsEnabled = false;
                bPackageLoaded = false;

                // AttemptFullResync makes this a single retry: the first failure sets the flag,
                // shows a tracked notification and starts a full refresh of the SQLite cache;
                // later failures while the flag is still true start no further resync.
                if (!Global.Package.AttemptFullResync)
                {
                    AddPackageLoadFullResyncNotification();
                    Global.Package.AttemptFullResync = true;
                    Global.IntegrationManager.SQLiteDBCache.FullRefresh();
                }

            }
            , ThreadOption.UIThread
            , false
            , state => state.State == PackageLoadEvent.PackageLoadState.Failed));
    }

    /// <summary>
    /// The selected tab's Tag string names the view to open; a tab with no Tag, or an empty one,
    /// causes no navigation.
    /// </summary>
    private void NavigateToSelectedRibbonView()
    {
        RadRibbonTab selectedRibbonTab = ribbonBar.SelectedItem as RadRibbonTab;
        if (selectedRibbonTab != null && !string.IsNullOrEmpty(selectedRibbonTab.Tag?.ToString())) VM.ViewManager.NavigateToView(selectedRibbonTab.Tag.ToString());
    }

    private void ribbonBar_SelectionChanged(object sender, RadSelectionChangedEventArgs e)
    {
        // Only the first newly selected item is used, and only when it is a RadRibbonTab with a
        // non-empty Tag.
        if (e != null && e.AddedItems.Count > 0)
        {
            RadRibbonTab changingTab = e?.AddedItems[0] as RadRibbonTab;
            if (changingTab != null && !string.IsNullOrEmpty(changingTab.Tag?.ToString()))
            {
                VM.ViewManager.NavigateToView(changingTab.Tag.ToString());
            }
        }
    }
}
