/*
 * Holds the quoting client's application-wide state as static members: the loaded package and
 * user, the current quote session, the product list, the price list being edited, and folder paths
 * under the user data folder. Static field initializers run in declaration order, so AppData is
 * worked out before the temp, package and offline folders built from it. The newest valid package
 * file is then picked for the session's company. Assigning EditPriceList pushes edit prices onto
 * every product record before raising EditPriceListChanged. The LINQ helpers walk products
 * recursively through each product's Children collection.
 */
using SytaBex.Models;
using DataObjects;
using Quoter.Database;
using Quoter.LiveQuoteCalc;
using Quoter.OfflineMode;
using Quoter.Security;
using Quoter.UtilityClasses;
using Quoter.Extensions;
using Quoter.Services;
using System.Collections.ObjectModel;
using System.Windows;
using SytaBex.ClientAPI;
using Unity;

using Quoter.Leads;

namespace Quoter;

public static class Global
{

    public const int IdleResyncTime = 240; // 240 mins = 4 hours
    public const int IdleResyncCheckInterval = 240; // 240 mins = 4 hours for resynch

    internal static UtilityClasses.CustomURLProtocol.CustomProtocolAction CustomProtocolAction;

    #region Globals

    public static DocumentManager DocManager = new DocumentManager();

    internal static dbProducts ProductsDatabase = new dbProducts();

    internal static Integration.IntegrationManager IntegrationManager = new Integration.IntegrationManager();

    #region Package

    public static qtPackage Package = new qtPackage();
    public static qtUser User = new qtUser();

    #endregion

    internal static QuoteSession Session = new QuoteSession();
    
    internal static InternalClipboard InternalClipboard = new InternalClipboard();

    internal static Telerik.Windows.Controls.RadWindow TheMainWindow = null;
    internal static Tutor.TutorFrame MainTutorFrame = null;

    internal static bool CompanyLicenseExpired = false;

    /// <summary>
    /// Must stay above the folder fields that follow, because static initializers run top to
    /// bottom; if it were still null, Path.Combine in the Create methods would throw
    /// ArgumentNullException during type initialization.
    /// </summary>
    internal static string AppData = CreateUserData();

    internal static string QuoteTempFolder = CreateQuoteTempFolder();
    internal static string RootPackagePath = CreatePackagePath();
    /// <summary>
    /// Evaluated during type initialization, so it relies on Session, ProductsDatabase and
    /// RootPackagePath already being created above it, and it reflects the session's company ID at
    /// that moment.
    /// </summary>
    internal static string LatestPackageFile = GetLatestPackageFile();

    internal static string OfflineModePath = CreateOfflineModePath();
    internal static Manager OfflineManager = new Manager();

    internal static SecurityObject CurrentSecurity = null;

    #endregion

    public static qtProductList ProductList
    {
        get;
        set;
    }

    internal static int? TeamID = null;

    public static bool UsesOnceOff = false;
    public static SytaBex.ClientAPI.Client APIClient { get; set; }
    public static UnityContainer Container { get; set; }

    #region EditPricing

    private static qtPriceList _editPricelist;

    /// <summary>
    /// Assigning raises the change notification every time, even when the same list is assigned
    /// again, so every product's PriceToEdit is recomputed on each set.
    /// </summary>
    public static qtPriceList EditPriceList
    {
        set
        {
            _editPricelist = value;
            RaiseEditPriceListChanged();
            return;
        }
        get
        {
            return _editPricelist;
        }
    }

    #endregion

    #region Time

    internal static DateTime LastUserActivity = DateTime.Now;

    #endregion


    #region Folders

    #region Quote Folders

    /// <summary>
    /// Recomputed on every read, and the folder is created if it does not yet exist, so callers can
    /// write into it straight away.
    /// </summary>
    internal static string TemplateFolder
    {
        get
        {
            return CreateTemplatePath();
        }
    }

    /// <summary>
    /// Only builds the path; unlike the template folder, reading it does not create the directory.
    /// </summary>
    internal static string ConfigWorkbookPath
    {
        get
        {
            return Path.Combine(PackagePath, "ConfigWorkbooks");
        }
    }

    internal static string PackagePath
    {
        get
        {
            // A non-empty UniqueCompanyID takes priority; otherwise the numeric ID is used, e.g.
            // UniqueCompanyID empty and CompanyID 42 gives RootPackagePath\42.
            return Path.Combine(RootPackagePath, (Session.UniqueCompanyID != null && Session.UniqueCompanyID.Length > 0) ? Session.UniqueCompanyID : Session.CompanyID.ToString());
        }
    }

    #endregion

    #endregion

    #region Security

    public static bool SuperAdmin
    {
        get
        {
            // An unset flag on the user reads as false.
            return User.SuperAdmin.GetValueOrDefault();
        }

        set
        {
            User.SuperAdmin = value;
        }
    }

    #endregion

    public static LeadPoolManager LeadPoolManager { get; set; }

    #region Quoter Engine

    private static TemplateCalcHandler TemplateCalcHandler = new TemplateCalcHandler();

    #endregion

    /// <summary>
    /// Declared after Package, so it receives the package instance created at initialization; if
    /// Package is later replaced, this object is not rebuilt.
    /// </summary>
    public static RuntimeSettings RuntimeSettings = new RuntimeSettings(Package);

    internal static Integration.IAutoCompleteProvider AutoCompleteProvider = new Integration.DefaultAutoCompleteProvider();


    #region Event Handling

    internal static event EventHandler PriceListChanged;

    internal static Prism.Events.EventAggregator EventAggregator
    {
        get
        {
            // Created lazily on the UI thread. Calls from other threads marshal the creation
            // through the dispatcher, and ??= there keeps any instance created in the meantime;
            // this requires Application.Current to exist.
            if (_eventAggregator == null)
            {
                if (System.Windows.Application.Current.Dispatcher.Thread == Thread.CurrentThread)
                    _eventAggregator = new Prism.Events.EventAggregator();
                else
                    System.Windows.Application.Current.Dispatcher.Invoke(() => _eventAggregator ??= new Prism.Events.EventAggregator());
            }

            return _eventAggregator;

        }
        set
        {
            _eventAggregator = value;
        }
    }

    private static Prism.Events.EventAggregator _eventAggregator;

    /// <summary>
    /// Listeners receive a null sender and null event args.
    /// </summary>
    internal static void RaisePriceListChanged()
    {
        if (PriceListChanged != null)
            PriceListChanged(null, null);
        return;
    }

    public static event EventHandler EditPriceListChanged;

    internal static void RaiseEditPriceListChanged()
    {
        //update the products in the list with the edit price
        foreach (qtProduct productParent in ProductList)
        {
            // Every qtProduct record under each top-level product gets its edit price. When no
            // edit price list is set, the null-conditional call leaves PriceToEdit null.
            // ProductList must already be assigned or the loop throws.
            foreach (Integration.ServerSync.SyncedRecord product in productParent.EnumerateRecords().Where((r => r is qtProduct)))
            {
                ((qtProduct)product).PriceToEdit = _editPricelist?.PriceForProduct((qtProduct)product, true);
            }
        }
        // The sender passed to listeners is the newly assigned price list.
        if (EditPriceListChanged != null)
            EditPriceListChanged(EditPriceList, null);
    }


    #endregion

    internal static RealtimeEventBridge RealtimeBridge { get; set; }

    #region Methods

    internal static void RecreateSession()
    {
        // Code that kept a reference to the old session keeps seeing the old object.
        Session = new QuoteSession(); // nullify the old session and replace with a new one
    }
    private static string CreateUserData()
    {
        return HelperFunctions.CreateUserData();
    }

    private static string CreateTemplatePath()
    {
        var strTemplates = Path.Combine(PackagePath, "Quote Templates");
        EnsureDirectory(strTemplates);

        return strTemplates;
    }

    private static string CreateQuoteTempFolder()
    {
        var strTempQuotePath = Path.Combine(AppData, "Temp Quotes");
        EnsureDirectory(strTempQuotePath);
        return strTempQuotePath;
    }

    private static string CreatePackagePath()
    {
        var sPackagePath = Path.Combine(AppData, "Packages");
        EnsureDirectory(sPackagePath);

        return sPackagePath;
    }

    private static string CreateOfflineModePath()
    {
        var strTempPath = Path.Combine(AppData, "Offline");
        EnsureDirectory(strTempPath);
        return strTempPath;
    }

    private static string CreateConfigWorkbookPath()
    {
        var sConfigWorkbooksPath = Path.Combine(PackagePath, "ConfigWorkbooks");
        EnsureDirectory(sConfigWorkbooksPath);

        return sConfigWorkbooksPath;
    }
    /// <summary>
    /// Picks the package database whose validity period covers today and whose numeric file name is
    /// highest, setting Session.PackageVersion to match. Returns an empty string when the company
    /// folder is missing, no file qualifies, or an exception occurs.
    /// </summary>
    internal static string GetLatestPackageFile()
    {
        Session.PackageVersion = 0; // default to zero until we have a valid package

        try
        {
            if (Directory.Exists(PackagePath))
            {
                // this files within the packages path
                string[] PackageFiles = Directory.GetFiles(PackagePath, "*.s3db",
                    SearchOption.TopDirectoryOnly).Where(s => Path.GetFileNameWithoutExtension(s).IsInteger()).ToArray();

                // GetUpperBound(0) is the last index, so it is -1 for an empty array, and the loop
                // below then does not run.
                int iUpperBound = PackageFiles.GetUpperBound(0);
                string latestPackageFile = iUpperBound > 0 ? PackageFiles[iUpperBound] : string.Empty;
                string defaultPackageFile = latestPackageFile;

                int maxPackageVersion = 0;

                // loop through the array one at a time from the end
                for (var i = iUpperBound; i >= 0; i--)
                {
                    DateTime expiryDate = default(DateTime);
                    DateTime startDate = default(DateTime);

                    string thisPackageFile = PackageFiles[i];
                    var validDate = ProductsDatabase.GetValidityPeriod(thisPackageFile, ref startDate, ref expiryDate);

                    if (validDate)
                    {
                        // have to parse the name of the package to establish which one 
                        string packageFileName = thisPackageFile.Substring(thisPackageFile.LastIndexOf('\\') + 1); //get the filename only (without the path)
                        // Cuts at the first dot, so "12.s3db" gives "12"; if parsing fails,
                        // TryParse leaves the version at 0.
                        packageFileName = packageFileName.Substring(0, packageFileName.IndexOf('.'));   // remove anything after the extension
                        int packageVersion = 0;
                        int.TryParse(packageFileName, out packageVersion);

                        // this set the default package file in case no other file matches the version or the date
                        defaultPackageFile = thisPackageFile;

                        // Example: files visited as 12, 11, 10 with 11 outside its dates. 12 sets
                        // the max and becomes the result; 11 is skipped; 10 is below the max and
                        // changes nothing. The result is 12.s3db with version 12.
                        if (startDate <= DateTime.Today && expiryDate >= DateTime.Today)
                        {
                            // Only cleared here, so if no file covers today, PackageExpired keeps
                            // whatever value it already had.
                            Session.PackageExpired = false; // if a subsequent file has a later date than todays, then we will mark the package as not expired
                            maxPackageVersion = Math.Max(packageVersion, maxPackageVersion);
                            if (packageVersion == maxPackageVersion)
                            {
                                Session.PackageVersion = packageVersion;
                                latestPackageFile = thisPackageFile;

                            }
                        }
                    }
                }

                return latestPackageFile;
            }

        }
        catch (Exception ex)
        {
            // The error is recorded for the exception viewer instead of being rethrown, and an
            // empty string is returned.
            ExceptionViewer.ExceptionViewManager.AddException(ex);
        }

        return string.Empty;
    }


    public static bool EnsureDirectory(string sRoot, string sNewFolder)
    {
        return EnsureDirectory(Path.Combine(sRoot, sNewFolder));
    }


    public static bool EnsureDirectory(string sFullFolder)
    {
        return HelperFunctions.EnsureDirectory(sFullFolder);
    }

    #region LINQ Methods

    /// <summary>
    /// Returns the first match in LocateProductsInList order, or null. Because that method is lazy,
    /// the search stops at the first hit.
    /// </summary>
    internal static qtProduct LocateProductInList(Func<qtProduct, bool> searchFunc, ObservableCollection<qtProduct> listToSearch = null)
    {
        return LocateProductsInList(searchFunc, listToSearch).FirstOrDefault();
    }

    /// <summary>
    /// A deferred iterator: the default to ProductList happens only when enumeration starts.
    /// Matches at the current level come first, then each item's descendants in turn. For example,
    /// with top-level A (child B matches) and C matching, it yields C, then B.
    /// </summary>
    internal static IEnumerable<qtProduct> LocateProductsInList(Func<qtProduct, bool> searchFunc, ObservableCollection<qtProduct> listToSearch = null)
    {
        if (listToSearch == null)
            listToSearch = ProductList;

        IEnumerable<qtProduct> match = listToSearch.Where(searchFunc);
        foreach (qtProduct p in match)
            yield return p;

        foreach (qtProduct pr in listToSearch)
        {
            match = LocateProductsInList(searchFunc, pr.Children);
            foreach (qtProduct p in match)
                yield return p;
        }

        yield break;
    }


    /// <summary>
    /// Runs immediately, unlike the iterator above. The change is invoked while the Where result is
    /// still being enumerated, so it must not add or remove items in that same collection. Setting
    /// bMatchChildren to false limits the change to the given level.
    /// </summary>
    internal static void ApplyChangesToMatchingProducts(Action<qtProduct> change, Func<qtProduct, bool> searchFunc, bool bMatchChildren = true, ObservableCollection<qtProduct> listToSearch = null)
    {
        if (listToSearch == null)
            listToSearch = ProductList;

        var results = listToSearch.Where(searchFunc);
        if (results != null)
        {
            foreach (qtProduct matchingProduct in results)
            {
                change.Invoke(matchingProduct);
            }
        }

        if (bMatchChildren)
        {
            foreach (qtProduct childParent in listToSearch)
            {
                ApplyChangesToMatchingProducts(change, searchFunc, bMatchChildren, childParent.Children);
            }
        }
    }

    #endregion



    #endregion
}
