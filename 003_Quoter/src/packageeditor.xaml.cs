/*
 * Loads a package's settings, resources and lookup lists into the editor's tabs, lets the user
 * change them, and writes them back when Save is pressed. The constructor fills the controls from
 * Global.Package and Global.RuntimeSettings. Resources, templates, currencies and payment options
 * are edited in working lists. Product styles, custom fields and fixed properties are bound
 * straight to the package collections. Removed records collect in m_deletionList. PerformSave runs
 * off the UI thread and marshals each control access to the dispatcher: it validates, copies every
 * working list back into Global.Package, hands over the deletions and saves. Cancel only undoes
 * the tracked style and fixed-property changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Quoter.PackageEditor.PaymentOptions;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls.GridView;
using Quoter.Tags;
using System.Collections.Generic;
using System.ComponentModel;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;
using Telerik.Windows.Data;
using DataObjects;
using Quoter.Extensions;
using Quoter.UtilityClasses;
using Quoter.Integration.ServerSync;
using Telerik.Windows.DragDrop.Behaviors;
using Quoter.StagesSetup;
using System.Threading.Tasks;
using System.Windows.Data;
using Formatting = Newtonsoft.Json.Formatting;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using TB.ComponentModel;
using System.Reflection;

namespace Quoter;

/// <summary>
/// Interaction logic for PackageEditorWindow.xaml
/// </summary>
public partial class PackageEditorWindow
{
    /// <summary>
    /// Inclusive bounds for the session timeout check in PerformSave: 10 minutes up to 7 × 24 × 60
    /// = 10080 minutes. A value of 5 or 20000 is rejected; 1440 passes.
    /// </summary>
    private const int MinSessionTimeoutMinutes = 10;
    private const int MaxSessionTimeoutMinutes = 7 * 24 * 60; // 7 days

    /// <summary>
    /// Exposes the view model's own Templates collection, so adding or removing through this
    /// property and through templatesCollection.Templates changes the same list.
    /// </summary>
    private ObservableCollection<Quoter.PackageEditor.Templates.QuoteTemplateViewModel> PackageTemplates
    {
        get { return templatesCollection.Templates; }
    }
    
    /// <summary>
    /// Owns the quote-template view models and loads the teams and users they can be linked to (see
    /// LoadLinksForTemplates).
    /// </summary>
    private Quoter.PackageEditor.Templates.TemplatesCollectionViewModel templatesCollection = new Quoter.PackageEditor.Templates.TemplatesCollectionViewModel();
    
    /// <summary>
    /// Working list of Custom and Font resources. It holds the same resource objects that
    /// Global.Package holds, so field edits show on those objects at once, but which items belong
    /// to the package is only written back by SaveResources.
    /// </summary>
    private ObservableCollection<qtPackageResource> PackageResources = new ObservableCollection<qtPackageResource>();
    /// <summary>
    /// Set by txtAutoNumberSettings_TextChanged. SaveAutoNumberSettings validates and stores the
    /// auto-number fields only when this is true.
    /// </summary>
    private bool m_bAutoNumberSettingsChanged = false;
    /// <summary>
    /// Becomes true once the Payment Options tab has been selected. SavePaymentOptions does nothing
    /// until then, so the package's options are left alone if the tab was never opened.
    /// </summary>
    private bool m_bPaymentOptionsChanged = false;
    /// <summary>
    /// Created on the first style added or removed. btnCancel_Click reads these two lists to put
    /// Global.Package.ProductStyles back the way it was.
    /// </summary>
    private List<qtProductStyle> m_StylesAdded = null;
    private List<qtProductStyle> m_StylesRemoved = null;
    /// <summary>
    /// Records removed during this session (resources, templates, areas, currencies, styles,
    /// fields, properties, payment options). PerformSave passes them to
    /// Global.Package.AddRecordsForDeletion just before saving; on cancel the list is discarded
    /// with the window.
    /// </summary>
    private List<SyncedRecord> m_deletionList = new List<SyncedRecord>();

    /// <summary>
    /// Working copy of the package's currency list, holding the same currency objects.
    /// SaveCurrencies replaces the package list with it, in this order.
    /// </summary>
    private ObservableCollection<qtCurrency> m_Currencies = new ObservableCollection<qtCurrency>();

    /// <summary>
    /// Copies of the package's payment options, edited through payOptionViewModel and merged back
    /// by idPaymentOption in SavePaymentOptions.
    /// </summary>
    private List<PaymentOption> _paymentOptionsToEdit;
    private Quoter.PackageEditor.PaymentOptions.PaymentOptionsContainerViewModel payOptionViewModel;

    /// <summary>
    /// Fixed properties added or removed in this session. btnCancel_Click reverses them, because
    /// the grid edits Global.Package.ProductFixedProperties directly.
    /// </summary>
    private readonly List<qtProductFixedProperty> m_fixedPropertiesAdded = new();
    private readonly List<qtProductFixedProperty> m_fixedPropertiesRemoved = new();
    
    /// <summary>
    /// Fills every tab from the current package and runtime settings. Nothing is written back until
    /// PerformSave runs.
    /// </summary>
    public PackageEditorWindow()
    {
        // Gives the editor its own taskbar button.
        RadWindowInteropHelper.SetShowInTaskbar(this, true);
        RadWindowInteropHelper.SetAllowTransparency(this, false);
        // Team and user lists for the templates load only after the window appears (see
        // PackageEditorWindow_Loaded).
        Loaded += PackageEditorWindow_Loaded;
        InitializeComponent();

        // In the designer only the sample payment options are set up; none of the package-backed
        // controls are bound.
        if (this.InDesignMode())
        {
            LoadDesignData();
            return;
        }
        
        // Offline sessions hide the auto-number tab and never read the settings from the session,
        // so the change flag stays false unless those text boxes are edited.
        if (Global.Session.OfflineMode)
        {
            tabAutoNumbering.Visibility = Visibility.Collapsed;
        }
        else
        {
            LoadAutoNumberSettings();
        }
        LoadPaymentOptions();

        // Set item sources
        lstCustom.ItemsSource = PackageResources;
        // After every change, Sort is renumbered to match position. Removing the item at index 1
        // of four leaves Sort values 0, 1, 2. SaveResources renumbers again on save.
        PackageResources.CollectionChanged += (sender, ea) =>
        {
            for (int i = 0; i < PackageResources.Count; i++)
                PackageResources[i].Sort = i;

            // NewStartingIndex is -1 for removals and resets, so only changes that bring in an
            // item at a valid position scroll to the first new item.
            if (PackageResources.Count > ea.NewStartingIndex && ea.NewStartingIndex != -1)
            {
                // Ensure the grid has recomputed layout/visual order.
                lstCustom.UpdateLayout();
                lstCustom.ScrollIntoViewAsync(ea.NewItems[0], null);
            }
        };

        lstQuoteTemplates.ItemsSource = PackageTemplates;
        // Dragged template rows are drawn from a screenshot of the row.
        DragDrop<GridViewDragDropHelper, GridViewDragDropBehavior, GridViewDragDropState>.SetDragVisualProvider(
            lstQuoteTemplates, new ScreenshotDragVisualProvider());

        // These three grids edit the package's collections in place, so their changes are live
        // before Save. That is why styles and fixed properties keep undo lists for Cancel.
        listviewProductStyles.ItemsSource = Global.Package.ProductStyles;
        listviewCustomFields.ItemsSource = Global.Package.CustomFields;
        listviewFixedProperties.ItemsSource = Global.Package.ProductFixedProperties;

        // Populate form
        for (int x = 0; x < Global.Package.Count; x++)
        {
            // Custom and Font resources go to the resource grid and QuoteTemplate resources are
            // wrapped as template view models. Any other type is not shown in these lists.
            qtPackageResource pr = Global.Package.GetAt(x);
            switch (pr.Type)
            {
                case qtPackageResource.PackageResouceType.Custom:
                case qtPackageResource.PackageResouceType.Font:
                    PackageResources.Add(pr);
                    break;
                case qtPackageResource.PackageResouceType.QuoteTemplate:
                    templatesCollection.Templates.Add(
                        new Quoter.PackageEditor.Templates.QuoteTemplateViewModel(pr));
                    break;
            }
        }

        // Load resources
        txtWindowTitle.Text = Global.Package.GetResourceText("Title", qtPackageResource.PackageResouceType.System);
        // Text and image resources of the System type fill the branding fields. SaveResources
        // writes the same names back.
        txtAppName.Text = Global.Package.GetResourceText("AppName", qtPackageResource.PackageResouceType.System);
        imgBackground.Source = Global.Package.GetResourceImage("BackgroundImage",
            qtPackageResource.PackageResouceType.System);
        imgIcon.Source = Global.Package.GetResourceImage("AppIcon",
            qtPackageResource.PackageResouceType.System);
        txtOpacity.Text = Global.Package.GetResourceText("BackgroundOpacity",
            qtPackageResource.PackageResouceType.System);
        // If StretchBackground is missing or cannot be parsed, TryParse leaves stretch false and
        // the box starts unchecked.
        bool stretch = false;
        bool.TryParse(
            Global.Package.GetResourceText("StretchBackground", qtPackageResource.PackageResouceType.System),
            out stretch);
        chkStretch.IsChecked = stretch;
        
        companyLogo_Image.Source = Global.Package.GetResourceImage("CompanyLogo",
            qtPackageResource.PackageResouceType.System);
        txtCompanyName.Text = Global.Package.GetResourceText("CompanyName", qtPackageResource.PackageResouceType.System);
        txtRegisteredName.Text = Global.Package.GetSetting<string>("RegisteredName");
        txtTaxNumber.Text = Global.Package.GetSetting<string>("TaxNumber");

        // The tax and overhead defaults are numeric values. The three overhead combos store their
        // selected index as an int setting, and SaveResources writes the index back as text.
        txtDefaultTaxPercent.Value = Global.Package.GetNumericValue("DefaultTaxPercent");
        txtDefaultOverhead.Value = Global.Package.GetNumericValue("DefaultOverheadValue");
        comboOverheadValueType.SelectedIndex = Global.Package.GetSetting<int>("OverheadValueType");
        comboOverheadCalcBase.SelectedIndex = Global.Package.GetSetting<int>("OverheadCalcBase");
        comboOverheadCalcType.SelectedIndex = Global.Package.GetSetting<int>("OverheadCalcType");
        
        checkImageOptimisation.IsChecked = Global.RuntimeSettings.ImageResolutionOptimisation;
        txtTermsAndConditions.Text = Global.Package.GetSetting<string>("TermsAndConditions");
        txtBanking.Text = Global.Package.GetSetting<string>("CompanyBankDetails");
        txtCompanyAddress.Text = Global.Package.GetSetting<string>("CompanyAddress");

        checkOnceOff.IsChecked = Global.RuntimeSettings.PricingOptions.OnceOff;
        checkMonthly.IsChecked = Global.RuntimeSettings.PricingOptions.Monthly;
        checkSourceCost.IsChecked = Global.RuntimeSettings.PricingOptions.SourceCost;
        checkRecommendedRetail.IsChecked = Global.RuntimeSettings.PricingOptions.Retail;
        checkMonthlyRetail.IsChecked = Global.RuntimeSettings.PricingOptions.MonthlyRetail;
        checkOnceOffRetail.IsChecked = Global.RuntimeSettings.PricingOptions.OnceOffRetail;
        checkOnceOffCost.IsChecked = Global.RuntimeSettings.PricingOptions.OnceOffCost;
        checkMonthlyCost.IsChecked = Global.RuntimeSettings.PricingOptions.MonthlyCost;
        checkItemCode.IsChecked = Global.RuntimeSettings.PricingOptions.ItemCodeVisible;
        
        // The session timeout is checked against MinSessionTimeoutMinutes and
        // MaxSessionTimeoutMinutes only when saving.
        txtSessionTimeout.Value = Global.RuntimeSettings.SessionTimeoutMinutes;

        leadsTextBox.Text = Global.Package.GetSetting<string>("LeadSources");
        leadRejectionTextBox.Text = Global.Package.GetSetting<string>("LeadRejectionReasons");
        rejectionReasonsTextBox.Text = Global.Package.GetSetting<string>("RejectionReasons");

        // Each area type is shown as one name per line, joined with CRLF. SaveAreas splits on the
        // same separator.
        txtCountries.Text = this.GetAreaString(PackageAreaType.Country);
        txtRegions.Text = this.GetAreaString(PackageAreaType.Region);
        txtAreas.Text = this.GetAreaString(PackageAreaType.Area);
        txtSectors.Text = this.GetAreaString(PackageAreaType.Sector);

        // Margin and markup limits are converted to double? for the numeric boxes, and back to
        // decimal? in SaveResources.
        minMarginTextBox.Value = Global.RuntimeSettings.MinimumMarginPercent.SafeCultureConvertTo<double?>();
        maxMarginTextBox.Value = Global.RuntimeSettings.MaximumMarginPercent.SafeCultureConvertTo<double?>();
        minMarkupTextBox.Value = Global.RuntimeSettings.MinimumMarkupPercent.SafeCultureConvertTo<double?>();
        maxMarkupTextBox.Value = Global.RuntimeSettings.MaximumMarkupPercent.SafeCultureConvertTo<double?>();
        defaultMarginTextBox.Value = Global.RuntimeSettings.DefaultMarginPercent.SafeCultureConvertTo<double?>();
        defaultMarkupTextBox.Value = Global.RuntimeSettings.DefaultMarkupPercent.SafeCultureConvertTo<double?>();

        // Batch sync sizes are shown as stored. SaveResources raises them to the minimums of 50
        // products, 100 clients and 20 resources.
        resyncSizeProducts.Value = Global.Package.GetNumericValue("BatchSyncSize_products");
        resyncSizeClients.Value = Global.Package.GetNumericValue("BatchSyncSize_clients");
        resyncSizeResources.Value = Global.Package.GetNumericValue("BatchSyncSize_resources");

        checkAutoAssignAnyClients.IsChecked = Global.Package.GetSetting<bool>("AutoAssignAnyClients", false);
        checkAutoAssignNewClients.IsChecked = Global.Package.GetSetting<bool>("AutoAssignNewClients", false);
        checkAutoAssignCreatedClients.IsChecked = Global.Package.GetSetting<bool>("AutoAssignCreatedClients", false);
        checkUnassignedClientsVisible.IsChecked = Global.Package.GetSetting<bool>("UnassignedClientsVisible", false);

        checkSaveConfigWorkbooks.IsChecked = Global.Package.GetSetting<bool>("SaveConfigWorkbooks", false);

        checkRequireRejectionReason.IsChecked = Global.RuntimeSettings.RejectionReasonRequired;
        checkRequireLeadRejectionReason.IsChecked = Global.RuntimeSettings.LeadRejectionReasonRequired;
        
        checkSettlementsInOverheads.IsChecked = Global.RuntimeSettings.IncludeSettlementInOverheads;

        // Memo classification settings are a premium feature; only load for premium-capable sessions.
        if (Global.CurrentSecurity?.PremiumAccess ?? false)
        {
            textMemoTypeContractReviews.Text = Global.Package.GetSetting<string>("MemoReminderContractReviewSubtypes");
            textMemoTypeMeetings.Text = Global.Package.GetSetting<string>("MemoMeetingSubtypes");
            textMemoTypeFollowups.Text = Global.Package.GetSetting<string>("MemoReminderFollowupSubtypes");
            textMemoTypeEmails.Text = Global.Package.GetSetting<string>("MemoEmailSubtypes");
            textMemoTypeDocuments.Text = Global.Package.GetSetting<string>("MemoDocumentSubtypes");
            textMemoTypeImages.Text = Global.Package.GetSetting<string>("MemoImageSubtypes");
            textMemoTypeNotes.Text = Global.Package.GetSetting<string>("MemoNoteSubtypes");
            textMemoTypeCalls.Text = Global.Package.GetSetting<string>("MemoCallSubtypes");
            checkMemoTypeCallsRequired.IsChecked = Global.Package.GetSetting<bool>("MemoCallSubtypeRequired", false);
            checkMemoTypeNotesRequired.IsChecked = Global.Package.GetSetting<bool>("MemoNoteSubtypeRequired", false);
            checkMemoTypeImagesRequired.IsChecked = Global.Package.GetSetting<bool>("MemoImageSubtypeRequired", false);
            checkMemoTypeDocumentsRequired.IsChecked = Global.Package.GetSetting<bool>("MemoDocumentSubtypeRequired", false);
            checkMemoTypeMeetingsRequired.IsChecked = Global.Package.GetSetting<bool>("MemoMeetingSubtypeRequired", false);
            checkMemoTypeFollowupsRequired.IsChecked = Global.Package.GetSetting<bool>("MemoReminderFollowupSubtypeRequired", false);
            checkMemoTypeEmailsRequired.IsChecked = Global.Package.GetSetting<bool>("MemoEmailSubtypeRequired", false);
            checkMemoTypeContractsRequired.IsChecked = Global.Package.GetSetting<bool>("MemoReminderContractReviewSubtypeRequired", false);
        }

        // Copies the currency references into the working list. The grid binds to the copy so that
        // additions and removals stay local until SaveCurrencies.
        foreach (qtCurrency cur in Global.Package.Currencies)
            m_Currencies.Add(cur);

        listviewCurrency.ItemsSource = m_Currencies;

        // Flattens the mandatory fields of every class into one list. The grid groups them by
        // ClassName again (radgridMandatoryFields_Loaded). SaveMandatoryFields casts ItemsSource
        // back to this List type, so the source must stay a List<qtPackageMandatoryField>.
        List<qtPackageMandatoryField> allMandatory = new List<qtPackageMandatoryField>();
        foreach (string sClass in Global.Package.MandatoryFields.Classes())
        {
            foreach (qtPackageMandatoryField field in Global.Package.MandatoryFields.ClassFields(sClass, false))
            {
                allMandatory.Add(field);
            }
        }

        radgridMandatoryFields.ItemsSource = allMandatory;
        radgridVisibilitySettings.ItemsSource = Global.Package.VisibilitySettings;

        // Fills the two email preview browsers in the background.
        this.RefreshAllEmailTemplateDisplays();

        // Builds one row per letter A to Z. A letter found in the map shows its custom header, and
        // any other letter shows itself. If the map holds "C" → "Cost", row C shows "Cost" and row
        // D shows "D".
        qtPackageColumnHeaderMap headerMap = Global.Package.GetColumnHeaderMap();
        var dataSource =
            "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToList().Select(character => new qtColumnHeaderEntry
            {
                Key = character.ToString(),
                Name = headerMap.HeaderMap.ContainsKey(character.ToString())
                    ? headerMap.HeaderMap[character.ToString()]
                    : character.ToString()
            });

        // ToList fixes the row objects. A deferred Select would make new entries on each
        // enumeration, and SaveCurrentVsProposed would then read rows without the user's edits.
        gridExistingVsProposed.ItemsSource = dataSource.ToList();
    }

    /// <summary>
    /// Starts the team and user load without waiting, so the window shows at once.
    /// </summary>
    private void PackageEditorWindow_Loaded(object sender, RoutedEventArgs e)
    {
        // Load the teams/users available to the templates.
        _ = Task.Run(LoadLinksForTemplates);
    }

    /// <summary>
    /// Runs on a thread-pool thread. Any exception is caught and dropped, so a failed load never
    /// shows an error or closes the editor.
    /// </summary>
    private async Task LoadLinksForTemplates()
    {
        try
        {
            await templatesCollection.LoadAvailableTeamsAndUsersAsync();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Each package option is copied with CloneWithID so the tab edits copies. SavePaymentOptions
    /// matches them back by idPaymentOption, so the copies keep that ID.
    /// </summary>
    private void LoadPaymentOptions()
    {
        _paymentOptionsToEdit = new List<PaymentOption>();
        foreach (var payOption in Global.Package.PaymentOptions)
        {
            _paymentOptionsToEdit.Add(payOption.CloneWithID());
        }

        payOptionViewModel = new PackageEditor.PaymentOptions.PaymentOptionsContainerViewModel(_paymentOptionsToEdit);
        // Set the view model for the Payment Options tab as its data context:
        tabPaymentOptions.DataContext = payOptionViewModel;
    }

    /// <summary>
    /// GetAutoNumberSettings returns false when the session has no settings to give. The tab is
    /// then hidden and nothing is filled in.
    /// </summary>
    private void LoadAutoNumberSettings()
    {
        string autoNumberPrefix;
        int padding;
        int nextValue;
        if (Global.Session.GetAutoNumberSettings(out autoNumberPrefix, out padding, out nextValue))
        {
            txtAutoNumberPadding.Text = padding.ToString();
            txtAutoNumberPrefix.Text = autoNumberPrefix;
            txtAutoNumberNext.Text = nextValue.ToString();
            // Setting the three Text values can raise txtAutoNumberSettings_TextChanged, so the
            // flag is cleared after loading. Otherwise a save with no real edit would still
            // validate and store these values.
            m_bAutoNumberSettingsChanged = false;
        }
        else
        {
            tabAutoNumbering.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Sample payment options so the Payment Options tab has rows in the designer.
    /// </summary>
    private void LoadDesignData()
    {
        _paymentOptionsToEdit = new List<PaymentOption>()
        {
            new PaymentOption("36 Month, 0% Escalation") {QuoteDescription = "36 Months", Periods = 36, UseFactorTable = true},
            new PaymentOption("48 Month, 0% Escalation") {QuoteDescription = "48 Months", Periods = 48, UseFactorTable = true},
            new PaymentOption("Cash") {QuoteDescription = "Cash Purchase", Periods = 1, UseFactorTable = true}
        };
        payOptionViewModel = new PackageEditor.PaymentOptions.PaymentOptionsContainerViewModel(_paymentOptionsToEdit);
        // Set the view model for the Payment Options tab as its data context:
        tabPaymentOptions.DataContext = payOptionViewModel;
    }

    #region Areas
    /// <summary>
    /// Collects the names of every package area of type t, growing the array by one per match, and
    /// joins them with CRLF. If no area matches, the result is an empty string.
    /// </summary>
    private string GetAreaString(PackageAreaType t)
    {
        string sString = string.Empty;
        string[] areas = new string[] { };
        foreach (qtPackageArea area in Global.Package.Areas)
        {
            if (area.AreaType == t)
            {
                Array.Resize(ref areas, areas.Length + 1);
                areas[areas.Length - 1] = area.AreaName;
            }
        }
        return string.Join("\r\n", areas);
    }
    #endregion

    #region Quote/Doc Templates

    /// <summary>
    /// Adds an empty template row. SaveResources reads its file from FilePath, so a file must be
    /// chosen before saving.
    /// </summary>
    private void btnAddTemplate_Click(object sender, RoutedEventArgs e)
    {
        PackageTemplates.Add(new Quoter.PackageEditor.Templates.QuoteTemplateViewModel());
    }

    #endregion

    #region Custom Resources			

    /// <summary>
    /// Drops the resource from the working list and queues it for deletion. The CollectionChanged
    /// handler renumbers the remaining Sort values.
    /// </summary>
    private void btnDeleteCustom_Click(object sender, RoutedEventArgs e)
    {
        qtPackageResource res = sender.GetDataContextObject<qtPackageResource>();
        if (res != null)
        {
            PackageResources.Remove(res);
            m_deletionList.Add(res);
        }
    }

    /// <summary>
    /// Adds a blank resource, then forces layout so a row container exists for it. If the grid has
    /// virtualised the row, no container is returned and ScrollIntoView is used instead.
    /// </summary>
    private void btnAddCustom_Click(object sender, RoutedEventArgs e)
    {
        // Create a new resource.
        var res = new qtPackageResource();
        PackageResources.Add(res);

        this.UpdateLayout();
        var containerGenerator = lstCustom.ItemContainerGenerator;
        FrameworkElement? uiItem = containerGenerator.ContainerFromItem(res) as FrameworkElement;
        if (uiItem != null)
            uiItem.BringIntoView();
        else
            lstCustom.ScrollIntoView(res);
    }

    /// <summary>
    /// The chosen file is loaded twice: once for the preview and once for the resource, so each
    /// gets its own bitmap. The BackgroundImage resource is created and added to the package at
    /// once if it does not exist. Cancel does not undo this. Any failure is shown in a message box.
    /// </summary>
    private void btnBackgroundImage_Click(object sender, RoutedEventArgs e)
    {
        var dlgPicker = new Microsoft.Win32.OpenFileDialog();
        if (dlgPicker.ShowDialog() == true)
        {
            try
            {
                imgBackground.Source = Extensions.MyExtensions.TrySafeCreateBitmapImage(new Uri(dlgPicker.FileName));

                qtPackageResource res = Global.Package.GetResource("BackgroundImage", qtPackageResource.PackageResouceType.System);
                if (res == null)
                {
                    res = new qtPackageResource(qtPackageResource.PackageResouceType.System, "BackgroundImage");
                    Global.Package.AddResource(res);
                }

                res.Image = Extensions.MyExtensions.TrySafeCreateBitmapImage(new Uri(dlgPicker.FileName));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }

    /// <summary>
    /// Same pattern as the background image, for the AppIcon system resource, but without the
    /// try/catch.
    /// </summary>
    private void btnIcon_Click(object sender, RoutedEventArgs e)
    {
        var dlgPicker = new Microsoft.Win32.OpenFileDialog();
        if (dlgPicker.ShowDialog() == true)
        {
            imgIcon.Source = Extensions.MyExtensions.TrySafeCreateBitmapImage(new Uri(dlgPicker.FileName));
            qtPackageResource res = Global.Package.GetResource("AppIcon",
                qtPackageResource.PackageResouceType.System);
            if (res == null)
            {
                res = new qtPackageResource(qtPackageResource.PackageResouceType.System, "AppIcon");
                Global.Package.AddResource(res);
            }
            res.Image = Extensions.MyExtensions.TrySafeCreateBitmapImage(new Uri(dlgPicker.FileName));
        }
    }

    #endregion

    /// <summary>
    /// Both email buttons share OpenEmailTemplateEditor, which differs only in the resource name it
    /// reads.
    /// </summary>
    private void OnEditEmailTemplate_Click(object sender, RoutedEventArgs e)
    {
        OpenEmailTemplateEditor("EmailTemplate");
    }

    private void OnEditEmailCumulusTemplate_Click(object sender, RoutedEventArgs e)
    {
        OpenEmailTemplateEditor("EmailCumulusTemplate");
    }

    /// <summary>
    /// Opens the email editor modally in template mode with the stored XAML and the setting name. A
    /// true dialog result triggers a preview refresh; any other result leaves the previews as they
    /// are.
    /// </summary>
    private void OpenEmailTemplateEditor(string settingName)
    {
        // The cursor shows busy while the modal editor is open and is reset after ShowDialog
        // returns.
        this.Cursor = Cursors.AppStarting;

        var window = new Email.EmailEditorWindow {Owner = this.ParentOfType<Window>()};
        window.DataContext = new Email.EmailEditorModel
        {
            EditorMode = Email.EmailEditorModel.EmailEditorMode.CreateTemplate, 
            DocumentXaml = Global.Package.GetResourceText(settingName, qtPackageResource.PackageResouceType.System),
            EditorSettingName = settingName
        };

        var result = window.ShowDialog();
        if (result == true)
        {
            // refresh email template browser(s)
            this.RefreshAllEmailTemplateDisplays();
        }

        this.Cursor = Cursors.Arrow;
    }

    /// <summary>
    /// Does the two refreshes on a BackgroundWorker thread so the XAML import does not block the
    /// window while it opens.
    /// </summary>
    private void RefreshAllEmailTemplateDisplays()
    {
        var bw = new BackgroundWorker();
        bw.DoWork += (s, e) =>
        {
            this.RefreshEmailTemplateControl("EmailTemplate", this.webEmailHtmlFrame);
            this.RefreshEmailTemplateControl("EmailCumulusTemplate", this.webEmailCumulusHtmlFrame);
        };
        bw.RunWorkerAsync();
    }

    /// <summary>
    /// Imports the stored XAML document on the calling thread, then exports it to HTML and loads it
    /// into the browser. A blank template leaves the browser as it is, and any exception is
    /// dropped.
    /// </summary>
    private void RefreshEmailTemplateControl(string settingName, WebBrowser browser)
    {
        try
        {
            string htmlString;

            string docXamlTemplate = Global.Package.GetResourceText(settingName, qtPackageResource.PackageResouceType.System);
            if (!string.IsNullOrWhiteSpace(docXamlTemplate))
            {
                var xamlProvider = new Telerik.Windows.Documents.FormatProviders.Xaml.XamlFormatProvider();
                var doc = xamlProvider.Import(docXamlTemplate);
                var htmlProvider = new Telerik.Windows.Documents.FormatProviders.Html.HtmlFormatProvider();

                // The export and NavigateToString run through the dispatcher because the
                // WebBrowser control may only be touched on the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    htmlString = htmlProvider.Export(doc);

                    browser.NavigateToString(htmlString);
                }));
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Points the clicked template row at the chosen .xslt or .template file and uses the file name
    /// as its description. The file itself is only read at save time.
    /// </summary>
    private void btnBrowseQuoteTemplate_Click(object sender, RoutedEventArgs e)
    {
        var dlgPicker = new Microsoft.Win32.OpenFileDialog();
        dlgPicker.DefaultExt = ".xslt";
        dlgPicker.Filter = "XSLT Files (*.xslt)|*.xslt|Template Files (*.template)|*.template";
        if (dlgPicker.ShowDialog() == true)
        {
            try
            {
                Button? button = sender as Button;
                if (button != null)
                {
                    if (button.DataContext != null)
                    {
                        var tres = button.DataContext as Quoter.PackageEditor.Templates.QuoteTemplateViewModel;
                        if (tres != null)
                        {
                            tres.FilePath = dlgPicker.FileName;
                            tres.Description = System.IO.Path.GetFileName(dlgPicker.FileName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }

    /// <summary>
    /// A .ttf file turns the row into a Font resource named after the file, with FilePath set and
    /// "[font]" as its text. For example, C:\x\Arial.ttf gives the name "Arial". Any other file is
    /// loaded as the row's image.
    /// </summary>
    private void btnResourceSelectImage_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        var dlgPicker = new Microsoft.Win32.OpenFileDialog();
        dlgPicker.DefaultExt = "xslt";
        if (dlgPicker.ShowDialog() == true)
        {
            try
            {
                var button = sender as Button;
                if (button is { DataContext: not null })
                {
                    var res = button.DataContext as qtPackageResource;
                    if (res != null)
                    {
                        if (dlgPicker.FileName.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase))
                        {
                            res.Type = qtPackageResource.PackageResouceType.Font;
                            res.Name = System.IO.Path.GetFileNameWithoutExtension(dlgPicker.FileName);
                            res.FilePath = dlgPicker.FileName;
                            res.Text = "[font]";
                        }
                        else
                        {
                            res.Image = Extensions.MyExtensions.TrySafeCreateBitmapImage(new Uri(dlgPicker.FileName));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }

    #region Resource and Email Management

    /// <summary>
    /// Removes the template view model and queues its underlying resource for deletion.
    /// </summary>
    private void RemoveQuoteTempalte_Click(object sender, RoutedEventArgs e)
    {
        Button? button = sender as Button;
        if (button is { DataContext: not null })
        {
            Quoter.PackageEditor.Templates.QuoteTemplateViewModel? res = button.DataContext as Quoter.PackageEditor.Templates.QuoteTemplateViewModel;
            if (res != null)
            {
                PackageTemplates.Remove(res);
                m_deletionList.Add(res.Resource);
            }
        }
    }

    /// <summary>
    /// Same effect as btnDeleteCustom_Click, but it takes the resource from the button's
    /// DataContext.
    /// </summary>
    private void RemoveResource_Click(object sender, RoutedEventArgs e)
    {
        Button? button = sender as Button;
        if (button is { DataContext: not null })
        {
            qtPackageResource res = button.DataContext as qtPackageResource;
            if (res != null)
            {
                PackageResources.Remove(res);
                m_deletionList.Add(res);
            }
        }
    }

    /// <summary>
    /// Returns true when nothing changed, so an unedited tab never blocks saving. Otherwise the
    /// prefix must be 1 to 10 characters, the padding 3 to 10 and the next value at least 1. For
    /// example, padding "2" shows a warning and returns false, and PerformSave then stops before
    /// anything else is saved.
    /// </summary>
    private bool SaveAutoNumberSettings()
    {
        if (m_bAutoNumberSettingsChanged)
        {
            if (txtAutoNumberPrefix.Text.Length < 1 || txtAutoNumberPrefix.Text.Length > 10)
            {
                MessageBox.Show("Please provide an auto number prefix between 1 and 10 characters long.",
                    "Auto Number Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (txtAutoNumberPadding.Text.SafeToInt32() < 3 ||
                txtAutoNumberPadding.Text.SafeToInt32() > 10)
            {
                MessageBox.Show("Please provide an auto number padding value between 3 and 10.", "Auto Number Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (txtAutoNumberNext.Text.SafeToInt32() < 1 || txtAutoNumberNext.Text.SafeToInt32() > int.MaxValue)
            {
                MessageBox.Show(
                    "Please provide a new auto number value greater than zero and less than a very large number.",
                    "Auto Number Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            Global.Session.SaveAutoNumberSettings(txtAutoNumberPrefix.Text, txtAutoNumberPadding.Text.SafeToInt32(),
                txtAutoNumberNext.Text.SafeToInt32());
        }

        return true;
    }

    /// <summary>
    /// Rebuilds the package's Custom, QuoteTemplate, File and Font resources from the working
    /// lists. All four types are cleared first, then templates and custom/font items are added back
    /// in list order with fresh Sort values from 0. Items flagged MarkedForDeletion are skipped.
    /// </summary>
    private void SaveResources()
    {
        Global.Package.ClearResourceType(qtPackageResource.PackageResouceType.Custom);
        Global.Package.ClearResourceType(qtPackageResource.PackageResouceType.QuoteTemplate);
        Global.Package.ClearResourceType(qtPackageResource.PackageResouceType.File);
        Global.Package.ClearResourceType(qtPackageResource.PackageResouceType.Font);

        int n = 0;
        foreach (Quoter.PackageEditor.Templates.QuoteTemplateViewModel pr in PackageTemplates.Where(pr => !pr.Resource.MarkedForDeletion))
        {
            pr.Resource.Type = qtPackageResource.PackageResouceType.QuoteTemplate;
            pr.Sort = n++;

            // Each template's text is read again from FilePath on every save. A missing or
            // unreadable file throws and stops the remaining save steps.
            using (System.IO.FileStream fs = System.IO.File.OpenRead(pr.FilePath))
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(fs);
                var templateText = sr.ReadToEnd();
                sr.Close();
                pr.Text = templateText;
            }

            // Team and user links are stored on each template before its resource is added back to
            // the package.
            pr.SaveTeams();
            pr.SaveUsers();
            Global.Package.AddResource(pr.Resource);
        }

        n = 0;
        foreach (qtPackageResource pr in PackageResources.Where(pr => !pr.MarkedForDeletion))
        {
            // Everything in the resource grid becomes Custom except fonts, which keep the Font
            // type set when a .ttf file was chosen.
            if (pr.Type != qtPackageResource.PackageResouceType.Font) pr.Type = qtPackageResource.PackageResouceType.Custom;
            pr.Sort = n++;
            Global.Package.AddResource(pr);
        }

        // System text values are written from the form fields, replacing what was loaded in the
        // constructor.
        Global.Package.SetResourceText("Title", qtPackageResource.PackageResouceType.System, txtWindowTitle.Text);
        Global.Package.SetResourceText("AppName", qtPackageResource.PackageResouceType.System, txtAppName.Text);
        Global.Package.SetResourceText("BackgroundOpacity", qtPackageResource.PackageResouceType.System, txtOpacity.Text);
        Global.Package.SetResourceText("StretchBackground", qtPackageResource.PackageResouceType.System,
            chkStretch.IsChecked.ToString());
        Global.Package.SetResourceText("TermsAndConditions", qtPackageResource.PackageResouceType.System,
            txtTermsAndConditions.Text);

        Global.Package.SetResourceText("CompanyName", qtPackageResource.PackageResouceType.System, txtCompanyName.Text);
        Global.Package.SetResourceText("CompanyAddress", qtPackageResource.PackageResouceType.System,
            txtCompanyAddress.Text);
        Global.Package.SetResourceText("CompanyBankDetails", qtPackageResource.PackageResouceType.System,
            txtBanking.Text);
        Global.Package.SetResourceText("RegisteredName", qtPackageResource.PackageResouceType.System,
            txtRegisteredName.Text);
        Global.Package.SetResourceText("TaxNumber", qtPackageResource.PackageResouceType.System, txtTaxNumber.Text);

        Global.Package.SetResourceNumber("DefaultTaxPercent", qtPackageResource.PackageResouceType.System,
            txtDefaultTaxPercent.Value);
        Global.Package.SetResourceNumber("DefaultOverheadValue", qtPackageResource.PackageResouceType.System,
            txtDefaultOverhead.Value);
        Global.Package.SetResourceText("OverheadValueType", qtPackageResource.PackageResouceType.System,
            comboOverheadValueType.SelectedIndex.ToString());
        Global.Package.SetResourceText("OverheadCalcBase", qtPackageResource.PackageResouceType.System,
            comboOverheadCalcBase.SelectedIndex.ToString());
        Global.Package.SetResourceText("OverheadCalcType", qtPackageResource.PackageResouceType.System,
            comboOverheadCalcType.SelectedIndex.ToString());
        
        Global.Package.SetResourceText("LeadSources", qtPackageResource.PackageResouceType.System, leadsTextBox.Text);
        Global.Package.SetResourceText("LeadRejectionReasons", qtPackageResource.PackageResouceType.System,
            leadRejectionTextBox.Text);
        Global.Package.SetResourceText("RejectionReasons", qtPackageResource.PackageResouceType.System,
            rejectionReasonsTextBox.Text);

        Global.RuntimeSettings.PricingOptions.OnceOff = checkOnceOff.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.PricingOptions.Monthly = checkMonthly.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.PricingOptions.SourceCost = checkSourceCost.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.PricingOptions.Retail = checkRecommendedRetail.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.PricingOptions.MonthlyRetail = checkMonthlyRetail.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.PricingOptions.OnceOffRetail = checkOnceOffRetail.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.PricingOptions.OnceOffCost = checkOnceOffCost.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.PricingOptions.MonthlyCost = checkMonthlyCost.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.PricingOptions.ItemCodeVisible = checkItemCode.IsChecked.GetValueOrDefault();

        // 12 × 60 = 720 minutes is passed to SafeToInt32 as its default value.
        Global.RuntimeSettings.SessionTimeoutMinutes = txtSessionTimeout.Value.SafeToInt32(12 * 60);
        // GetValueOrDefault(true) counts an indeterminate box as on. The other boxes count it as
        // off.
        Global.RuntimeSettings.ImageResolutionOptimisation = checkImageOptimisation.IsChecked.GetValueOrDefault(true);
        Global.RuntimeSettings.PricingOptions.OnceOff = checkOnceOff.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.PricingOptions.Monthly = checkMonthly.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.AutoAssignAnyClients = checkAutoAssignAnyClients.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.AutoAssignNewClients = checkAutoAssignNewClients.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.AutoAssignCreatedClients = checkAutoAssignCreatedClients.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.SeeButNotQuoteUnassignedClients = checkUnassignedClientsVisible.IsChecked.GetValueOrDefault();

        Global.RuntimeSettings.SaveConfigWorkbooks = checkSaveConfigWorkbooks.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.SeeButNotQuoteUnassignedClients = checkUnassignedClientsVisible.IsChecked.GetValueOrDefault();

        // Numeric box values are converted back to the decimal? type the runtime settings use.
        Global.RuntimeSettings.MinimumMarginPercent = minMarginTextBox.Value.SafeCultureConvertTo<decimal?>();
        Global.RuntimeSettings.MaximumMarginPercent = maxMarginTextBox.Value.SafeCultureConvertTo<decimal?>();
        Global.RuntimeSettings.MinimumMarkupPercent = minMarkupTextBox.Value.SafeCultureConvertTo<decimal?>();
        Global.RuntimeSettings.MaximumMarkupPercent = maxMarkupTextBox.Value.SafeCultureConvertTo<decimal?>();
        Global.RuntimeSettings.DefaultMarginPercent = defaultMarginTextBox.Value.SafeCultureConvertTo<decimal?>();
        Global.RuntimeSettings.DefaultMarkupPercent = defaultMarkupTextBox.Value.SafeCultureConvertTo<decimal?>();

        Global.RuntimeSettings.RejectionReasonRequired = checkRequireRejectionReason.IsChecked.GetValueOrDefault();
        Global.RuntimeSettings.LeadRejectionReasonRequired = checkRequireLeadRejectionReason.IsChecked.GetValueOrDefault();
        
        Global.RuntimeSettings.IncludeSettlementInOverheads = checkSettlementsInOverheads.IsChecked.GetValueOrDefault();

        // Applies the lower limits to the batch sizes before storing them. For example, 30
        // products is stored as 50, and 80 clients as 100.
        var productPageSize = resyncSizeProducts.Value;
        if (productPageSize < 50) productPageSize = 50;
        var resourcePageSize = resyncSizeResources.Value;
        if (resourcePageSize < 20) resourcePageSize = 20;
        var clientPageSize = resyncSizeClients.Value;
        if (clientPageSize < 100) clientPageSize = 100;
        
        Global.Package.SetResourceNumber("BatchSyncSize_products", qtPackageResource.PackageResouceType.System, productPageSize);
        Global.Package.SetResourceNumber("BatchSyncSize_clients", qtPackageResource.PackageResouceType.System, clientPageSize);
        Global.Package.SetResourceNumber("BatchSyncSize_resources", qtPackageResource.PackageResouceType.System, resourcePageSize);

        // Memo classification settings are a premium feature; only save for premium-capable sessions.
        if (Global.CurrentSecurity?.PremiumAccess ?? false)
        {
            Global.Package.SetSetting<string>("MemoReminderContractReviewSubtypes",
                textMemoTypeContractReviews.Text);
            Global.Package.SetSetting<string>("MemoMeetingSubtypes", textMemoTypeMeetings.Text);
            Global.Package.SetSetting<string>("MemoReminderFollowupSubtypes",
                textMemoTypeFollowups.Text);
            Global.Package.SetSetting<string>("MemoEmailSubtypes", textMemoTypeEmails.Text);
            Global.Package.SetSetting<string>("MemoDocumentSubtypes", textMemoTypeDocuments.Text);
            Global.Package.SetSetting<string>("MemoImageSubtypes", textMemoTypeImages.Text);
            Global.Package.SetSetting<string>("MemoNoteSubtypes", textMemoTypeNotes.Text);
            Global.Package.SetSetting<string>("MemoCallSubtypes", textMemoTypeCalls.Text);
            Global.Package.SetSetting<bool>("MemoCallSubtypeRequired",
                checkMemoTypeCallsRequired.IsChecked.GetValueOrDefault());
            Global.Package.SetSetting<bool>("MemoNoteSubtypeRequired",
                checkMemoTypeNotesRequired.IsChecked.GetValueOrDefault());
            Global.Package.SetSetting<bool>("MemoImageSubtypeRequired",
                checkMemoTypeImagesRequired.IsChecked.GetValueOrDefault());
            Global.Package.SetSetting<bool>("MemoDocumentSubtypeRequired",
                checkMemoTypeDocumentsRequired.IsChecked.GetValueOrDefault());
            Global.Package.SetSetting<bool>("MemoMeetingSubtypeRequired",
                checkMemoTypeMeetingsRequired.IsChecked.GetValueOrDefault());
            Global.Package.SetSetting<bool>("MemoReminderFollowupSubtypeRequired",
                checkMemoTypeFollowupsRequired.IsChecked.GetValueOrDefault());
            Global.Package.SetSetting<bool>("MemoEmailSubtypeRequired",
                checkMemoTypeEmailsRequired.IsChecked.GetValueOrDefault());
            Global.Package.SetSetting<bool>("MemoReminderContractReviewSubtypeRequired",
                checkMemoTypeContractsRequired.IsChecked.GetValueOrDefault());
        }

        // Runtime settings are saved here, separately from Global.Package.Save, which PerformSave
        // calls at the very end.
        Global.RuntimeSettings.Save();
    }

    /// <summary>
    /// Replaces the package's currencies with the working list, so removals, additions and order
    /// all come from m_Currencies.
    /// </summary>
    private void SaveCurrencies()
    {
        Global.Package.Currencies.Clear();
        for (int i = 0; i < m_Currencies.Count; i++)
            Global.Package.Currencies.Add(m_Currencies[i]);
    }

    /// <summary>
    /// Clears the package's mandatory fields and adds back every row of the grid, flags as edited.
    /// </summary>
    private void SaveMandatoryFields()
    {
        Global.Package.MandatoryFields.Clear();
        var fieldList = radgridMandatoryFields.ItemsSource as List<qtPackageMandatoryField>;
        foreach (var field in fieldList)
        {
            Global.Package.MandatoryFields.AddField(field);
        }
    }

    /// <summary>
    /// Writes the letter headers back into the package map. A blank name, or one still equal to its
    /// letter, removes the entry, so row "D" named "D" is left out of the map and row "C" named
    /// "Cost" is stored.
    /// </summary>
    private void SaveCurrentVsProposed()
    {
        var headerMap = Global.Package.GetColumnHeaderMap();

        var fieldList = gridExistingVsProposed.ItemsSource as IEnumerable<qtColumnHeaderEntry>;
        foreach (var item in fieldList)
        {
            if (string.IsNullOrWhiteSpace(item.Name) || item.Name == item.Key)
            {
                headerMap.HeaderMap.Remove(item.Key);
            }
            else
            {
                headerMap.HeaderMap[item.Key] = item.Name;
            }
        }

        Global.Package.SaveColumnHeaderMap();
    }

    /// <summary>
    /// Runs only after the Payment Options tab was visited. A failed validation throws with the
    /// view model's message. Otherwise options with an ID are copied onto their package
    /// counterparts, options with ID 0 are appended, and package options whose ID is missing from
    /// the view model are removed and queued for deletion.
    /// </summary>
    private void SavePaymentOptions()
    {
        // Check changes have been made to the Payment Options tab:
        if (m_bPaymentOptionsChanged)
        {
            // Validate before saving
            if (!payOptionViewModel.Validate())
            {
                throw new Exception(payOptionViewModel.ValidationMessage);
            }
            
            // Save the view model:
            payOptionViewModel.Save();

            // Update the Package with changes in the view model:
            foreach (var payOption in payOptionViewModel.GetPaymentOptions())
            {
                payOption.UseFactorTable = true; // this is now used as an identifier for the type of PaymentOption object.

                if (payOption.idPaymentOption != 0) // i.e. the new PaymentOption object is an edit of an existing PaymentOption
                {
                    // Find the PaymentOption object stored in the Global package that corresponds to the edited object:
                    var existingPaymentOption =
                        Global.Package.PaymentOptions.SingleOrDefault(p => p.idPaymentOption == payOption.idPaymentOption);

                    // Copy the property values from the new PaymentOption object to the existing object:
                    if (existingPaymentOption != null)
                    {
                        payOption.CopyProperties(existingPaymentOption, false);
                    }
                }
                else // i.e. the new PaymentOption object has not existed previously
                {
                    // Add it to the Global package:
                    Global.Package.PaymentOptions.Add(payOption);
                }
            }

            // Check if any payment options were removed:
            foreach (var existingOption in Global.Package.PaymentOptions.ToList())
            {
                // The package list is copied with ToList because Remove runs inside the loop. An
                // option just added with ID 0 matches view-model options that also have ID 0, so
                // it is not removed.
                if (!payOptionViewModel.GetPaymentOptions().Any(p => p.idPaymentOption == existingOption.idPaymentOption))
                {
                    // The existingOption has been deleted: remove it from the Global package:
                    Global.Package.PaymentOptions.Remove(existingOption);
                    m_deletionList.Add(existingOption);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Shows a wait cursor and runs the save on a thread-pool thread. PerformSave sends every
    /// control access to the dispatcher and resets the cursor.
    /// </summary>
    private void btnSave_Click(object sender, RoutedEventArgs e)
    {
        this.Cursor = Cursors.Wait;

        Task.Run(PerformSave);
    }

    /// <summary>
    /// Order: auto-number settings; deal stages and tags when premium; field validation; then every
    /// write to Global.Package followed by Global.Package.Save; then the window closes. Each early
    /// return or exception leaves the window open, and the finally block resets the cursor in every
    /// case.
    /// </summary>
    private async Task PerformSave()
    {
        try
        {
            // Runs on the UI thread because SaveAutoNumberSettings reads text boxes and may show a
            // message box.
            var autoNumberSaved = Application.Current.Dispatcher.Invoke(() =>
            {
                return SaveAutoNumberSettings();
            });
            if (!autoNumberSaved)
                // Do not save anything if the user changes auto number settings but then they are not validated.
                return;

            if (Global.CurrentSecurity.PremiumAccess)
            {
                // NOTE if package data is saved separately to configuration data (e.g. if offline) this does not belong here.
                StageSetupViewModel dealStagesVM = await Application.Current.Dispatcher.InvokeAsync(() => dealStagesControl.DataContext as StageSetupViewModel); // calls to control must be done on the control's thread
                // On a stage or tag failure the matching tab is selected and the save stops.
                // Auto-number settings saved just before stay saved.
                if (!dealStagesVM.ValidateForSave())
                {
                    Application.Current.Dispatcher.Invoke(() => dealStagesTab.IsSelected = true);
                    return;
                }
                else if (!await dealStagesVM.SaveStages())
                {
                    Application.Current.Dispatcher.Invoke(() => dealStagesTab.IsSelected = true);
                    return;
                }

                // The tags view model is taken from the control's resource named "VM", not from
                // its DataContext.
                Quoter.Tags.TagSetupControlViewModel tagsVm = await Application.Current.Dispatcher.InvokeAsync(() => tagsSetupControl.Resources["VM"] as Quoter.Tags.TagSetupControlViewModel);
                if (!await tagsVm.Save())
                {
                    Application.Current.Dispatcher.Invoke(() => tagsTab.IsSelected = true);
                    return;
                }

                // Tags: Invalidate Cached List
                var tagCache = new TagCache();
                // Clears the shared tag cache so later tag lookups load the settings just saved.
                tagCache.Clear();
            }

            // Validation and all package writes run as one UI-thread operation, because they read
            // controls and change collections bound to the grids.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Validate input.
                // Session Timeout
                var sessionTimeoutMinutes = 0;
                // Text that is not an integer skips the range check. The stored value then comes
                // from txtSessionTimeout.Value in SaveResources.
                if (int.TryParse(txtSessionTimeout.Text, out sessionTimeoutMinutes))
                {
                    if (sessionTimeoutMinutes < MinSessionTimeoutMinutes ||
                        sessionTimeoutMinutes > MaxSessionTimeoutMinutes)
                    {
                        Application.Current.Dispatcher.Invoke(() => otherSettingsTab.IsSelected = true);
                        throw new Exception(
                            $"Please provide a session timeout value between {MinSessionTimeoutMinutes} minutes and {MaxSessionTimeoutMinutes} minutes.");
                    }
                }

                // Each check throws with a message and shows the settings tab. An empty box holds
                // null, and a lifted comparison with null is false, so empty boxes skip the
                // checks. For example, min 10, default 25, max 40 passes, while default 50 fails
                // as greater than the maximum.
                if (defaultMarginTextBox.Value >= 100)
                {
                    Application.Current.Dispatcher.Invoke(() => otherSettingsTab.IsSelected = true);
                    throw new Exception("Default margin must be less than 100.");
                }
                else if (minMarginTextBox.Value > maxMarginTextBox.Value)
                {
                    Application.Current.Dispatcher.Invoke(() => otherSettingsTab.IsSelected = true);
                    throw new Exception("Minimum margin must be less than maximum margin.");
                }
                else if (defaultMarginTextBox.Value > maxMarginTextBox.Value)
                {
                    Application.Current.Dispatcher.Invoke(() => otherSettingsTab.IsSelected = true);
                    throw new Exception("Default margin must be less than maximum margin.");
                }
                else if (defaultMarginTextBox.Value < minMarginTextBox.Value)
                {
                    Application.Current.Dispatcher.Invoke(() => otherSettingsTab.IsSelected = true);
                    throw new Exception("Default margin must be greater than minimum margin.");
                }
                else if (defaultMarkupTextBox.Value < 0)
                {
                    Application.Current.Dispatcher.Invoke(() => otherSettingsTab.IsSelected = true);
                    throw new Exception("Default markup must be greater than or equal to zero.");
                }


                // Save all the payment options updated via the Payment Options tab:
                SavePaymentOptions();

                // Each area box is saved as its own type, adding new names and removing missing
                // ones.
                SaveAreas(txtCountries.Text, PackageAreaType.Country);
                SaveAreas(txtRegions.Text, PackageAreaType.Region);
                SaveAreas(txtAreas.Text, PackageAreaType.Area);
                SaveAreas(txtSectors.Text, PackageAreaType.Sector);
                SaveResources();
                SaveCurrencies();
                SaveMandatoryFields();
                SaveCurrentVsProposed();

                // Defaults are normalised for every custom field, not only those whose type
                // changed in a combo, so the package never stores a default that does not match
                // its field type.
                foreach (var field in Global.Package.CustomFields)
                {
                    NormaliseCustomFieldDefaultForType(field);
                }

                // The deletion list is handed over only after the save steps that add to it
                // (payment options, areas) have run.
                Global.Package.AddRecordsForDeletion(m_deletionList);

                Global.Package.SortResources();

                Global.Package.Save();
            });

            // Closing with DialogResult true reports a completed save to the caller.
            Application.Current.Dispatcher.Invoke(() =>
            {
                DialogResult = true;
                this.Close();
            });
        }
        catch (Exception ex)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                MessageBox.Show("Unable to save: " + ex.Message);
            });
        }
        finally
        {
            // Runs after success, early return or error, so the wait cursor set in btnSave_Click
            // is always replaced.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Cursor = Cursors.Arrow;
            });
        }
    }

    /// <summary>
    /// Splits the text on CRLF, dropping empty lines. Whitespace-only lines are kept as names.
    /// Areas of type t whose name is no longer listed are removed and queued. Listed names with no
    /// matching area are added as dirty records. For example, existing North and South with text
    /// "North\r\nEast" removes South and adds East. Names are compared with case sensitivity, and a
    /// repeated name is only added once.
    /// </summary>
    private void SaveAreas(string sAreas, PackageAreaType t)
    {
        string[] areaNames = sAreas.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

        // Check for removed areas.
        var groupAreas = Global.Package.Areas.Where(a => a.AreaType == t).ToList();
        foreach (var area in groupAreas)
        {
            if (!areaNames.Contains(area.AreaName))
            {
                m_deletionList.Add(area);
                Global.Package.Areas.Remove(area);
            }
        }

        // Add new areas.
        foreach (string name in areaNames)
        {
            qtPackageArea existingArea = Global.Package.Areas.FirstOrDefault(a => a.AreaType == t && a.AreaName == name);
            if (existingArea == null)
                Global.Package.Areas.Add(new qtPackageArea(name, t) { IsDirty = true });
        }
    }

    /// <summary>
    /// Puts back removed styles and fixed properties and takes out added ones, because those grids
    /// edit the package collections directly. The working lists are simply dropped with the window.
    /// Restored items are appended at the end, not at their former index.
    /// </summary>
    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        //Restore Styles
        if (m_StylesRemoved != null)
        {
            foreach (qtProductStyle style in m_StylesRemoved)
            {
                Global.Package.ProductStyles.Add(style);
            }
        }

        if (m_StylesAdded != null)
        {
            foreach (qtProductStyle style in m_StylesAdded)
            {
                Global.Package.ProductStyles.Remove(style);
            }
        }

        foreach (qtProductFixedProperty property in m_fixedPropertiesAdded)
        {
            Global.Package.ProductFixedProperties.Remove(property);
        }

        foreach (qtProductFixedProperty property in m_fixedPropertiesRemoved)
        {
            Global.Package.ProductFixedProperties.Add(property);
        }

        this.Close();
    }

    /// <summary>
    /// Stores a null background image and clears the preview at once, outside the Save step.
    /// </summary>
    private void btnNoBackground_Click(object sender, RoutedEventArgs e)
    {
        Global.Package.SetResourceImage("BackgroundImage", qtPackageResource.PackageResouceType.System, null);
        imgBackground.Source = null;
    }

    #region Payment Options

    /// <summary>
    /// Appends straight to Global.Package.PaymentOptions, not to the view model the Payment Options
    /// tab edits.
    /// </summary>
    private void btnAddPaymentOption_Click(object sender, RoutedEventArgs e)
    {
        Global.Package.PaymentOptions.Add(new PaymentOption("new option"));
    }

    /// <summary>
    /// After confirmation, the option is removed from the package list and queued for deletion.
    /// </summary>
    private void btnRemovePaymentOption_Click(object sender, RoutedEventArgs e)
    {
        var option = sender.ObjectFromSource<PaymentOption, Button>();
        if (option != null)
        {
            if (MessageBox.Show("Are you sure you want to remove " + option.Name + "?", "Confirmation", MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Global.Package.PaymentOptions.Remove(option);
                m_deletionList.Add(option);
            }
        }
    }

    private void btnAddCalcItem_Click(object sender, RoutedEventArgs e)
    {
        var option = sender.ObjectFromSource<PaymentOption, Button>();
        if (option != null)
        {
        }
    }

    /// <summary>
    /// Same pattern as the background image, for the CompanyLogo system resource, with the picker
    /// limited to common image types.
    /// </summary>
    private void companyLogo_Click(object sender, RoutedEventArgs e)
    {
        var dlgPicker = new Microsoft.Win32.OpenFileDialog();
        dlgPicker.Filter = "Image Files|*.jpg;*.jpeg;*.bmp;*.ico;*.png";
        if (dlgPicker.ShowDialog() == true)
        {
            try
            {
                companyLogo_Image.Source = Extensions.MyExtensions.TrySafeCreateBitmapImage(new Uri(dlgPicker.FileName));

                qtPackageResource res = Global.Package.GetResource("CompanyLogo", qtPackageResource.PackageResouceType.System);
                if (res == null)
                {
                    res = new qtPackageResource(qtPackageResource.PackageResouceType.System, "CompanyLogo");
                    Global.Package.AddResource(res);
                }

                res.Image = Extensions.MyExtensions.TrySafeCreateBitmapImage(new Uri(dlgPicker.FileName));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }

    /// <summary>
    /// Clears the logo preview and stores a null CompanyLogo image at once.
    /// </summary>
    private void noLogo_Click(object sender, RoutedEventArgs e)
    {
        companyLogo_Image.Source = null;
        Global.Package.SetResourceImage("CompanyLogo", qtPackageResource.PackageResouceType.System, default);
    }

    /// <summary>
    /// Any edit to the auto-number fields makes SaveAutoNumberSettings validate and store them.
    /// </summary>
    private void txtAutoNumberSettings_TextChanged(object sender, TextChangedEventArgs e)
    {
        m_bAutoNumberSettingsChanged = true;
    }

    #endregion

    #region Custom Fields

    /// <summary>
    /// New fields start as Text fields for quotes and are added straight to the package's live
    /// collection.
    /// </summary>
    private void btnAddCustomField_Click(object sender, RoutedEventArgs e)
    {
        var res = new CustomField { Name = "New Field", FieldType = CustomFieldTypeEnum.Text, AppliesTo = CustomFieldAppliesToEnum.Quote };
        Global.Package.AddCustomField(res);
    }

    /// <summary>
    /// Also tracked in m_fixedPropertiesAdded so Cancel can take it out again.
    /// </summary>
    private void btnAddFixedProperty_Click(object sender, RoutedEventArgs e)
    {
        var res = new qtProductFixedProperty { Name = "New Fixed Property" };

        Global.Package.ProductFixedProperties.Add(res);
        m_fixedPropertiesAdded.Add(res);
    }

    #endregion

    #region Product styles

    /// <summary>
    /// The list is created on first use. Cancel removes every style listed here.
    /// </summary>
    private void btnAddProductStyle_Click(object sender, RoutedEventArgs e)
    {
        var res = new qtProductStyle { Name = "New Style" };

        if (m_StylesAdded == null)
            m_StylesAdded = new List<qtProductStyle>();
        m_StylesAdded.Add(res);

        Global.Package.ProductStyles.Add(res);
    }

    /// <summary>
    /// Labels are reset only when the chosen base differs from the stored one. When
    /// comboBaseProductStyle_Loaded sets the current value, the values match and the user's labels
    /// survive. Units clears all three labels, Area sets Width and Height, and Volume adds Depth.
    /// </summary>
    private void comboBaseProductStyleSelection_Changed(object sender, SelectionChangedEventArgs e)
    {
        // Update the labels based on the Billing Field Names
        var comboItem = sender as System.Windows.Controls.ComboBox;
        var productStyle = comboItem.DataContext as qtProductStyle;

        if (productStyle != null)
        {
            var style = (ProductStyleEnum)e.AddedItems[0];
            if (productStyle.BaseStyle != style)
            {
                // Only reset if the base has been changed
                switch (style)
                {
                    case ProductStyleEnum.Units:
                        productStyle.XLabel = "";
                        productStyle.YLabel = "";
                        productStyle.ZLabel = "";
                        break;
                    case ProductStyleEnum.Area:
                        productStyle.XLabel = "Width";
                        productStyle.YLabel = "Height";
                        productStyle.ZLabel = "";
                        break;
                    case ProductStyleEnum.Volume:
                        productStyle.XLabel = "Width";
                        productStyle.YLabel = "Height";
                        productStyle.ZLabel = "Depth";
                        break;
                }

                productStyle.BaseStyle = style;
            }
        }
    }

    /// <summary>
    /// Shows the stored type. The SelectionChanged this raises carries the same value, so
    /// comboCustomFieldType_SelectionChanged changes nothing.
    /// </summary>
    private void comboCustomFieldType_Loaded(object sender, RoutedEventArgs e)
    {
        var comboItem = sender as System.Windows.Controls.ComboBox;

        var customField = comboItem.DataContext as CustomField;
        if (customField != null)
        {
            comboItem.SelectedItem = customField.FieldType;
        }
    }

    private void comboCustomFieldAppliesTo_Loaded(object sender, RoutedEventArgs e)
    {
        var comboItem = sender as System.Windows.Controls.ComboBox;

        var customField = comboItem.DataContext as CustomField;
        if (customField != null)
        {
            comboItem.SelectedItem = customField.AppliesTo;
        }
    }

    /// <summary>
    /// Writes the chosen target straight onto the field in the package's live collection.
    /// </summary>
    private void comboCustomFieldAppliesTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var comboItem = sender as System.Windows.Controls.ComboBox;

        var customField = comboItem.DataContext as CustomField;
        if (customField != null)
        {
            customField.AppliesTo = (CustomFieldAppliesToEnum)e.AddedItems[0];
        }
    }

    /// <summary>
    /// A real type change updates the field and then normalises its default so it fits the new
    /// type.
    /// </summary>
    private void comboCustomFieldType_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var comboItem = sender as System.Windows.Controls.ComboBox;

        var customField = comboItem.DataContext as CustomField;
        if (customField != null && e.AddedItems.Count > 0)
        {
            var selectedType = (CustomFieldTypeEnum)e.AddedItems[0];
            if (customField.FieldType != selectedType)
            {
                customField.FieldType = selectedType;
                NormaliseCustomFieldDefaultForType(customField);
            }
        }
    }

    /// <summary>
    /// Numeric fields drop a non-empty default that has no numeric value and get 2 decimals if none
    /// are set. Check fields store their boolean default as "True" or "False". Date, time and
    /// date-time fields keep only a blank, "now" or "today" default; for example "12/05" becomes
    /// null. Other types are left as they are.
    /// </summary>
    private static void NormaliseCustomFieldDefaultForType(CustomField field)
    {
        switch (field.FieldType)
        {
            case CustomFieldTypeEnum.Numeric:
                if (!string.IsNullOrWhiteSpace(field.Default) && !field.DefaultNumericValue.HasValue)
                    field.Default = null;
                field.Decimals ??= 2;
                break;
            case CustomFieldTypeEnum.Check:
                field.Default = field.DefaultBooleanValue ? bool.TrueString : bool.FalseString;
                break;
            case CustomFieldTypeEnum.DateTime:
            case CustomFieldTypeEnum.Date:
            case CustomFieldTypeEnum.Time:
                if (!IsRelativeDateDefault(field.Default))
                    field.Default = null;
                break;
        }
    }

    /// <summary>
    /// A blank value counts as acceptable, so NormaliseCustomFieldDefaultForType leaves blank date
    /// defaults unchanged. "Now" and "TODAY" also match, because the comparison ignores case.
    /// </summary>
    private static bool IsRelativeDateDefault(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return true;

        return value.Equals("now", StringComparison.OrdinalIgnoreCase) ||
               value.Equals("today", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Removes the field from the package's live collection and queues it for deletion.
    /// </summary>
    private void btnRemoveCustomField_Click(object sender, RoutedEventArgs e)
    {
        // remove resource marked for deletion from the grid
        var comboItem = sender as System.Windows.Controls.Button;

        var customField = comboItem.DataContext as CustomField;
        if (customField != null)
        {
            Global.Package.CustomFields.Remove(customField);
            m_deletionList.Add(customField);
        }
    }

    /// <summary>
    /// Moves the property up one place, then sets each Sort to its new index. For example, the item
    /// at index 2 moves to index 1, and the item that was there gets Sort 2. The first item does
    /// not move.
    /// </summary>
    private void btnFixedPropertyUp_Click(object sender, RoutedEventArgs e)
    {
        var comboItem = sender as System.Windows.Controls.Button;

        var property = comboItem.DataContext as qtProductFixedProperty;
        if (property != null)
        {
            int i = Global.Package.ProductFixedProperties.IndexOf(property);
            if (i > 0)
            {
                Global.Package.ProductFixedProperties.Move(i, i - 1);
                foreach (var item in Global.Package.ProductFixedProperties)
                {
                    item.Sort = Global.Package.ProductFixedProperties.IndexOf(item);
                }
            }
        }
    }

    /// <summary>
    /// The property is queued for deletion and tracked so that Cancel can add it back.
    /// </summary>
    private void btnRemoveFixedProperty_Click(object sender, RoutedEventArgs e)
    {
        // remove resource marked for deletion from the grid
        var comboItem = sender as System.Windows.Controls.Button;

        var property = comboItem.DataContext as qtProductFixedProperty;
        if (property != null)
        {
            Global.Package.ProductFixedProperties.Remove(property);
            m_deletionList.Add(property);
            m_fixedPropertiesRemoved.Add(property);
        }
    }

    /// <summary>
    /// Moves the field up one place in the collection. The first field does not move.
    /// </summary>
    private void btnCustomFieldUp_Click(object sender, RoutedEventArgs e)
    {
        var comboItem = sender as System.Windows.Controls.Button;

        var customField = comboItem.DataContext as CustomField;
        if (customField != null)
        {
            int i = Global.Package.CustomFields.IndexOf(customField);
            if (i > 0)
                Global.Package.CustomFields.Move(i, i - 1);
        }
    }

    /// <summary>
    /// Shows the stored base style. The selection change this raises matches BaseStyle, so the
    /// labels are kept.
    /// </summary>
    private void comboBaseProductStyle_Loaded(object sender, RoutedEventArgs e)
    {
        //Pick the BaseStyle Value
        var comboItem = sender as System.Windows.Controls.ComboBox;

        var productStyle = comboItem.DataContext as qtProductStyle;
        if (productStyle != null)
        {
            comboItem.SelectedItem = productStyle.BaseStyle;
        }
    }

    /// <summary>
    /// The default style cannot be removed. For any other style, after confirmation it is tracked
    /// for Cancel, queued for deletion and removed from the package.
    /// </summary>
    private void btnRemoveProductStyle_Click(object sender, RoutedEventArgs e)
    {
        var comboItem = sender as System.Windows.Controls.Button;
        var productStyle = comboItem.DataContext as qtProductStyle;

        if (productStyle != null)
        {
            if (productStyle.DefaultStyle)
            {
                MessageBox.Show("This is the default product style and cannot be removed.", "Default Style", MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                if (MessageBox.Show("Are you sure you want to remove the product style " + productStyle.Name +
                        "?\nWARNING: Removing a style will revert any products using this style back to the default style. This cannot be undone.",
                        "Remove Style", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    return;
                }

                if (m_StylesRemoved == null)
                    m_StylesRemoved = new List<qtProductStyle>();

                m_StylesRemoved.Add(productStyle);
                m_deletionList.Add(productStyle);

                Global.Package.ProductStyles.Remove(productStyle);
            }
        }
    }

    #endregion

    #region Currencies

    private void chkBaseCurrency_Uncheck(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Clears IsBase on every other currency, so checking one box leaves a single base currency in
    /// the working list.
    /// </summary>
    private void chkBaseCurrency_Check(object sender, RoutedEventArgs e)
    {
        qtCurrency? currency = sender.GetDataContextObject<qtCurrency>();
        if (currency != null)
        {
            foreach (qtCurrency cur in m_Currencies)
            {
                if (cur != currency)
                    cur.IsBase = false;
            }
        }
    }

    /// <summary>
    /// Removing the base currency needs confirmation. The first other currency in list order then
    /// becomes the base. If it is the only currency, no base remains.
    /// </summary>
    private void btnRemoveCurrency_Click(object sender, RoutedEventArgs e)
    {
        qtCurrency? currency = sender.GetDataContextObject<qtCurrency>();
        if (currency != null)
        {
            // See if this is the base
            if (currency.IsBase)
            {
                if (MessageBox.Show(
                        "This is the base currency. Are you sure you want to remove this one? You will need to choose a new base and adjust the factors of the other currencies.",
                        "Remove Currency", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                // Find another base
                foreach (qtCurrency cur in m_Currencies)
                {
                    if (cur != currency)
                    {
                        cur.IsBase = true;
                        break;
                    }
                }
            }

            m_Currencies.Remove(currency);
            m_deletionList.Add(currency);
        }
    }

    /// <summary>
    /// A new currency is added to the working list only and reaches the package in SaveCurrencies.
    /// </summary>
    private void btnAddCurrency_Click(object sender, RoutedEventArgs e)
    {
        m_Currencies.Add(new qtCurrency());
    }

    #endregion

    #region PaymentOptions Copy/Paste

    /// <summary>
    /// Makes the right-clicked cell the only selected and current cell so the menu's commands act
    /// on it. Any failure is dropped.
    /// </summary>
    private void GridContextMenu_Opened(object sender, RoutedEventArgs e)
    {
        try
        {
            var menu = (RadContextMenu)sender;
            // get the clicked cell, using the GetClickedElement<T>() extension method
            GridViewCell cell = menu.GetClickedElement<GridViewCell>();

            if (cell != null)
            {
                this.gridPaymentOptions.SelectedCells.Clear();
                cell.IsCurrent = true;
                cell.IsSelected = true;
                this.gridPaymentOptions.SelectedCells.Add(new GridViewCellInfo(cell));
            }
        }
        catch (Exception)
        {
        }
    }

    private void gridPaymentOptions_Pasted(object sender, RadRoutedEventArgs args)
    {
    }

    // fix to enable pasting from excel to the grid
    private void gridPaymentOptions_PastingCellClipboardContent(object sender, GridViewCellClipboardEventArgs args)
    {
        // Reads the column's binding path. A path such as "Levels[3]" is split into the property
        // "Levels" and the index 3. A FactorLevels value gets the pasted number at that index, and
        // only if it converts to double. Any other column is written through a temporary TextBox
        // bound two-way to the same path, so the binding converts the pasted text just as editing
        // the cell would.
        GridViewCellInfo cellInfo = args.Cell;
        object pastedText = args.Value;

        // Read-only columns ignore the paste.
        if (cellInfo.Column.IsReadOnly)
        {
            return;
        }

        Binding binding = (cellInfo.Column as GridViewDataColumn)?.DataMemberBinding;
        if (binding != null)
        {
            var bindpath = binding.Path;
            string propertyName  = bindpath.Path;
            int index = -1;
            if (propertyName.IndexOf('[') != -1)
            {
                index = int.Parse(propertyName.Substring (propertyName.IndexOf('[')).Replace ("[", "").Replace ("]", ""));
                propertyName = propertyName.Substring(0, propertyName.IndexOf('['));                    
            }
                
            PropertyInfo propInfo = cellInfo.Item.GetType().GetProperty(propertyName);
            var item = propInfo?.GetValue(cellInfo.Item);
                
            if (item is FactorLevels factorLevels)
            {
                if (args.Value.IsConvertibleTo<double>())
                    factorLevels[index] = args.Value.As<double>().OrDefault();
            }
            else
            {
                // Only a realised row has a container here, and its cells must hold the pasted
                // cell's column; a virtualised row uses the pasted cell's own column.
                GridViewRow row = this.gridPaymentOptions.ItemContainerGenerator.ContainerFromItem(cellInfo.Item) as GridViewRow;
                if (row == null || row.Cells.Any(cell => cell.Column == cellInfo.Column))
                {
                    TextBox textBox = new TextBox();
                    textBox.SetBinding(TextBox.TextProperty,
                        new Binding(bindpath.Path) { Mode = BindingMode.TwoWay });
                    textBox.DataContext = cellInfo.Item;
                    textBox?.Text = $"{args.Value}";
                    textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Only the column whose header text is "Team" gets focus moved into its editor as editing
    /// starts.
    /// </summary>
    private void OnPaymentOptionGrid_PreparedCellForEdit(object sender, GridViewPreparingCellForEditEventArgs e)
    {
        bool handled = e?.Column?.Header?.ToString() == "Team";
        if (handled)
        {
            e.EditingElement.Focus();
        }
    }

    #region Custom/Font Import/Export

    /// <summary>
    /// Writes the ticked resources to a file as indented JSON. If none are ticked, a warning is
    /// shown and nothing is written. The count in the message is taken after writing.
    /// </summary>
    private void btnCopyCustom_Click(object sender, RoutedEventArgs e)
    {
        if (!PackageResources.Any(r => r.Selected))
        {
            MessageBox.Show("No resources selected.", "Select Some Resources", MessageBoxButton.OK,
                MessageBoxImage.Warning);
            return;
        }

        try
        {
            var dlgSaver = new Microsoft.Win32.SaveFileDialog();
            dlgSaver.Title = "Save Transfer File As";
            dlgSaver.AddExtension = true;
            dlgSaver.DefaultExt = ".QTF";
            dlgSaver.Filter = "SytaBex Transfer File|*.qtf";
            if (dlgSaver.ShowDialog() == true)
            {
                // FileMode.Create overwrites any existing file with that name.
                using (var fs = new System.IO.FileStream(dlgSaver.FileName, System.IO.FileMode.Create,
                           System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read))
                using (var sw = new System.IO.StreamWriter(fs))
                {
                    var serializer = new JsonSerializer() { Formatting = Formatting.Indented };
                    serializer.Serialize(sw, PackageResources.Where(r => r.Selected));
                }

                MessageBox.Show($"{PackageResources.Count(r => r.Selected)} resources exported to {dlgSaver.FileName} successfully.", "Exported", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show("Unable to export to file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Reads a JSON array of resources. If any imported name matches a resource in the grid, the
    /// user must confirm first. Matching resources are dropped from the working list and the
    /// imports are added with their IDs set to 0 and marked dirty, so they are stored as new
    /// records when SaveResources rebuilds the Custom and Font sets.
    /// </summary>
    private void btnPasteCustom_Click(object sender, RoutedEventArgs e)
    {
        var dlgOpen = new Microsoft.Win32.OpenFileDialog();
        dlgOpen.Filter = "SytaBex Transfer Files (.qtf)|*.qtf";
        if (dlgOpen.ShowDialog() == true)
        {
            try
            {
                using (var file = System.IO.File.OpenText(dlgOpen.FileName))
                {
                    var serializer = new JsonSerializer();
                    var resources = (qtPackageResource[])serializer.Deserialize(file, typeof(qtPackageResource[]));

                    if (resources.Any(r => PackageResources.Any(pr => pr.Name == r.Name)))
                    {
                        var result = MessageBox.Show("Importing will override some resource which share the same name. Continue?", "Override Resources", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                        if (result != MessageBoxResult.OK)
                            return;
                    }

                    foreach (var resource in resources)
                    {
                        // Remove existing records which would be overridden by the import.
                        var existingResource = PackageResources.FirstOrDefault(r => r.Name == resource.Name);
                        if (existingResource != null)
                            PackageResources.Remove(existingResource);

                        // Reset the database id values.
                        resource.ID = 0;
                        resource.idResource = 0;
                        resource.IsDirty = true;

                        PackageResources.Add(resource);
                    }

                    MessageBox.Show($"{resources.Count()} resources imported from {dlgOpen.FileName} successfully.", "Imported", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to import from file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    #endregion

    /// <summary>
    /// Opening the Payment Options tab is taken as a possible edit, so SavePaymentOptions will
    /// validate and merge the tab's options.
    /// </summary>
    private void RadTabControl_SelectionChanged(object sender, RadSelectionChangedEventArgs e)
    {
        if (e.AddedItems.Contains(tabPaymentOptions))
            this.m_bPaymentOptionsChanged = true;
    }

    /// <summary>
    /// Loaded can fire more than once, so the ClassName grouping is added only if it is not there
    /// yet.
    /// </summary>
    private void radgridMandatoryFields_Loaded(object sender, RoutedEventArgs e)
    {
        var grid = sender as RadGridView;

        // Only add the class grouping if it is not already present
        var foundClassGroup = grid.GroupDescriptors.Any(gd => (gd as GroupDescriptor)?.Member == "ClassName");
        if (!foundClassGroup)
        {
            grid.GroupDescriptors.Add(new GroupDescriptor()
                { Member = "ClassName", DisplayContent = "Group" });
            grid.AutoExpandGroups = true;
        }
    }

    /// <summary>
    /// A markup above zero clears the margin, and the margin handler does the reverse. For example,
    /// entering 15 markup empties the margin box, while 0 or an empty value leaves the other box as
    /// it is.
    /// </summary>
    private void defaultMarkupTextBox_TextChanged(object sender, RadRoutedEventArgs e)
    {
        // Margin and markup are complementary pricing controls; the user can edit either
        // but not both.
        if (defaultMarkupTextBox.Value is { } value && value > 0)
            defaultMarginTextBox.Value = null;
    }

    private void defaultMarginTextBox_TextChanged(object sender, RadRoutedEventArgs e)
    {
        if (defaultMarginTextBox.Value is { } value && value > 0)
            defaultMarkupTextBox.Value = null;
    }
}
