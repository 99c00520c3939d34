/*
 * Holds one company's package configuration: resources, custom fields, product styles, visibility
 * settings, payment options, areas, currencies, calculation workbooks, fixed properties, mandatory
 * fields, price lists and the product tree. Load clears the chosen table groups with Clear,
 * refills them from the local SQLite cache through ReloadList and LoadProducts, and moves changes
 * to bound collections onto the WPF dispatcher. It reports progress through PackageLoadEvent on
 * the Prism event aggregator, and a TablesRefreshed resync event starts a Load limited to the
 * refreshed tables. Save sends every dirty record, then the queued deletions, through each
 * IServerSync inside one shared transaction, and commits or aborts them together. State shared
 * across these steps includes m_dispatcher, the m_savingTask chain, the deletion queue and
 * m_productLoaderCache, which LoadProduct needs while LoadProducts runs.
 */
using SytaBex;
using SytaBex.Models;
using Newtonsoft.Json;
using Quoter.AdvancedCalculation;
using Quoter.Integration;
using Quoter.Integration.ServerSync;
using Quoter.Tags;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Threading;
using System.Diagnostics;
using NLog;
using Prism.Events;
using Quoter.Events;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Data;
using System.Globalization;
using Quoter.Extensions;

namespace Quoter
{	
	/// <summary>
	/// Mutable package state shared by the load, save and resource lookup code below; most
	/// collections are filled from background threads and read by UI bindings, which is why
	/// clearing and adding often go through the dispatcher.
	/// </summary>
	public class qtPackage
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Captured at construction and refreshed at the start of every Load, so code running on a
        /// thread pool thread can still marshal collection changes to the UI thread.
        /// </summary>
        private Dispatcher m_dispatcher = Application.Current.Dispatcher;

		/// <summary>
		/// Resources are held in a plain List, not an observable collection, so changes raise no
		/// notifications; after a load SortResources puts them in Sort order.
		/// </summary>
		private List<qtPackageResource> Items = new List<qtPackageResource>();
		internal qtPaymentOptions PaymentOptions = new qtPaymentOptions();
		internal List<qtPackageArea> Areas = new List<qtPackageArea>();
		internal ObservableCollection<CustomField> CustomFields = new ObservableCollection<CustomField>();
        internal ObservableCollection<SytaBex.Models.Reports.ReportDefinition> CustomReports = new ObservableCollection<SytaBex.Models.Reports.ReportDefinition>();
        internal DateTime LastPackageResyncAttempt = DateTime.MinValue;

        private qtPriceLists m_priceLists = new qtPriceLists();
		private qtProductStyleCollection m_ProductStyles = new qtProductStyleCollection();
		private qtPackageVisibilitySettingCollection m_VisibilitySettings = new qtPackageVisibilitySettingCollection();
		private ObservableCollection<CalculationWorkbook> m_calculationWorkbooks = new ObservableCollection<CalculationWorkbook>();

        private ObservableCollection<qtProductFixedProperty> m_productFixedProperties = new ObservableCollection<qtProductFixedProperty>();
        /// <summary>
        /// Set only while LoadProducts is running and reset to null afterwards; LoadProduct reads
        /// property and column mappings from it, so LoadProduct works only inside LoadProducts.
        /// </summary>
        private ProductLoaderCache m_productLoaderCache;

        private qtCurrencyCollection m_Currencies = new qtCurrencyCollection();

		private qtPackageMandatoryFields m_MandatoryFields = new qtPackageMandatoryFields();

        /// <summary>
        /// Tail of the chain of asynchronous saves; each new async save either starts a fresh task
        /// or is chained after this one and then replaces it.
        /// </summary>
        private Task m_savingTask;
        /// <summary>
        /// Built lazily by GetColumnHeaderMap from the "ColumnHeaderMap" system resource; Clear
        /// drops it whenever resources are reloaded so it is parsed again from the new resource
        /// text.
        /// </summary>
        private qtPackageColumnHeaderMap m_columnHeaderMap;

        /// <summary>
        /// Stays null until the first record is queued by AddRecordForDeletion; SaveInternal
        /// deletes the queued records on the server and then takes them off this list.
        /// </summary>
        private List<SyncedRecord> m_deletedRecords;

        /// <summary>
        /// The Tags and Stages properties rebuild these caches if they are ever null, so readers
        /// never see null.
        /// </summary>
        private TagCache _Tags = new TagCache();
        private Quoter.UtilityClasses.StageCache _Stages = new Quoter.UtilityClasses.StageCache();

        /// <summary>
        /// Kept so that calling BindCacheLoadEvent again unsubscribes the earlier handler first;
        /// without it, every rebind would add one more Load per resync event.
        /// </summary>
        private SubscriptionToken m_resyncSubscriptionToken;

        /// <summary>
        /// A new package reports not loaded until Load finishes without error.
        /// </summary>
        internal qtPackage()
      	{
            IsLoaded = false;
            ResourcesLoaded = false;
        }

        /// <summary>
        /// Subscribes to ResyncEvent on a background thread, filtered to TablesRefreshed events,
        /// and reloads only the tables named in each event; keepSubscriberReferenceAlive is false,
        /// so Prism holds the handler by weak reference.
        /// </summary>
        internal void BindCacheLoadEvent(GenericSQLiteDBCache cache)
        {
            if (m_resyncSubscriptionToken != null) Global.EventAggregator.GetEvent<ResyncEvent>().Unsubscribe(m_resyncSubscriptionToken);
            m_resyncSubscriptionToken = Global.EventAggregator.GetEvent<ResyncEvent>().Subscribe(t =>
            {
                // The Task returned by Load is not awaited, so the handler returns at once; errors
                // inside Load are caught there and turned into a Failed load event.
                Load(t.SpecificTablesLoaded);
            }, ThreadOption.BackgroundThread, false, t => t.EventType == ResyncEvent.ResyncEventType.TablesRefreshed);
        }

        /// <summary>
        /// Starts a full reload (no table filter) on the thread pool, so the raising thread doesn't
        /// wait for it.
        /// </summary>
        private void SQLiteDBCache_TablesRefreshed(object sender, EventArgs e)
        {
		    Task.Run(async () =>
	        {
	            await Load();
	        });
        }

        /// <summary>
        /// Mirrors the number of resources in Items; assignments are discarded.
        /// </summary>
        internal int Count
        {
            get { return Items.Count; }
            set { }
        }

        internal event EventHandler PackageLoadStart;

		internal event EventHandler PackageThemeChanged;

		internal event EventHandler PackageResourcesLoaded;

        internal event EventHandler PackageFullyLoaded;

        internal event EventHandler PackageLoadFailed;

        /// <summary>
        /// Raised from SaveInternal, which usually runs on a thread pool thread, so handlers that
        /// touch UI must marshal to the dispatcher themselves.
        /// </summary>
        internal event EventHandler<SavePackageEventArgs> SavePackageSuccess;

		internal event EventHandler<SavePackageEventArgs> SavePackageFailed;

		/// <summary>
		/// Setters like this one swap the whole collection instance; Clear and Load then work on
		/// whichever instance is current at that moment.
		/// </summary>
		public qtPriceLists PriceLists
		{
			get { return m_priceLists; }
			set { m_priceLists = value; }
		}

		public qtProductStyleCollection ProductStyles
		{
			get { return m_ProductStyles; }
			set { m_ProductStyles = value; }
		}

		internal qtPackageVisibilitySettingCollection VisibilitySettings
		{
			get { return m_VisibilitySettings; }
			set { m_VisibilitySettings = value; }
		}

        public ObservableCollection<CalculationWorkbook> CalculationWorkbooks
        {
            get { return m_calculationWorkbooks; }
            set { m_calculationWorkbooks = value; }
        }

        /// <summary>
        /// A deferred filter over the workbook collection, evaluated again on each enumeration, so
        /// it reflects additions and removals made after it was read.
        /// </summary>
        public IEnumerable<CalculationWorkbook> InternalCalculationWorkbooks
        {
            get { return m_calculationWorkbooks.Where(cwb => !cwb.OpenExternal); }
        }

		public ObservableCollection<qtProductFixedProperty> ProductFixedProperties
		{
			get { return m_productFixedProperties; }
			set { m_productFixedProperties = value; }
		}

		public qtCurrencyCollection Currencies
		{
			get { return m_Currencies; }
			set { m_Currencies = value; }
		}

		/// <summary>
		/// Only the package can replace this instance; Clear and Load empty and refill it in place.
		/// </summary>
		internal qtPackageMandatoryFields MandatoryFields
        {
            get 
            { 
                return m_MandatoryFields; 
            }
            private set
            {
                m_MandatoryFields = value;
            }
        }

        /// <summary>
        /// May be null when nothing has been queued for deletion since the package was created;
        /// callers use null checks or ?. before reading it.
        /// </summary>
        internal List<SyncedRecord> DeletedRecords{
            get { return m_deletedRecords; }
        }

        /// <summary>
        /// Never returns null: a null backing field is replaced with a new empty cache on first
        /// access.
        /// </summary>
        public TagCache Tags => _Tags ?? (_Tags = new TagCache());
        public Quoter.UtilityClasses.StageCache Stages => _Stages ?? (_Stages = new Quoter.UtilityClasses.StageCache());

        internal bool AttemptFullResync { get; set; }

        /// <summary>
        /// Set false at the start of every Load and true only after all requested groups, defaults
        /// and price list setup succeed; a failed load leaves it false.
        /// </summary>
        internal bool IsLoaded { get; set; }

        /// <summary>
        /// Becomes true part way through Load, after resources and settings are loaded and before
        /// products and price lists.
        /// </summary>
        internal bool ResourcesLoaded { get; set; }

        /// <summary>
        /// Cleared by a successful save after the price import audit entry is written, and also at
        /// the end of every successful Load.
        /// </summary>
        internal bool PriceImportPendingSave { get; set; }

        /// <summary>
        /// Appends without checking for duplicates; because GetResource returns the first match, a
        /// later resource with the same name and type would never be found.
        /// </summary>
        internal void AddResource(qtPackageResource r)
		{
			Items.Add(r);
		}

		/// <summary>
		/// Out of range indexes, including negatives, return null instead of throwing.
		/// </summary>
		internal qtPackageResource GetAt(int index)
		{
			if (index >= 0 && index < Count)
			{
				return Items[index];
			}
            else
                return null;
		}

		/// <summary>
		/// PackageResouceType.Any matches a resource of any type, so the first resource with this
		/// name is returned.
		/// </summary>
		internal qtPackageResource GetResource(string sName)
		{
            return GetResource(sName, qtPackageResource.PackageResouceType.Any);
		}

		/// <summary>
		/// Linear scan in list order with exact, case-sensitive name comparison; the first match
		/// wins, so after SortResources the resource with the lowest Sort is chosen among
		/// duplicates.
		/// </summary>
		internal qtPackageResource GetResource(string sName, qtPackageResource.PackageResouceType type)
		{
			foreach (qtPackageResource suspect in Items)
			{
				if (suspect.Name == sName && (suspect.Type == type || type == qtPackageResource.PackageResouceType.Any))
					return suspect;
			}
			return null;
        }

        /// <summary>
        /// Exposes the live list itself, not a copy, so enumerating it while a load or
        /// ClearResourceType changes Items can fail.
        /// </summary>
        internal IEnumerable<qtPackageResource> Resources
        {
            get { return Items; }
        }

		/// <summary>
		/// Returns the new count, which is the 1-based position of the field just added, e.g. 3
		/// after adding to a collection of 2.
		/// </summary>
		internal int AddCustomField(CustomField cf)
		{
			CustomFields.Add(cf);
			return CustomFields.Count;
		}

	    /// <summary>
	    /// Empties a collection from any thread. On the UI thread it clears directly. Off the UI
	    /// thread, collections that raise change notifications are cleared synchronously through
	    /// the dispatcher, so bound WPF views receive the change on their own thread. Any other
	    /// collection is cleared in place first and retried on the dispatcher only if that throws.
	    /// </summary>
	    private void ClearListDispatcherAware<T>(ICollection<T> list)
	    {
            // Nothing to do for null or already empty collections, which also avoids a needless
            // dispatcher round trip.
            if (list == null || list.Count == 0) return;

            // The thread check uses Application.Current.Dispatcher, while the invokes below go
            // through the cached m_dispatcher, which Load refreshes to the same dispatcher.
            bool isDispatchThread = Application.Current.Dispatcher.Thread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId;
            if (isDispatchThread)
            {
                list.Clear();
            }
            else
            {
                // Any collection implementing INotifyCollectionChanged, which includes
                // ObservableCollection, passes this test; BindingList is caught by its own check.
                bool notifyEagerly = list is ObservableCollection<T>
                                     || list is System.Collections.Specialized.INotifyCollectionChanged
                                     || list is System.ComponentModel.BindingList<T>;
                if (notifyEagerly)
                {
                    // Invoke blocks until the clear has run on the UI thread, so the caller can
                    // refill the collection straight afterwards.
                    m_dispatcher.Invoke(new Action(() => list.Clear()));
                }
                else
                {
                    try
                    {
                        list.Clear();
                    }
                    catch
                    {
                        // The fallback covers collections whose Clear throws off the UI thread;
                        // the retry runs synchronously on the dispatcher.
                        m_dispatcher.Invoke(new Action(() => list.Clear()));
                    }
                }
            }
        }

		/// <summary>
		/// Empties each table group that ShouldReload selects; a null or empty list means every
		/// group is cleared. Groups not named keep their contents, which is how a partial resync
		/// keeps unrelated data. Any exception is logged and swallowed, so groups after the failing
		/// one are left uncleared.
		/// </summary>
		internal void Clear(IEnumerable<string> specificTablesToClear = null)
	    {
		    Logger.Trace("Clearing package items");
		    // Used only for the trace messages below; the clearing itself decides its own thread
		    // handling in ClearListDispatcherAware.
		    bool isDispatchThread = Application.Current.Dispatcher.Thread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId;
	        if (isDispatchThread)
	            Logger.Trace("Clear running in dispatcher thread");
	        else
	            Logger.Trace("Clear running in background thread");

            try
            {
                if (ShouldReload("resources", specificTablesToClear))
                {
                    Logger.Trace("Clearing resources");
                    ClearListDispatcherAware(Items);
                    // The cached header map is derived from a resource, so it is thrown away
                    // whenever resources are cleared and rebuilt on the next GetColumnHeaderMap
                    // call.
                    m_columnHeaderMap?.HeaderMap.Clear();
                    m_columnHeaderMap = null;
                }
                else
                {
                    Logger.Trace("Skipping resource clear as not required");
                }

                if (ShouldReload("product_styles", specificTablesToClear))
                {
                    Logger.Trace("Clearing product styles");
                    ClearListDispatcherAware(ProductStyles);
                }
                else
                {
                    Logger.Trace("Skipping product styles clear as not required");
                }

                if (ShouldReload("visibility_settings", specificTablesToClear))
                {
                    Logger.Trace("Clearing visibility settings");
                    ClearListDispatcherAware(VisibilitySettings);
                }
                else
                {
                    Logger.Trace("Skipping visibility settings clear as not required");
                }

                if (ShouldReload("payment_options", specificTablesToClear))
                {
                    Logger.Trace("Clearing payment options");
                    ClearListDispatcherAware(PaymentOptions);
                }
                else
                {
                    Logger.Trace("Skipping payment options clear as not required");
                }

                if (ShouldReload("custom_fields", specificTablesToClear))
                {
                    Logger.Trace("Clearing custom fields");
                    ClearListDispatcherAware(CustomFields);
                }
                else
                {
                    Logger.Trace("Skipping custom fields clear as not required");
                }

                if (ShouldReload("calculation_workbooks", specificTablesToClear))
                {
                    Logger.Trace("Clearing calculation workbooks");
                    ClearListDispatcherAware(CalculationWorkbooks);
                }
                else
                {
                    Logger.Trace("Skipping calculation workbooks clear as not required");
                }

                if (ShouldReload("currencies", specificTablesToClear))
                {
                    Logger.Trace("Clearing currencies");
                    ClearListDispatcherAware(Currencies);
                }
                else
                {
                    Logger.Trace("Skipping currencies clear as not required");
                }

                if (ShouldReload("product_fixed_properties", specificTablesToClear))
                {
                    Logger.Trace("Clearing product fixed properties");
                    ClearListDispatcherAware(ProductFixedProperties);
                }
                else
                {
                    Logger.Trace("Skipping product fixed properties clear as not required");
                }

                if (ShouldReload("custom_reports", specificTablesToClear))
                {
                    Logger.Trace("Clearing custom reports");
                    ClearListDispatcherAware(CustomReports);
                }
                else
                {
                    Logger.Trace("Skipping custom reports clear as not required");
                }

                if (ShouldReload("price_lists", specificTablesToClear))
                {
                    Logger.Trace("Clearing price lists");
                    ClearListDispatcherAware(PriceLists);
                }
                else
                {
                    Logger.Trace("Skipping price lists clear as not required");
                }

                if (ShouldReload("mandatory_fields", specificTablesToClear))
                {
                    Logger.Trace("Clearing mandatory fields");
                    // Mandatory fields live in their own collection type and are cleared in place,
                    // not through ClearListDispatcherAware.
                    MandatoryFields?.Clear();
                }
                else
                {
                    Logger.Trace("Skipping mandatory fields clear as not required");
                }

                if (ShouldReload("areas", specificTablesToClear))
                {
                    Logger.Trace("Clearing areas");
                    ClearListDispatcherAware(Areas);
                }
                else
                {
                    Logger.Trace("Skipping areas clear as not required");
                }

                if (ShouldReload("tags", specificTablesToClear))
                {
                    Logger.Trace("Clearing tags");
                    // The Tags property never returns null, so the null-conditional here never
                    // skips the Clear; the same holds for Stages below.
                    Tags?.Clear();
                }
                else
                {
                    Logger.Trace("Skipping tags clear as not required");
                }

                if (ShouldReload("stages", specificTablesToClear))
                {
                    Logger.Trace("Clearing stages");
                    Stages?.Clear();
                }
                else
                {
                    Logger.Trace("Skipping stages clear as not required");
                }

                //Only clear the delete records if we've cleared everything - ie a full resync
                if (specificTablesToClear == null || !specificTablesToClear.Any()) DeletedRecords?.Clear();
			}
            catch (Exception e)
            {
                // Failures are logged, not rethrown, so Load goes on to reload from the cache even
                // if clearing stopped part way.
                Logger.Error(e, "Error clearing package item lists");
            }
            Logger.Trace("Clear complete");
        }

		/// <summary>
		/// Removes every resource of type t in one forward pass. After a removal the index steps
		/// back, so the element that moved into the freed slot is also checked; for types [A, B, B,
		/// C] and t = B, removing index 1 leaves [A, B, C], i returns to 1 and the second B is
		/// removed too.
		/// </summary>
		internal void ClearResourceType(qtPackageResource.PackageResouceType t)
		{
            for (int i = 0; i < Items.Count; i++)
            {
                qtPackageResource prElement = Items[i];
                if (prElement.Type == t)
                {
                    Items.RemoveAt(i);
                    i--;
                }
            }
		}

        /// <summary>
        /// A missing resource gives an empty string, but a resource that exists may still hold null
        /// text, for example after SetResourceNumber with no value, so callers should handle both.
        /// </summary>
        internal string GetResourceText(string sName, qtPackageResource.PackageResouceType type)
		{
			qtPackageResource pr = GetResource(sName, type);
			if (pr != null)
                return pr.Text;
            else
                return "";
        }

		internal BitmapImage GetResourceImage(string sName, qtPackageResource.PackageResouceType type)
		{
			qtPackageResource pr = GetResource(sName, type);
			if (pr != null)
                return pr.Image;
            else
                return null;
        }

        /// <summary>
        /// Updates the resource in place when it exists; otherwise creates one with this name and
        /// type and appends it to Items.
        /// </summary>
        internal void SetResourceText(string sName, qtPackageResource.PackageResouceType type, string sText)
        {
            qtPackageResource pr = GetResource(sName, type);
            if (pr == null)
            {
                pr = new qtPackageResource(type, sName);
                AddResource(pr);
            }
            pr.Text = sText;
        }

        /// <summary>
        /// Stores the number as invariant culture text, so 1234.5 is always written as "1234.5",
        /// never with a locale decimal comma; a null value sets the text to null.
        /// </summary>
        internal void SetResourceNumber(string sName, qtPackageResource.PackageResouceType type, double? numericValue)
        {
            qtPackageResource pr = GetResource(sName, type);
            if (pr == null)
            {
                pr = new qtPackageResource(type, sName);
                AddResource(pr);
            }
            pr.Text = numericValue.HasValue ? numericValue.Value.ToString(CultureInfo.InvariantCulture) : null;
        }

        /// <summary>
        /// Same upsert pattern as SetResourceText, but it sets the image and leaves the text alone.
        /// </summary>
        internal void SetResourceImage(string sName, qtPackageResource.PackageResouceType type, BitmapImage bmi)
        {
            qtPackageResource pr = GetResource(sName, type);
            if (pr == null)
            {
                pr = new qtPackageResource(type, sName);
                AddResource(pr);
            }
            pr.Image = bmi;
        }

        /// <summary>
        /// Deferred query: the area names are read from Areas only when the result is enumerated,
        /// so it reflects the contents at that moment.
        /// </summary>
        internal IEnumerable<String> GetAreaString(PackageAreaType t)
        {
            return (from pa in Areas where pa.AreaType == t select pa.AreaName);
        }

        /// <summary>
        /// Returns the cached map, building it on first use. An empty resource produces the
        /// built-in mapping of letter keys A to G to product fields, otherwise the JSON in the
        /// "ColumnHeaderMap" system resource is deserialized with Json.NET.
        /// </summary>
        internal qtPackageColumnHeaderMap GetColumnHeaderMap()
        {
            if (m_columnHeaderMap == null)
            {
                string sJSON = GetResourceText("ColumnHeaderMap", qtPackageResource.PackageResouceType.System);
                if (string.IsNullOrEmpty(sJSON))
                {
                    m_columnHeaderMap = new qtPackageColumnHeaderMap()
                    {
                        HeaderMap = new Dictionary<string, string>()
                        {
                             { "A", "ProductName"},
                             { "B", "PartNumber"},
                             { "C", "Description"},
                             { "D", "Quantity" },
                             { "E", "Volume"},
                             { "F", "PerPrint"},
                             { "G", "MonthlyCost"}
                        }
                    };

                }
                else
                {
                    // The deserialized map becomes the cache, so later edits to the resource text
                    // are not picked up until Clear drops the cache during a resource reload.
                    m_columnHeaderMap = JsonConvert.DeserializeObject<qtPackageColumnHeaderMap>(sJSON);
                }
            }

            return m_columnHeaderMap;
        }

        /// <summary>
        /// Serializes the current map, including the built-in default if nothing was stored, back
        /// into the "ColumnHeaderMap" system resource; SaveInternal calls this before the resources
        /// are saved.
        /// </summary>
        internal void SaveColumnHeaderMap()
        {
            var columnMap = GetColumnHeaderMap();
            string sJSON = JsonConvert.SerializeObject(columnMap);
            SetResourceText("ColumnHeaderMap", qtPackageResource.PackageResouceType.System, sJSON);
        }

		/// <summary>
		/// Raised on the calling thread with null event args.
		/// </summary>
		internal void RaisePackageThemeChanged()
		{
			if (PackageThemeChanged != null)
				PackageThemeChanged(this, null);
		}

        /// <summary>
        /// Flags the record for deletion and queues it; nothing checks for duplicates, so a record
        /// queued twice is counted twice by CountPackageChanges and sent twice to DeleteRecords.
        /// </summary>
        internal void AddRecordForDeletion(SyncedRecord record)
        {
            record.SetDeletion(true);

            // The queue is created on first use, matching the null state DeletedRecords can
            // report.
            if (m_deletedRecords == null)
            {

                m_deletedRecords = new List<SyncedRecord>();

            }

            m_deletedRecords.Add(record);
        }

        /// <summary>
        /// Queues each record in turn through AddRecordForDeletion.
        /// </summary>
        internal void AddRecordsForDeletion(IEnumerable<SyncedRecord> records)
        {
            foreach (SyncedRecord item in records)
            {
                AddRecordForDeletion(item);
            }
        }

		/// <summary>
		/// Product-side changes count only when the user may edit products, and package-side
		/// changes only when the user is a package editor. Product checks stop at the first
		/// positive answer: dirty products, then dirty price lists, then any price list holding
		/// dirty prices. The counts are read through Global.Package and Global.ProductList, not
		/// through this instance's members directly.
		/// </summary>
		internal bool HasChangesToBeSaved()
		{
            bool bProductChanges = false;
            bool bPackageChanges = false;

			if (Global.CurrentSecurity.EditProducts)
            {
                bProductChanges = (Global.ProductList.CountDirtyProducts() > 0) ;
                if (!bProductChanges) {
                    bProductChanges = (Global.Package.CountDirtyPriceLists() > 0);
                    if (!bProductChanges)
                    {
                        foreach (qtPriceList pl in Global.Package.PriceLists)
                            if (pl.CountDirtyPrices() > 0)
                            {
                                bProductChanges = true;
                                break;
                            }
                    }
                }
            }

            // package changes - hasallcolors, mandatory fields, custom fields, resources
            if (Global.CurrentSecurity.PackageEditor)
            {
                // includeProductsAndPrices is false, so products and prices are left out here
                // because the block above already checked them.
                if (Global.Package.CountPackageChanges(false) > 0)
                    bPackageChanges = true;
            }

            // Both flags are already computed, so the non-short-circuit OR just combines them.
            return bProductChanges | bPackageChanges;
        }

        /// <summary>
        /// Returns the count of pricelists that are dirty. ie: changes made since last save
        /// </summary>
        internal int CountDirtyPriceLists()
        {
            // Counts the lists whose own IsDirty flag is set; dirty prices inside a clean list are
            // not counted here.
            return PriceLists.Count(pl => pl.IsDirty);
        }

        /// <summary>
        /// Returns the count of package fields that are dirty. ie: changes made since last save
        /// </summary>
        /// <param name="includeProductsAndPrices">also count dirty products, price lists and prices</param>
        internal int CountPackageChanges(bool includeProductsAndPrices = false)
        {
            // Sums queued deletions and dirty records across all package groups; SaveInternal uses
            // the version with products and prices as the progress bar maximum.
            int iChanges = 0;

            if (DeletedRecords != null)
            {
                iChanges += DeletedRecords.Count;
            }

            iChanges += CountDirtyRecords(Resources);
            iChanges += CountDirtyRecords(CustomFields);
            iChanges += CountDirtyRecords(MandatoryFields.AllFields());
            iChanges += CountDirtyRecords(ProductStyles);
            iChanges += CountDirtyRecords(VisibilitySettings);
            iChanges += CountDirtyRecords(PaymentOptions);
            iChanges += CountDirtyRecords(Areas);
            iChanges += CountDirtyRecords(Currencies);
            iChanges += CountDirtyRecords(CalculationWorkbooks);
            iChanges += CountDirtyRecords(ProductFixedProperties);

            if (includeProductsAndPrices)
            {
                iChanges += CountDirtyRecords(Global.ProductList);
                iChanges += CountDirtyRecords(PriceLists);
                foreach (qtPriceList pl in PriceLists)
                {
                    // Only prices whose associated product exists and belongs to this package are
                    // counted.
                    iChanges += CountDirtyRecords(pl.Prices.Where(plp => plp.AssociatedProduct != null && plp.AssociatedProduct.m_ProductOfPackage));
                }
            }
            return iChanges;
        }

        /// <summary>
        /// Enumerates records that have changes to be saved. ie: dirty records
        /// For debugging purposes
        /// </summary>
        internal IEnumerable<string> EnumerateChangeDetails()
        {
            // Lists dirty records from every group, with products and price lists always included
            // whatever the user's permissions; queued deletions and individual prices are not part
            // of the output.
            return 
                EnumerateChangeDetails(Resources)
                .Concat(EnumerateChangeDetails(CustomFields))
                .Concat(EnumerateChangeDetails(MandatoryFields.AllFields()))
                .Concat(EnumerateChangeDetails(ProductStyles))
                .Concat(EnumerateChangeDetails(VisibilitySettings))
                .Concat(EnumerateChangeDetails(PaymentOptions))
                .Concat(EnumerateChangeDetails(Areas))
                .Concat(EnumerateChangeDetails(Currencies))
                .Concat(EnumerateChangeDetails(CalculationWorkbooks))
                .Concat(EnumerateChangeDetails(ProductFixedProperties))
                .Concat(EnumerateChangeDetails(Global.ProductList))
                .Concat(EnumerateChangeDetails(PriceLists));
        }

        /// <summary>
        /// Deferred: each dirty record is written as its runtime type name followed by its ToString
        /// text only when the result is enumerated.
        /// </summary>
        internal IEnumerable<string> EnumerateChangeDetails(IEnumerable<SyncedRecord> records)
        {
            var enumerable = records.Where(r => r.IsDirty);
            foreach (SyncedRecord r in enumerable)
            {
                yield return $"{r.GetType()} : {r}";
            }
        }

        /// <summary>
        /// Save package data back to server.
        /// </summary>
	    internal bool Save(Type specificSyncType = null, bool async = true, bool showDialog = true)
	    {
            // if already saving async then start a task which waits for the saving task to complete then saves again
            if (async)
            {
                // With no save running, or the previous one finished, a fresh task is started
                // instead of a chained one.
                if (m_savingTask != null && !m_savingTask.IsCompleted)
                {

                    // A save requested while another is running is chained after it, so saves run
                    // one after another. m_savingTask is replaced by the chained task, so each
                    // further save waits on the previous one.
                    m_savingTask = m_savingTask.ContinueWith(t => SaveInternal(specificSyncType, showDialog));
                }
                else
                {
                    // The async path returns true as soon as the task is queued; the real outcome
                    // arrives through SavePackageSuccess or SavePackageFailed.
                    m_savingTask = new TaskFactory().StartNew(() => SaveInternal(specificSyncType, showDialog));
                }
            }
            else
            {
                // The synchronous path runs the whole save on the calling thread and returns its
                // real result.
                return SaveInternal(specificSyncType, true);
            }

            // no synchronous wait for task because it would block UI thread

            return true;
        }

#region Save

        /// <summary>
        /// Runs one complete save: every selected sync opens the same transaction, dirty groups are
        /// saved as permissions allow, queued deletions are sent per table, then every sync
        /// commits. On success the deletion queue is trimmed, audit entries are written and success
        /// events go out. Any exception raises SavePackageFailed, aborts the transaction on every
        /// sync and returns false; the wait cursor is reset either way.
        /// </summary>
        private bool SaveInternal(Type specificSyncType = null, bool showDialog = true)
	    {
	        // BeginInvoke only posts the cursor change, so it works from a background thread
	        // without blocking on the UI thread.
	        Application.Current.Dispatcher.BeginInvoke(new Action(() => Mouse.OverrideCursor = Cursors.Wait));
            // A null specificSyncType selects every sync from the factory; otherwise only syncs
            // whose exact runtime type matches are used, so subclasses of that type are not
            // included.
            var syncs = Quoter.Integration.ServerSync.ServerSyncFactory.GetSyncs().Where(s => specificSyncType == null || s.GetType() == specificSyncType).ToArray();

	        // One transaction id is shared by every sync, so start, commit and abort all refer to
	        // the same save.
	        Guid transactionID = Guid.NewGuid();

            bool savedResources = false, saveAreas = false;

            try
            {
                DateTime dtStartSave = DateTime.Now;

                foreach (IServerSync s in syncs)
                {
                    // A sync that refuses to start aborts the whole save; the catch block then
                    // calls AbortTransaction on all selected syncs, including those that had
                    // already started.
                    if (!s.StartTransaction(transactionID))
                        throw new InvalidOperationException("Unable to start the package save transaction.");
                }

                using (var progressVM = new PackageSaveViewModel(showDialog))
                {
                    // The progress maximum is taken before anything is saved, from the same dirty
                    // and deletion state the save is about to process.
                    progressVM.ProgressBarMax = CountPackageChanges(true);
                    progressVM.ProgressBarPosition = 0;

                    // Rewrites custom field Sort values to 0, 1, 2 and so on in current collection
                    // order, so fields sorted 5, 2, 9 in that order are stored as 0, 1, 2.
                    NumberCustomFields();
                    // convert m_columnNames into a string to save
                    SaveColumnHeaderMap();

                    foreach (qtPriceList p in PriceLists) p.ZeroLabelPrices();

                    if (Global.CurrentSecurity.PackageEditor)
					{
						// Both flags are taken before saving, so the audit entries written after
						// commit reflect what was dirty when the save began: custom fields for
						// savedResources and quote template resources for saveAreas.
						savedResources = CustomFields.Any(c => c.IsDirty);
						saveAreas = Resources.Any(r => r.Type == qtPackageResource.PackageResouceType.QuoteTemplate && r.IsDirty);

                        progressVM.Status = "Resources...";
                        SaveDirtyRecords(syncs, Resources, progressVM);
                        progressVM.Status = "Custom fields...";
                        SaveDirtyRecords(syncs, CustomFields, progressVM);
                        progressVM.Status = "Mandatory fields...";
                        SaveDirtyRecords(syncs, MandatoryFields.AllFields(), progressVM);
                        progressVM.Status = "Styles...";
                        SaveDirtyRecords(syncs, ProductStyles, progressVM);
                        progressVM.Status = "Settings...";
                        SaveDirtyRecords(syncs, VisibilitySettings, progressVM);
                        progressVM.Status = "Payment options...";
                        SaveDirtyRecords(syncs, PaymentOptions, progressVM);
                        progressVM.Status = "Areas...";
                        SaveDirtyRecords(syncs, Areas, progressVM);
                        progressVM.Status = "Currencies...";
                        SaveDirtyRecords(syncs, Currencies, progressVM);
                        progressVM.Status = "Fixed Properties...";
                        SaveDirtyRecords(syncs, ProductFixedProperties, progressVM);
					}

                    // Stays false without product edit rights, so no "Products saved" audit can be
                    // written in that case.
                    bool savingProducts = false;

					if (Global.CurrentSecurity.EditProducts)
					{
                        // Read before the products are saved, for the same reason as the package
                        // flags above.
                        savingProducts = Global.ProductList.Any(p => p.IsDirty);

                        progressVM.Status = "Calculation Workbooks...";
                        SaveDirtyRecords(syncs, CalculationWorkbooks, progressVM);
                        progressVM.Status = "Products...";
						SaveDirtyRecords(syncs, Global.ProductList, progressVM);
						progressVM.Status = "Price lists...";
						SaveDirtyRecords(syncs, PriceLists, progressVM);
                        foreach (qtPriceList pl in PriceLists)
						{
							progressVM.Status = "Prices...";
							// Price rows with no product id (fidProduct 0) are never sent to the
							// server.
							SaveDirtyRecords(syncs, pl.Prices.Where(plp => plp.fidProduct != 0), progressVM);

                            // Runs after each list's prices have been saved, before moving on to
                            // the next list.
                            pl.ClearInvalidPrices();
                        }
					}

                    // Snapshot of the deletion queue; only these records are removed after commit,
                    // so anything queued while the save runs is kept for the next save.
                    SyncedRecord[] deletedRecords = DeletedRecords?.ToArray();

                    if (deletedRecords != null && deletedRecords.Any())
                    {
                        progressVM.Status = "Deleting removed records...";

                        foreach (IServerSync sync in syncs)
                        {
                            // Grouping by server table means each DeleteRecords call covers
                            // records from a single table.
                            var grps = deletedRecords.GroupBy(r => r.ServerTableName);

                            foreach (IGrouping<string, SyncedRecord> grp in grps)
                            {
                                // A refused deletion throws, sending the save into the abort path
                                // before any commit.
                                if (!sync.DeleteRecords(grp.ToList()))
                                    throw new InvalidOperationException("Unable to delete the removed records.");
                            }
                        }
                    }

                    //Wrap up the transaction with all the records that were saved
                    foreach (IServerSync sync in syncs)
                    {
                        // Commits run only after every save and deletion step has succeeded for
                        // all syncs.
                        if (!sync.CommitTransaction(transactionID))
                            throw new InvalidOperationException("Unable to commit the package save transaction.");
                    }

                    // After the save is complete cleanup all the objects
                    if (deletedRecords != null)
                    {
                        // Removal goes by reference against the snapshot, leaving any record
                        // queued during the save on the list.
                        foreach (var record in deletedRecords)
                            DeletedRecords.Remove(record);
                    }

                    // The general "Package saved" audit is written for every successful save; the
                    // entries below depend on what was dirty when the save started.
                    Global.Session.WriteAudit(new AuditLog() {ActionType = AuditLog.AuditActionType.PackageSaved, Description = "Package saved" });

                    if (savedResources)
                    {
                        Global.Session.WriteAudit(new AuditLog() { ActionType = AuditLog.AuditActionType.CustomFieldsChange, Description = "Custom fields changed" });
                    }

                    if (saveAreas)
                    {
                        Global.Session.WriteAudit(new AuditLog() { ActionType = AuditLog.AuditActionType.UpdateTemplate, Description = "Quote templates changed" });
                    }

                    if (savingProducts)
                    {
                        Global.Session.WriteAudit(new AuditLog() { ActionType = AuditLog.AuditActionType.ProductsSaved, Description = "Products saved" });
                    }

                    // The pending import flag is consumed here, so the price import audit is
                    // written at most once per import.
                    if (PriceImportPendingSave)
                    {
                        Global.Session.WriteAudit(new AuditLog() { ActionType = AuditLog.AuditActionType.PriceImport, Description = "Prices imported" });
                        PriceImportPendingSave = false;
                    }

                    // Raised on the saving thread before the PackageSaved event is published.
                    SavePackageSuccess?.Invoke(this, new SavePackageEventArgs(true, null));

                    // publish an event telling controls to reload stuff that might have
                    // changed e.g. tags IF the package save was successful

                    Global.EventAggregator.GetEvent<Quoter.Events.PackageSaved>().Publish();
                }

                DateTime dtEndSave = DateTime.Now;
            }
            catch (Exception ex)
            {
                // Listeners hear about the failure before the transaction is aborted.
                SavePackageFailed?.Invoke(this, new SavePackageEventArgs(false, ex));

                foreach (IServerSync sync in syncs)
                {
                    try
                    {
                        // Each abort is attempted on its own; a failing abort is logged and the
                        // remaining syncs still get their abort call.
                        sync.AbortTransaction(transactionID);
                    }
                    catch (Exception innerException)
                    {
                        Global.Session.RemoteLogTrace(innerException);
                    }
                }

                Global.Session.RemoteLogTrace(ex);
                // The exception is logged remotely and not rethrown; callers learn of the failure
                // only through the return value or SavePackageFailed.
                return false;
            }
            finally
            {
                // Runs on success and failure alike, so the wait cursor set at the start is always
                // cleared.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => Mouse.OverrideCursor = null));
            }

            return true;
        }

        /// <summary>
        /// Takes the dirty records once, so every sync receives the same list even if an earlier
        /// sync changes their dirty flags. For each sync the progress view model is set as its
        /// Context and the progress handler is attached only for the duration of that sync's
        /// SaveRecords call.
        /// </summary>
        private bool SaveDirtyRecords(IEnumerable<IServerSync> syncs, IEnumerable<SyncedRecord> records, PackageSaveViewModel progressVM)
	    {
            var recordsEnumerated = records.Where(r => r.IsDirty).ToList();

            if (recordsEnumerated.Count > 0)
		    {
		        foreach (var sync in syncs)
		        {
		            sync.Context = progressVM;
		            sync.SaveRecordsProgress += UpdateSaveProgress;
		            sync.SaveRecords(recordsEnumerated);
		            sync.SaveRecordsProgress -= UpdateSaveProgress;
		        }
		    }

            return true;
        }

        /// <summary>
        /// Only OnlineSync progress moves the bar, so records also handled by other syncs are not
        /// counted again; the view model is found through the sync's Context.
        /// </summary>
        private void UpdateSaveProgress(object sender, ServerSyncSaveProgressEventArgs e)
        {
            IServerSync sync = sender as IServerSync;
            // Progress status only updated for online
            if (sync is OnlineSync)
            {
                if (sync.Context is PackageSaveViewModel vm)
                {
                    // Adds the batch size reported by the sync, so the bar grows towards the
                    // maximum set from CountPackageChanges.
                    vm.ProgressBarPosition += e.SaveCountThisBatch;
                }
            }
        }

        /// <summary>
        /// Counts the dirty records in the sequence.
        /// </summary>
        private int CountDirtyRecords(IEnumerable<SyncedRecord> records)
	    {
	        var count = records.Count(r => r.IsDirty);
            return count;
	    }

        /// <summary>
        /// Returns true if the tablename is found in the list.  If the list is null or empty this function returns true
        /// So if we have a list of specific tables to load, tablename will be checked against that, otherwise
        /// if no list, or empty, true will be returned.
        /// </summary>
        private bool ShouldReload(string tableName, IEnumerable<string> specificTablesToLoad)
        {
            // Null or empty means a full reload, so every table group is selected.
            if (specificTablesToLoad == null || !specificTablesToLoad.Any()) return true;

            // Matching ignores case, so a request for "Resources" selects the "resources" group.
            return specificTablesToLoad.Contains(tableName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reloads the table groups that ShouldReload selects, or all of them when the list is null
        /// or empty. Clear runs first, then each group is refilled from the SQLite cache, defaults
        /// are ensured, products and prices are loaded, the current price list is chosen and
        /// availability is set. Start, ResourcesLoaded and Completed or SpecificTablesLoaded events
        /// are published along the way, and any exception becomes a Failed event instead of a
        /// faulted Task.
        /// </summary>
        internal async Task Load(IEnumerable<string> specificTablesToLoad = null)
        {
            // this is required due to an async call the prior ReSyncSyncFromRepl for SQliteCache thats happening that blocks the unity thread
            await System.Threading.Tasks.Task.Delay(50);

            // cache it for repeated access when on background thread
            m_dispatcher = Application.Current.Dispatcher;

            // Both flags drop before clearing, so readers can tell the package is not usable while
            // it reloads.
            IsLoaded = false;
            ResourcesLoaded = false;

            Logger.Trace("Package load start");

            // Clearing uses the same table filter as loading, so groups outside a partial reload
            // keep their data.
            Clear(specificTablesToLoad);

            // The notification stays visible during the load and is removed only after success; on
            // failure it stays with the error text.
            NotificationMessage nm = new NotificationMessage("Loading package");
            Global.Session.AddNotification(nm);

            Logger.Trace("Raising PackageLoadStart on UI thread");

            PublishLoadEvent(PackageLoadEvent.PackageLoadState.Start);

            try
            {
                nm.Detail = "Resources...";
                if (ShouldReload("resources", specificTablesToLoad))
                {
                    // ReloadList clears Items again and fills it from the cache through the
                    // dispatcher.
                    ReloadList("resources", Items, m_dispatcher);

                    // asynchronously loading images, possibly freeze afterwards because they're backed by stream
                    foreach (var res in Items)
                    {
                        // Freezing a BitmapImage makes it read-only and usable from threads other
                        // than the one that created it.
                        if (res.Image != null) res.Image.Freeze();
                    }

                    // Sorting goes through the dispatcher and is awaited, so GetResource sees the
                    // sorted order once this step finishes.
                    await m_dispatcher.InvokeAsync(SortResources);
                }
                else
                {
                    Logger.Trace("Skipping resource reload as not required");
                }

                if (ShouldReload("custom_fields", specificTablesToLoad))
                {
                    nm.Detail = "Custom fields...";
                    // we need to clear the items here on dispatcher thread and then reload, perhaps worth doing similar for others
                    List<CustomField> tempCustomFields = new List<CustomField>();
                    // The temporary list is filled first, so the bound collection only sees one
                    // clear followed by adds in Sort order on the UI thread.
                    ReloadList("custom_fields", tempCustomFields, m_dispatcher);

                    // then sort and add to custom fields on dispatcher thread
                    await m_dispatcher.InvokeAsync(() =>
                    {
                        CustomFields.Clear();
                        foreach (CustomField cf in tempCustomFields.OrderBy(c => c.Sort))
                        {
                            CustomFields.Add(cf);
                        }
                    });
                }


                if (ShouldReload("product_styles", specificTablesToLoad))
                {
                    nm.Detail = "Product styles...";
                    ReloadList("product_styles", ProductStyles, m_dispatcher);
                }
                else
                {
                    Logger.Trace("Skipping product styles reload as not required");
                }


                if (ShouldReload("visibility_settings", specificTablesToLoad))
                {
                    nm.Detail = "Visibility settings...";
                    ReloadList("visibility_settings", VisibilitySettings, m_dispatcher);
                }
                else
                {
                    Logger.Trace("Skipping visibility settings reload as not required");
                }


                if (ShouldReload("payment_options", specificTablesToLoad))
                {
                    nm.Detail = "Payment options...";
                    // The bound collection is emptied on the dispatcher before the cache is
                    // queried, so it stays empty until the sorted adds below.
                    await m_dispatcher.InvokeAsync(() =>
                    {
                        PaymentOptions.Clear();
                    });
                    // converts a collection into a list and sorts it
                    List<PaymentOption> paymentOptionLoadList = new List<PaymentOption>();
                    ReloadList("payment_options", paymentOptionLoadList, m_dispatcher);
                    
                    await m_dispatcher.InvokeAsync(() =>
                    {
                        // Payment options are added in name order using NaturalComparer, not in
                        // cache order.
                        foreach (var paymentOption in paymentOptionLoadList.OrderBy(p => p.Name, new NaturalComparer()))
                        {
                            PaymentOptions.Add(paymentOption);
                        }
                    });

                    // The temporary list is emptied once its items have been copied into
                    // PaymentOptions.
                    paymentOptionLoadList.Clear();
                    paymentOptionLoadList = null;

                }
                else
                {
                    Logger.Trace("Skipping payment options reload as not required");
                }

                if (ShouldReload("areas", specificTablesToLoad))
                {
                    nm.Detail = "Areas...";
                    ReloadList("areas", Areas, m_dispatcher);
                }
                else
                {
                    Logger.Trace("Skipping areas reload as not required");
                }


                if (ShouldReload("currencies", specificTablesToLoad))
                {
                    nm.Detail = "Currencies...";
                    ReloadList("currencies", Currencies, m_dispatcher);
                }
                else
                {
                    Logger.Trace("Skipping currencies reload as not required");
                }

                if (ShouldReload("calculation_workbooks", specificTablesToLoad))
                {
                    nm.Detail = "Calculation Workbooks...";
                    ReloadList("calculation_workbooks", CalculationWorkbooks, m_dispatcher);
                }
                else
                {
                    Logger.Trace("Skipping calculation workbooks reload as not required");
                }

                if (ShouldReload("product_fixed_properties", specificTablesToLoad))
                {
                    nm.Detail = "Product Fixed Properties...";

                    // we need to clear the items here on dispatcher thread and then reload, perhaps worth doing similar for others
                    List<qtProductFixedProperty> tempFixedProperties = new List<qtProductFixedProperty>();
                    // No dispatcher is passed, so the temporary list is filled on the current
                    // thread; only the copy into the bound collection goes to the UI thread.
                    ReloadList("product_fixed_properties", tempFixedProperties);

                    // then sort and add to fixed props on dispatcher thread
                    await m_dispatcher.InvokeAsync(() =>
                    {
                        ProductFixedProperties.Clear();
                        foreach (var fixedProp in tempFixedProperties.OrderBy(o => o.Sort))
                        {
                            ProductFixedProperties.Add(fixedProp);
                        }
                    });
                }
                else
                {
                    Logger.Trace("Skipping fixed properties reload as not required");
                }

                if (ShouldReload("mandatory_fields", specificTablesToLoad))
                {
                    nm.Detail = "Mandatory fields...";
					MandatoryFields.Clear();
	                List<qtPackageMandatoryField> tempMandatoryFields = new List<qtPackageMandatoryField>();
	                ReloadList("mandatory_fields", tempMandatoryFields);
	                // next, copy from local collection to package and deal with property changed

	                await m_dispatcher.InvokeAsync(() =>
	                {
		                MandatoryFields.Clear();
		                foreach (var field in tempMandatoryFields)
		                {
			                // Fields are added one at a time through AddField on the dispatcher,
			                // after the collection has been cleared there.
			                MandatoryFields.AddField(field);
		                }
	                });
                }
                else
                {
                    Logger.Trace("Skipping mandatory fields reload as not required");
                }

                // These defaults are ensured after every load, full or partial, so base currency,
                // default style and default visibility settings are always present afterwards.
                Currencies.EnsureBaseCurrency();
                ProductStyles.EnsureDefaultStyle();
                VisibilitySettings.EnsureAllDefaultSettings();

                ResourcesLoaded = true;

                // Runtime settings are rebuilt from this package on each load, after resources and
                // settings are in place and before products are loaded.
                Global.RuntimeSettings = new RuntimeSettings(this);

                if (ShouldReload("resources", specificTablesToLoad))
                {
                    // ResourcesLoaded is published only when the resources group took part in this
                    // load.
                    PublishLoadEvent(PackageLoadEvent.PackageLoadState.ResourcesLoaded);
                }

                if (ShouldReload("products", specificTablesToLoad))
                {
                    nm.Detail = "Products...";
                    // Products load synchronously on the current thread; each product is added to
                    // Global.ProductList through a blocking dispatcher call.
                    LoadProducts(nm);
                }
                else
                {
                    Logger.Trace("Skipping products reload as not required");
                }

                if (ShouldReload("price_lists", specificTablesToLoad)) { 
                    nm.Detail = "Price lists...";
                    ReloadList("price_lists", PriceLists, m_dispatcher);
                }
                else
                {
                    Logger.Trace("Skipping price lists reload as not required");
                }

				if (ShouldReload("price_list_prices", specificTablesToLoad))
                {
                    nm.Detail = "Prices...";
	                foreach (var pl in PriceLists)
	                {
		                // Prices are read per price list for the current company; only prices
		                // whose product is found in the freshly loaded product list are added.
		                var prices = Global.IntegrationManager.SQLiteDBCache.ExecuteAs<qtPriceListPrice>("select * from price_list_prices where fidCompany = {0} and fidPriceList = {1}", Global.Session.CompanyID, pl.idPriceList);
		                foreach (var price in prices)
		                {
		                    if (price.FindAssociatedProduct(Global.ProductList))
		                    {
		                        pl.Add(price);
		                    }
		                    // don't need to do anything else: associated / default products are set properly the
		                    // price list price list changed event which is handled in its collection changed event
		                    // base class ctor
		                }
		                // set not dirty because adding above means I can't have the 'don't read/save attribute'
		                pl.IsDirty = false;
	                }
                }
                else
                {
                    Logger.Trace("Skipping price list prices reload as not required");
                }

                // The sort and current list selection run when any of products, price lists or
                // prices were reloaded, since each of these can change which prices belong to the
                // current list.
                if (ShouldReload("products", specificTablesToLoad) || ShouldReload("price_lists", specificTablesToLoad) || ShouldReload("price_list_prices", specificTablesToLoad))
                {
                    await m_dispatcher.InvokeAsync(SortPriceLists);

                    // SortPriceLists leaves at most one list marked current, which SingleOrDefault
                    // depends on; with no current list the product update below is skipped.
                    qtPriceList currentList = PriceLists.SingleOrDefault(pl => pl.IsCurrent);
                    if (currentList != null)
                    {
                        foreach (qtProduct prod in Global.ProductList)
                        {
                            // Each product's dirty flag is put back after switching it to the
                            // current list, so the switch doesn't show up as an unsaved change.
                            bool wasDirty = prod.IsDirty;
                            prod.CurrentPriceListChanged(currentList);
                            prod.IsDirty = wasDirty;
                        }

                        Global.EditPriceList = currentList;
                    }

                    // Which price lists the user may use comes from the server API, not the cache;
                    // offline the server can't be asked, so every list counts as available.
                    int[] availablePriceLists = Global.Session.OfflineMode ? PriceLists.Select(pl => pl.idPriceList).ToArray() : await Global.APIClient.PriceLists.GetPriceListIDsForUser(Global.Session.UserID);
                    // Every list is given an availability flag, so lists the user may not use are
                    // marked unavailable and not left unset.
                    foreach (var pl in PriceLists)
                    {
                        pl.AvailableToUser = availablePriceLists.Contains(pl.idPriceList);
                    }
                }

                // These seed the system resources with default text when empty, running after
                // every load, partial or full.
                EnsureLeadSources();
				EnsureLeadRejectionReasons();
				EnsureRejectionReasons();

                EnsureEmailTemplate();

                Global.Session.RemoveNotification(nm);

                IsLoaded = true;

                // A successful load clears any pending price import, so no import audit is written
                // for data replaced by the load.
                PriceImportPendingSave = false;

                // A partial load reports the exact tables it covered; a full load reports
                // Completed.
                if (specificTablesToLoad != null && specificTablesToLoad.Any())
                    PublishLoadEvent(PackageLoadEvent.PackageLoadState.SpecificTablesLoaded, specificTablesToLoad);
                else
                    PublishLoadEvent(PackageLoadEvent.PackageLoadState.Completed);
			}
            catch (Exception ex)
            {
                // The exception is logged and turned into a Failed event; the returned Task still
                // completes normally, so awaiting callers see no exception.
                nm.Detail = "An error occurred loading the package, please inform your administrator.";
                Global.Session.RemoteLogTrace(ex);
                IsLoaded = false;
                ResourcesLoaded = false;

                PublishLoadEvent(PackageLoadEvent.PackageLoadState.Failed);
            }
        }

        /// <summary>
        /// The table list is copied into a new List, so subscribers don't share the caller's
        /// sequence.
        /// </summary>
        private void PublishLoadEvent(PackageLoadEvent.PackageLoadState state, IEnumerable<string> specificTables = null)
        {
            Global.EventAggregator.GetEvent<PackageLoadEvent>().Publish(new PackageLoadEvent()
            {
                State = state,
                TablesLoaded = specificTables != null ? specificTables.ToList() : null
            });
        }

        /// <summary>
        /// Only when the "EmailTemplate" system resource is blank, its text is taken from the
        /// embedded assembly resource whose name ends with "default_email_template.txt". Single
        /// throws if there is no such resource or more than one, and any exception is swallowed,
        /// leaving the template blank.
        /// </summary>
        private void EnsureEmailTemplate()
        {
            string defaultEmail = this.GetResourceText("EmailTemplate", qtPackageResource.PackageResouceType.System);
            if (string.IsNullOrWhiteSpace(defaultEmail))
            {
                try
                {
                    Assembly _assembly = Assembly.GetExecutingAssembly();
                    string resourceName = _assembly.GetManifestResourceNames().Single(str => str.EndsWith("default_email_template.txt"));

                    using (Stream stream = _assembly.GetManifestResourceStream(resourceName))
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        string result = reader.ReadToEnd();
                        SetResourceText("EmailTemplate", qtPackageResource.PackageResouceType.System, result);
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// The default lead sources are one entry per line, separated by CRLF, and are written only
        /// when the resource is blank.
        /// </summary>
        private void EnsureLeadSources()
        {
            string leadSources = this.GetResourceText("LeadSources", qtPackageResource.PackageResouceType.System);
            if (leadSources.IsNullOrWhiteSpace())
            {
                this.SetResourceText("LeadSources", qtPackageResource.PackageResouceType.System, "Email\r\nWebsite\r\nExisting Client\r\nPhone In");
            }
        }

        /// <summary>
        /// Same pattern as EnsureLeadSources for the lead rejection reason resource.
        /// </summary>
        private void EnsureLeadRejectionReasons()
        {
            string leadRejectionReasons = this.GetResourceText("LeadRejectionReasons", qtPackageResource.PackageResouceType.System);
            if (leadRejectionReasons.IsNullOrWhiteSpace())
            {
                this.SetResourceText("LeadRejectionReasons", qtPackageResource.PackageResouceType.System, "Unqualified Lead\r\nPoor Quality\r\nClient Not Interested\r\nIncorrect Enquiry");
            }
        }

        /// <summary>
        /// Same pattern for the general rejection reason resource.
        /// </summary>
        private void EnsureRejectionReasons()
        {
            string rejectionReasons = this.GetResourceText("RejectionReasons", qtPackageResource.PackageResouceType.System);
            if (rejectionReasons.IsNullOrWhiteSpace())
            {
                this.SetResourceText("RejectionReasons", qtPackageResource.PackageResouceType.System, "Price Too High\r\nLost to competitor\r\nClient not serious\r\nOther");
            }
        }

        /// <summary>
        /// generic reload of list of items from sqlite websql plugin
        /// if specificDispatcher provided, clear and reload list on that dispatcher, otherwise clear on any and reload on that thread
        /// </summary>
        private void ReloadList<T>(string tablename, ICollection<T> list, Dispatcher specificDispatcher = null)
        {
            // The list is cleared before querying, so on success it only holds the rows of this
            // table for the current company.
            ClearListDispatcherAware(list);
            IEnumerable<T> records = Global.IntegrationManager.SQLiteDBCache.ExecuteAs<T>($"select * from {tablename} where fidCompany = {Global.Session.CompanyID}");

            // Adds go through specificDispatcher only when it differs from the calling thread's
            // dispatcher; otherwise, or when none is given, items are added directly on the
            // calling thread.
            if (specificDispatcher != null && specificDispatcher != Dispatcher.CurrentDispatcher)
            {
                specificDispatcher.Invoke(() =>
                {
                    foreach (var record in records)
                    {
                        list.Add(record);
                    }
                });
            }
            else
            {
                foreach (var record in records)
                {
                    list.Add(record);
                }
            }
        }

        /// <summary>
        /// Nullable.Compare orders a null Sort before any value, so resources without a sort
        /// position come first; List.Sort is not stable, so resources with equal Sort may change
        /// relative order.
        /// </summary>
        public void SortResources()
        {
            Items.Sort(delegate(qtPackageResource r1, qtPackageResource r2) { return Nullable.Compare(r1.Sort, r2.Sort); });
        }

        /// <summary>
        /// Re-adds the price lists ordered by ValidTo then ValidFrom, picks one current list and
        /// restores each list's dirty flag to what it was before sorting. The current list is the
        /// last in sorted order whose whole-day validity covers now; for lists A valid days 1 to
        /// 365 and B days 150 to 180 with today day 160, the order is B then A and A is chosen.
        /// </summary>
        private void SortPriceLists()
        {
            // Dirty state is recorded by id first, because clearing and re-adding the lists below
            // can change the flags.
            HashSet<int> priceListsWithChanges = new HashSet<int>();
            foreach (qtPriceList pl in PriceLists.Where(l => l.IsDirty))
            {
                priceListsWithChanges.Add(pl.idPriceList);
            }

            List<qtPriceList> tSort = PriceLists.OrderBy(x => x.ValidTo).ThenBy(x => x.ValidFrom).ToList();
            PriceLists.Clear();
            foreach (qtPriceList o in tSort)
                PriceLists.Add(o);

            // the current price list is the last one within its validity period
            qtPriceList plCurrent = PriceLists.LastOrDefault(p => p.ValidFrom.BeginningOfDay() <= DateTime.Now && p.ValidTo.EndOfDay() >= DateTime.Now);
            if (plCurrent != null)
            {
                plCurrent.IsCurrent = true;
            }
            else
            {
                // With no list valid right now, LatestOrCurrent supplies the fallback.
                plCurrent = PriceLists.LatestOrCurrent();
                if (plCurrent != null) // timezone issues could result in the null price list being returned as pl outside valid date range
                    plCurrent.IsCurrent = true;
            }
            // As a last resort a single list is always made current, even when it is outside its
            // validity dates.
            if (plCurrent == null && PriceLists.Count == 1)
            {
                // users in a different timezone may be outside the valid dates of the only price list, so use it as current
                plCurrent = PriceLists.First();
                plCurrent.IsCurrent = true;
            }
            // Every other list is explicitly marked not current, so exactly one list is current
            // whenever any list was chosen.
            foreach (qtPriceList pl in PriceLists)
            {
                if (pl != plCurrent)
                    pl.IsCurrent = false;

                bool isDirty = priceListsWithChanges.Contains(pl.idPriceList);

                // drop the dirty flag if we didn't change anything in the price list
                pl.IsDirty = isDirty;
            }
        }

        /// <summary>
        /// Numbers the fields from zero in their present collection order.
        /// </summary>
        private void NumberCustomFields()
        {
            int i = 0;
            foreach (CustomField cf in this.CustomFields)
            {
                cf.Sort = i++;
            }
        }

        /// <summary>
        /// Chooses the product class from the row's UIType column, converted to ProductType with an
        /// EnumConverter; any value not listed falls back to defaultType.
        /// </summary>
        private Type ProductTypeSelector(Type defaultType, IDataReader reader)
        {
            EnumConverter ec = new EnumConverter(typeof(ProductType));
            ProductType pt = (ProductType)ec.ConvertFrom(reader["UIType"]);
            switch (pt)
            {
                case ProductType.Product:
                    return typeof(qtProduct);
                case ProductType.Check:
                    return typeof(qtProductCheck);
                case ProductType.Label:
                    return typeof(qtProductLabel);
                case ProductType.Radio:
                    return typeof(qtProductRadio);
                case ProductType.Combo:
                    return typeof(qtProductCombo);
                default:
                    return defaultType;
            }
        }

        /// <summary>
        /// Loads the top-level products (ParentID 0 or null) for the current company; LoadProduct
        /// adds their children recursively. The loader cache is held both locally, so finally can
        /// dispose it, and in m_productLoaderCache, so LoadProduct can use it. Any exception is
        /// rethrown into Load's catch.
        /// </summary>
        private void LoadProducts(NotificationMessage message)
        {
            try
            {
                ProductLoaderCache productLoaderCache = m_productLoaderCache = new ProductLoaderCache();
                try
                {
                    // Clearing runs synchronously on the UI thread because Global.ProductList is
                    // bound there.
                    Application.Current.Dispatcher.Invoke(() => Global.ProductList.Clear());

                    using (var reader = Global.IntegrationManager.SQLiteDBCache.GetDefaultReader("products", $"fidCompany = {Global.Session.CompanyID} and (ParentID = 0 or ParentID IS NULL)"))
                    {
                        // The loader cache is given the reader before the first Read; LoadProduct
                        // then asks it for properties, column names and ordinals.
                        productLoaderCache.Load(reader);

                        int i = 0;
                        while (reader.Read())
                        {
                            qtProduct product = LoadProduct(reader);
                            // Fixed properties are only applied to plain products, after
                            // LoadProduct has added their stored custom properties.
                            if (product.Type == ProductType.Product) EnsureFixedProperties(product);
                            // Updates the notification with a running count, e.g. "Products... 3
                            // loaded" after the third product.
                            message.Detail = $"Products... {++i} loaded";

                            // NOTE: we don't really need the add product dispatcher invoke here, we could rely on our collectionchanged, ie: add in one spot
                            Application.Current.Dispatcher.Invoke(() => Global.ProductList.Add(product));
                        }

                        m_productLoaderCache = null;
                    }
                }
                finally
                {
                    if (productLoaderCache != null) {
                        productLoaderCache.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates an instance of the class chosen by ProductTypeSelector and copies every mapped
        /// column of the current row into its properties, converting values to each property's
        /// type. Plain products then get their custom properties and image rows; every product gets
        /// its children, which are loaded recursively, and its image sync state.
        /// </summary>
        private qtProduct LoadProduct(IDataReader reader)
        {
            Type t = ProductTypeSelector(typeof(qtProduct), reader);
            qtProduct product = (qtProduct)Activator.CreateInstance(t);
            // Marks the product as belonging to this package; CountPackageChanges uses this flag
            // to decide which prices to count.
            product.m_ProductOfPackage = true;

			foreach (PropertyInfo pi in m_productLoaderCache.Properties)
			{
				string column = m_productLoaderCache.NameForProp(pi.Name);
				int ordinal = m_productLoaderCache.OrdinalForProp(column);

				// The image column is skipped here; the stored bytes are read later through
				// ReadStoredImage during image sync setup.
				if (column == "Image") // not included in the product query anymore, apparently
				{
					continue;
				}

				// A negative ordinal means the column is absent from the row, so the property
				// keeps its default value.
				if (ordinal >= 0)
				{
                    object value = reader[ordinal];

                    Type destType = pi.PropertyType;
					// Unwrapping nullable types lets Convert.ChangeType target the base type, e.g.
					// int? becomes int, since ChangeType can't convert to a Nullable type.
					destType = Nullable.GetUnderlyingType(destType) ?? destType;
					if (value is string && destType.IsEnum)
					{
                        try
                        {
                            // An unparsable enum name leaves the value as the original string.
                            value = Enum.Parse(destType, value as string);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else if (destType == typeof(Guid) && value is string)
					{
						Guid id;  
						// A string that is not a valid Guid is left as a string.
						if (Guid.TryParse((string)value, out id))
							value = id;
					}

					// Null and DBNull both set the property to null; everything else is converted
					// to the unwrapped property type.
					value = value != null && value != DBNull.Value ? Convert.ChangeType(value, destType) : null;
					pi.SetValue(product, value, null);
				}
			}

            if (product.Type == ProductType.Product)
            {
                // Custom properties are read in stored Sort order and added in that order.
                var properties = Global.IntegrationManager.SQLiteDBCache.ExecuteAs<qtCustomProductProperty>("select * from product_properties where fidCompany = {0} and fidProduct = {1} order by Sort", Global.Session.CompanyID, product.idProduct);
                foreach (qtCustomProductProperty cpp in properties)
                {
                    product.AddCustomProperty(cpp);
                }

                // The query omits the image data column, so only image metadata is loaded at this
                // point.
                var rows = Global.IntegrationManager.SQLiteDBCache.ExecuteAs<qtProductImage>("select idProductImage, fidProduct, fidCompany, Key, Hash from product_images where fidCompany= {0} and fidProduct = {1}", Global.Session.CompanyID, product.idProduct); 
                foreach (qtProductImage row in rows)
                {
                    // These images will not be fully loaded
                    // They can be accessed via getImage and these calls are async as we need to potentially get the image from server
                    // So lazy loading at that point
                    product.AddAttachedImage(row);
                }
            }

            // Each level opens its own child reader while the parent's reader is still open, and
            // children are read in Sort order.
            using (IDataReader childReader = Global.IntegrationManager.SQLiteDBCache.GetDefaultReader("products", $"fidCompany = {Global.Session.CompanyID} and ParentID = {product.idProduct} and (ParentID <> 0 and ParentID IS NOT NULL) ORDER By Sort"))
            {
                while (childReader.Read())
                {
                    product.AddChild(LoadProduct(childReader));
                }
            }

            InitializeProductImageSync(product);

            // Cleared last, so setting properties and adding children while loading doesn't count
            // as an unsaved change.
            product.IsDirty = false;

			return product;
        }

        // Rebuild every product's image sync state against the sqlite cache row as it stands right now.
        private void InitializeProductImageSync(qtProduct product)
        {
            // Cache and company are read once and captured by each record's stored image reader
            // below.
            GenericSQLiteDBCache cache = Global.IntegrationManager.SQLiteDBCache;
            int companyId = Global.Session.CompanyID;

            // The product itself and each attached image get their own sync state, keyed by their
            // own id and server table.
            foreach (SyncedRecord record in new SyncedRecord[] { product }.Concat(product.AttachedImages))
            {
                int id = record.ID;
                string table = record.ServerTableName;
                ProductImageSyncState state = ProductSaveSerialization.ImageState(record);

                // The delegate captures the connection, table, id and company, so the stored bytes
                // are read from the cache whenever InitializeSynced calls it.
                state.InitializeSynced(() => ReadStoredImage(cache.Connection, table, id, companyId));
            }
        }

        /// <summary>
        /// Reads one stored image blob with id and company passed as SQL parameters. The "products"
        /// table uses its idProduct key and Image column; any other table name is read using
        /// idProductImage and ImageData. A missing row or a NULL column gives null through the
        /// byte[] cast.
        /// </summary>
        private static byte[] ReadStoredImage(System.Data.SQLite.SQLiteConnection connection, string table, int id, int companyId)
        {
            string keyColumn = table == "products" ? "idProduct" : "idProductImage";
            string imageColumn = table == "products" ? "Image" : "ImageData";

            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = $"SELECT {imageColumn} FROM {table} WHERE {keyColumn} = @id AND fidCompany = @company";
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Parameters.AddWithValue("@company", companyId);
                return cmd.ExecuteScalar() as byte[];
            }
        }

        /// <summary>
        /// Brings a product's custom properties in line with the package's fixed property list:
        /// existing properties with a fixed name are marked fixed and given the fixed sort, help
        /// text and category, missing ones are added with the fixed default value, properties no
        /// longer in the list lose their fixed flag, and the collection is reordered by Sort.
        /// </summary>
        internal void EnsureFixedProperties(qtProduct product)
		{
            foreach (qtProductFixedProperty fixedProp in ProductFixedProperties)
            {
                qtCustomProductProperty prod = product.CustomProperties.FirstOrDefault(cp => cp.Name == fixedProp.Name);
                if (prod != null) 
                { 
                    // Each value is assigned only when it differs, so properties that already
                    // match are not written.
                    if (!prod.IsFixed) prod.IsFixed = true;
                    if (prod.Sort != fixedProp.Sort) prod.Sort = fixedProp.Sort;
                    if (prod.HelpText != fixedProp.HelpText) prod.HelpText = fixedProp.HelpText;
					if (prod.Category != fixedProp.Category) prod.Category = fixedProp.Category;
                }
                else
                {
                    product.AddCustomProperty(new qtCustomProductProperty()
                    {
                        Name = fixedProp.Name,
                        Value = fixedProp.DefaultValue,
                        IsFixed = true,
                        Sort = fixedProp.Sort,
						HelpText = fixedProp.HelpText,
						Category = fixedProp.Category
                    });
                }
            }

            // Any property still marked fixed whose name is no longer in the package's fixed list
            // is turned back into a normal property.
            foreach (qtCustomProductProperty prop in product.CustomProperties.Where(cp => cp.IsFixed))
            {
                if (!ProductFixedProperties.Any(pfp => pfp.Name == prop.Name)) 
                    prop.IsFixed = false;
            }

            // A sorted copy serves as the target order; List.Sort is not stable, so properties
            // with equal Sort may end up in either order.
            var sortedProperties = product.CustomProperties.ToList();
            sortedProperties.Sort((p1, p2) => p1.Sort.CompareTo(p2.Sort));

            // Each property is moved to its index in the sorted copy; with Sorts [3, 1, 2] as a,
            // b, c, moving a from 0 to 2 gives [b, c, a], and b and c are already in place.
            foreach (var prop in product.CustomProperties.ToList())
            {
                product.CustomProperties.Move(product.CustomProperties.IndexOf(prop), sortedProperties.IndexOf(prop));
            }
        }

#endregion

		/// <summary>
		/// Success is true with a null Error after a committed save, and false with the caught
		/// exception when the save fails.
		/// </summary>
		internal class SavePackageEventArgs : EventArgs
		{
			internal Exception Error { get; set; }
			internal bool Success { get; set; }

			internal SavePackageEventArgs(bool success, Exception ex)
			{
				Error = ex;
                Success = success;
            }
		}
	}
}
