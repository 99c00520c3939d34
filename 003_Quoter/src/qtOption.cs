/*
 * Holds one priced option of a quote (its products, payment options, custom fields, overheads and
 * pricing settings) and rolls them into a qtSummary. Setters for pricing inputs and change events
 * from products, the overhead and custom fields call CalcSummary. CalcSummary adds up the product
 * totals; applies markup, discount, gifts, overheads, settlement, a fixed price and tax; then
 * range-checks the resulting margin and markup. The m_suppressCalc flag is shared by the
 * constructors, AddProduct, the price list paths and CalcSummary itself, and holds back
 * recalculation while many values change. CalcSummary does nothing until Parent is set. Price
 * lists come from the global package, and a weakly held handler on the global change event fills
 * one in when none is resolved.
 */
using SytaBex.Models.CalculationMessages;
using Newtonsoft.Json;
using Quoter.AdvancedCalculation;
using Quoter.AdvancedCalculation.Configurators;
using Quoter.Calculation;
using Quoter.Extensions;
using Quoter.Integration;
using Quoter.LiveQuoteCalc;
using Quoter.QuoteView;
using Quoter.QuoteView.CalcMessagesView;
using Quoter.UtilityClasses;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;

namespace Quoter
{
    /// <summary>
    /// A quote has a number of options the following object is a single option.
    /// </summary>
    [XmlType("QuoteOption")]
    public class qtOption : ViewModel, IDisposable, ICalculationMessageContainer, ITransferIDRecord
    {
        // Explicit handler reference so we can unsubscribe at Dispose.
        private EventHandler _priceListChangedHandler;
        /// <summary>
        /// Set once by Dispose. Both the debounce handler and its timer tick check it, so a
        /// disposed option no longer recalculates.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// A fresh value per instance, including copies made by the copy constructor, which does
        /// not carry it over. ApplySavedTransferIds uses it as the key when looking up a stored
        /// idOption.
        /// </summary>
        public string TransferId { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Order matters here: the collections and the summary are created before any setter runs,
        /// because setters such as Currency and TaxPercent write to m_Summary and call CalcSummary.
        /// </summary>
        public qtOption()
        {
            // Suppress calc until the constructor is fully complete.
            m_suppressCalc = true;
            m_Products = new qtProducts();
            m_Summary = new qtSummary { ParentOption = this };
            m_PaymentOptions = new qtPaymentOptions();
            m_Overhead = new qtOverheads();
            // Global settings and package lookups are skipped at design time, leaving plain zero
            // defaults.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                Currency = Global.Package.Currencies.GetBaseCurrency();
                AttachOverheadEvent();

                // Text resources are parsed with fallbacks. A missing or unparsable tax percent
                // gives 15 and a missing overhead value gives 0. The three overhead enums are cast
                // from the parsed short.
                TaxPercent = Global.Package.GetResourceText("DefaultTaxPercent", qtPackageResource.PackageResouceType.System).SafeCultureConvertTo<Double>(15);
                Overhead.OverheadBase = (OverheadBaseEnum)Global.Package.GetResourceText("OverheadCalcBase", qtPackageResource.PackageResouceType.System).SafeTo<short>();
                Overhead.OverheadType = (OverheadTypeEnum)Global.Package.GetResourceText("OverheadValueType", qtPackageResource.PackageResouceType.System).SafeTo<short>();
                Overhead.OverheadCalc = (OverheadCalcTypeEnum)Global.Package.GetResourceText("OverheadCalcType", qtPackageResource.PackageResouceType.System).SafeTo<short>();
                Overhead.Value = Global.Package.GetResourceText("DefaultOverheadValue", qtPackageResource.PackageResouceType.System).SafeCultureConvertTo<Double>(0);

                // A configured default margin wins over a default markup. The Margin setter
                // derives Markup, so only one of them is assigned here. With neither configured,
                // Markup is 0.
                if (Global.RuntimeSettings.DefaultMarginPercent is decimal mm)
                    Margin = Convert.ToDouble(mm);
                else
                    Markup = Global.RuntimeSettings.DefaultMarkupPercent is decimal Markup_ ? Convert.ToDouble(Markup_) : 0;

                // Subscribed after the defaults are in place, so a global price list change only
                // ever finds a fully initialised option.
                SubscribeToPriceListChanges();

                // Resolve pricing after TaxPercent/Overhead defaults above so
                // any quote-level auto-calc is computed with final values.
                UseCurrentPriceListCommand_Execute(null);
            }
            // The price list assignment above can reach CurrentPriceListChanged, which may already
            // have cleared this flag and called CalcSummary. That call returns at once because
            // Parent is still null.
            m_suppressCalc = false;
        }

        /// <summary>
        /// Deep clones a qtOption.
        /// </summary>
        /// <param name="source"></param>
        public qtOption(qtOption source) : this()
        {
            // The parameterless constructor has already applied package defaults and picked the
            // current price list. The flag is set again because that constructor cleared it, so
            // the assignments below don't each recalculate.
            m_suppressCalc = true;
            TaxPercent = source.TaxPercent;
            Gifts = source.Gifts;
            Escalation = source.Escalation;
            DiscountPercent = source.DiscountPercent;
            Currency = source.Currency;
            AddGrossProfit = source.AddGrossProfit;
            // Markup is copied and the setter derives Margin from it. FixedSalesPrice, the min/max
            // and unlock values, and Name are not copied, so they keep their constructor values.
            Markup = source.Markup;
            SettlementValue = source.SettlementValue;

            ShowEscalation = source.ShowEscalation;
            // Overhead settings are copied field by field into this option's own qtOverheads,
            // whose change handler is already attached.
            Overhead.OverheadType = source.Overhead.OverheadType;
            Overhead.OverheadBase = source.Overhead.OverheadBase;
            Overhead.Value = source.Overhead.Value;
            Overhead.OverheadCalc = source.Overhead.OverheadCalc;

            foreach (PaymentOption po in source.PaymentOptions)
            {
                // Each payment option is cloned, so the copies change independently of the source.
                PaymentOptions.Add(po.Clone() as PaymentOption);
            }
            foreach (qtProduct product in source.Products)
            {
                // A product with a configuration workbook keeps its existing prices. All other
                // products are repriced from this option's current price list when AddProduct
                // runs.
                bool preserveCurrentPrices = product.ConfigurationWorkbook != null;
                qtProduct clone = null;
                // qtProductCustom is checked first, so custom products are copied with their own
                // constructor and keep their type.
                if (product is qtProductCustom)
                    clone = new qtProductCustom(product);
                else
                    clone = new qtProduct(product);

                if (preserveCurrentPrices)
                    clone.CopyCurrentPriceValuesFrom(product);

                // These two copies run for every product, whether or not it has a workbook.
                clone.CopyCurrentVsProposedFrom(product);
                clone.CopyCalculationWorkbookFilesFrom(product);

                // Reuse the normal product add path, but preserve copied prices
                AddProduct(clone, null, null, preserveCurrentPrices);
            }

            // AddProduct clears the suppression flag on each call, so recalculation is live again
            // by this point. It still returns early while the copy has no Parent.
            AttachCustomFields();

            foreach (var cf in CustomFields)
            {
                // Values are matched by field name after the package fields are attached. The
                // first source field with a matching name wins, and fields with no match keep
                // their defaults.
                var source_cf = source.CustomFields.FirstOrDefault(c => c.Name == cf.Name);
                if (source_cf != null)
                {
                    cf.Value = source_cf.Value;
                    cf.NumericValue = source_cf.NumericValue;
                }
            }
            m_suppressCalc = false;
        }

        /// <summary>
        /// Wires a product into this option and inserts it, then recalculates once and raises
        /// ProductAdded with the product as sender. sourcePriceList is only adopted when the option
        /// is empty, so the first product can set the list for later ones. With
        /// preserveCurrentPrices, once-off price list items are built from the product's existing
        /// prices instead of repricing it from CurrentPriceList.
        /// </summary>
        internal void AddProduct(qtProduct p, qtPriceList sourcePriceList = null, int? insertIndex = null, bool preserveCurrentPrices = false)
        {
            // The flag is a plain bool, not a counter. The SuppressCalculation(false) further down
            // clears it even if a caller had set it before this call.
            SuppressCalculation(true);
            if(Products.Count == 0)
            {
                if(sourcePriceList != null)
                {
                    CurrentPriceList = sourcePriceList;
                }
            }
            p.HideAccessoriesIfMany();
            AttachEvent(p);
            p.Option = this;
            p.ResetParent();
            p.AttachCustomFields();
            if (preserveCurrentPrices)
                p.CreateOnceOffPriceListItems();
            else
                p.CurrentPriceListChanged(CurrentPriceList);

            // Insert at the requested index; clamp into valid range `[0, Count]`.
            int insertAt = Math.Max(0, Math.Min(insertIndex ?? Products.Count, Products.Count));
            // Example: with 3 products, an index of 10 becomes 3 (append), -2 becomes 0, and null
            // appends.
            Products.Insert(insertAt, p);

            SuppressCalculation(false);

            // Totals are recomputed before ProductAdded fires, so handlers see them updated. The
            // refresh command is re-evaluated because it needs at least one product.
            CalcSummary();
            m_RefreshPricingCommand?.InvalidateCanExecute();
            ProductAdded?.Invoke(p, null);
        }

        /// <summary>
        /// Reverses AddProduct. The handler is detached first so the removal queues no debounced
        /// recalc, then totals are recomputed. Delegate removal matches on target and method, so
        /// this new delegate removes the one added in AttachEvent. The product is not disposed
        /// here.
        /// </summary>
        internal void RemoveProduct(qtProduct p)
        {
            p.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(ChildPropertyChanged);
            Products.Remove(p);
            p.Option = null;
            CalcSummary();
            m_RefreshPricingCommand?.InvalidateCanExecute();
        }

        internal void AttachEvent(qtProduct p)
        {
            // Every product change whose name is not in IgnorePropertiesForRecalc schedules a
            // debounced CalcSummary through ChildPropertyChanged.
            p.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ChildPropertyChanged);
        }

        /// <summary>
        /// Overhead edits go through the same debounced path as product edits. This method is only
        /// called from the constructor, on the instance created there.
        /// </summary>
        internal void AttachOverheadEvent()
        {
            if (m_Overhead != null)
                m_Overhead.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ChildPropertyChanged);
        }

        /// <summary>
        /// Adds the package's option-level custom fields to CustomFields, then hooks each one.
        /// Removing before adding keeps exactly one subscription per field when this runs more than
        /// once.
        /// </summary>
        internal void AttachCustomFields()
        {
            CustomFieldViewModel.AttachPackageFields(CustomFields, CustomFieldAppliesToEnum.Option);
            foreach (var r in CustomFields)
            {
                r.PropertyChanged -= OnCustomFieldPropertyChanged;
                r.PropertyChanged += OnCustomFieldPropertyChanged;
            }
        }

        // The handler only holds a weak reference to this option and is kept
        // so Dispose can unsubscribe synchronously.
        private void SubscribeToPriceListChanges()
        {
            // Already subscribed, so a second handler would run twice per event.
            if (_priceListChangedHandler != null) return;
            // Only a weak reference is captured, so the static event does not keep a discarded
            // option alive. Once the option is collected, the handler removes itself on the next
            // event.
            var weakOption = new WeakReference<qtOption>(this);
            // Declared before it is assigned so the lambda can refer to itself when unsubscribing.
            EventHandler handler = null;
            handler = (sender, args) =>
            {
                if (weakOption.TryGetTarget(out var target))
                {
                    target.OnGlobalPriceListChanged(sender, args);
                }
                else
                {
                    Global.PriceListChanged -= handler;
                }
            };
            _priceListChangedHandler = handler;
            Global.PriceListChanged += handler;
        }

        /// <summary>
        /// Reacts only when no price list is resolved yet. With a stored id, assigning the property
        /// to itself reruns the fidPriceList setter, which searches the updated lists again. With
        /// no id, the latest list for the user is taken through the normal assignment path, which
        /// also reprices the products.
        /// </summary>
        private void OnGlobalPriceListChanged(object sender, EventArgs e)
        {
            if (CurrentPriceList == null)
            {
                if (fidPriceList != 0)
                {
                    fidPriceList = fidPriceList;
                }
                else
                {
                    UseCurrentPriceListCommand_Execute(null);
                }
            }
        }

        /// <summary>
        /// Filled by ApplySavedTransferIds when its map contains this option's TransferId.
        /// </summary>
        public int idOption { get; set; }

        /// <summary>
        /// Looks up this option's own id, then passes the same map to each product, payment option
        /// and custom field, treating null collections as empty. An option whose TransferId is
        /// absent from the map keeps its current idOption.
        /// </summary>
        public void ApplySavedTransferIds(Dictionary<string, int> savedTransferIds)
        {
            if (savedTransferIds.TryGetValue(TransferId, out var id))
            {
                idOption = id;
            }
            foreach (var item in
                ((Products?.Cast<ITransferIDRecord>() ?? Enumerable.Empty<ITransferIDRecord>())
                .Concat(PaymentOptions?.Cast<ITransferIDRecord>() ?? Enumerable.Empty<ITransferIDRecord>())
                .Concat(CustomFields?.Cast<ITransferIDRecord>() ?? Enumerable.Empty<ITransferIDRecord>())))
            {
                item.ApplySavedTransferIds(savedTransferIds);
            }
        }

        #region Properties
        /// <summary>
        /// True while the shared counter says message updates are held. The message collection's
        /// change handler reads it.
        /// </summary>
        private bool m_SuspendCalculationMessageUpdates { get => CalculationMessageSuspension.IsSuspended(ref m_SuspendCalculationMessageUpdateCount); }

        /// <summary>
        /// Nested calls share one counter. The collection's notifications are paused or resumed
        /// only when Suspend or Resume returns true, and the view is refreshed once at that resume
        /// rather than once per message.
        /// </summary>
        public void SuspendCalculationMessageUpdates(bool suspend)
        {
            if (suspend)
            {
                if (CalculationMessageSuspension.Suspend(ref m_SuspendCalculationMessageUpdateCount))
                {
                    (CalculationMessages as BulkObservableCollection<CalculationMessage>)?.SuspendNotifications();
                }
            }
            else
            {
                if (CalculationMessageSuspension.Resume(ref m_SuspendCalculationMessageUpdateCount))
                {
                    (CalculationMessages as BulkObservableCollection<CalculationMessage>)?.ResumeNotifications();
                    RaisePropertyChanged(nameof(CalculationMessages));

                    // The messages view model is created at the first effective resume and
                    // announced so bindings pick it up. The CalcMessagesVM getter never creates
                    // it.
                    if (_CalcMessagesVM == null)
                    {
                        _CalcMessagesVM = new CalcMessagesViewModel();
                        RaisePropertyChanged(nameof(CalcMessagesVM));
                    }
                    _CalcMessagesVM.OnSourceChanged(CalculationMessages);
                }
            }
        }

        /// <summary>
        /// Product list for the current option.
        /// </summary>
        public qtProducts Products { get => m_Products; set => SetValue(ref m_Products, value); }

        public string Name { get => m_Name; set => SetValue(ref m_Name, value); }

        public double Markup
        {
            get => m_Markup;
            set
            {
                if (m_Markup != value)
                {
                    // Example: Markup 25 gives 0.25 / 1.25 = 0.2, so Margin is 20. The fields are
                    // written directly so the Margin setter does not run and convert back.
                    m_Markup = value;
                    // Use rounded margin to avoid floating-point drift when
                    // round-tripping (Markup -> Margin -> back to Markup).
                    m_Margin = Math.Round(m_Markup / 100 / (1 + m_Markup / 100), 5) * 100;
                    // Editing markup takes the quote out of the "fixed sales price" state.
                    m_FixedSalesPrice = null;
                    // All three are announced because the fields were changed without their
                    // setters. CalcSummary then reprices with the new markup.
                    RaisePropertyChanged(nameof(Markup));
                    RaisePropertyChanged(nameof(Margin));
                    RaisePropertyChanged(nameof(FixedSalesPrice));
                    CalcSummary();
                }
            }
        }

        public double Margin
        {
            get => m_Margin;
            set
            {
                if (m_Margin != value)
                {
                    m_Margin = value;
                    // The inverse of the Markup conversion: Margin 20 gives 0.2 / 0.8 * 100 = 25
                    // Markup, rounded to 5 decimals. As with Markup, editing it drops any fixed
                    // sales price.
                    m_Markup = Math.Round(m_Margin / 100 / (1 - m_Margin / 100) * 100, 5);
                    m_FixedSalesPrice = null;
                    RaisePropertyChanged(nameof(Margin));
                    RaisePropertyChanged(nameof(Markup));
                    RaisePropertyChanged(nameof(FixedSalesPrice));
                    CalcSummary();
                }
            }
        }

        public double TaxPercent
        {
            get { return m_TaxPercent; }
            set
            {
                // CalcSummary is called outside SetValue, so it runs on every assignment even when
                // the value is unchanged. SettlementValue, Gifts and DiscountPercent behave the
                // same way.
                SetValue(ref m_TaxPercent, value);
                CalcSummary();
            }
        }

        /// <summary>
        /// ShowEscalation and Escalation are stored and serialised but are not read by CalcSummary.
        /// </summary>
        public bool ShowEscalation
        {
            get { return m_ShowEscalation; }
            set { SetValue(ref m_ShowEscalation, value); }
        }

        public qtPaymentOptions PaymentOptions
        {
            get { return m_PaymentOptions; }
            set
            {
                SetValue(ref m_PaymentOptions, value);
            }
        }

        public qtSummary Summary
        {
            get { return m_Summary; }
            set
            {
                SetValue(ref m_Summary, value);
                // The option registers itself as owner of whichever summary is assigned, so the
                // summary can reach back to it.
                value.ParentOption = this;
            }
        }

        public double SettlementValue
        {
            get { return m_SettlementValue; }
            set
            {
                SetValue(ref m_SettlementValue, value);
                CalcSummary();
            }
        }

        public double Escalation
        {
            get { return m_Escalation; }
            set { SetValue(ref m_Escalation, value); }
        }

        public double Gifts
        {
            get { return m_Gifts; }
            set
            {
                SetValue(ref m_Gifts, value);
                CalcSummary();
            }
        }

        public double DiscountPercent
        {
            get { return m_DiscountPercent; }
            set
            {
                SetValue(ref m_DiscountPercent, value);
                CalcSummary();
            }
        }

        public bool OptionAccepted
        {
            get { return m_OptionAccepted; }
            set
            {
                // The previous value is captured so AcceptanceChanged fires only on a real change,
                // after the property change has been raised.
                var orgVal = m_OptionAccepted;
                SetValue(ref m_OptionAccepted, value);
                if (orgVal != value)
                {
                    AcceptanceChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        [XmlIgnore]
        public bool QuoteRejected
        {
            get { return m_QuoteRejected; }
            set { SetValue(ref m_QuoteRejected, value); }
        }

        [XmlIgnore]
        public bool OtherOptionAccepted
        {
            get { return m_OtherOptionAccepted; }
            set { SetValue(ref m_OtherOptionAccepted, value); }
        }

        /// <summary>
        /// Replacing the instance does not move the change handler. AttachOverheadEvent hooked the
        /// object that existed at construction.
        /// </summary>
        public qtOverheads Overhead { get { return m_Overhead; } set { SetValue(ref m_Overhead, value); CalcSummary(); } }

        [XmlIgnore]
        public qtCurrency Currency
        {
            get { return m_Currency; }
            set
            {
                bool changed = false;
                if (m_Currency != value)
                {
                    m_Currency = value;
                    changed = true;
                }
                // The summary's currency is reassigned even when unchanged, keeping it in step
                // with this option. Updating payment options and recalculating follow only on a
                // real change.
                m_Summary.Currency = m_Currency;
                if (changed)
                {
                    RaisePropertyChanged(nameof(Currency));
                    foreach (var p in PaymentOptions)
                    {
                        p.Currency = value;
                    }
                    CalcSummary();
                }
            }
        }

        [XmlIgnore]
        public qtQuote Parent
        {
            // CalcSummary does nothing while Parent is null, and the pricing and copy commands
            // dereference it, so an option must belong to a quote before it prices anything.
            get { return m_Parent; }
            set { SetValueIfChanged(ref m_Parent, value); }
        }

        public double AddGrossProfit
        {
            get { return m_AddGrossProfit; }
            set
            {
                // Guarded so that an unchanged value neither raises a change nor recalculates.
                if (m_AddGrossProfit != value)
                {
                    SetValue(ref m_AddGrossProfit, value);
                    CalcSummary();
                }
            }
        }

        public double? FixedSalesPrice
        {
            get { return m_FixedSalesPrice; }
            set
            {
                if(m_FixedSalesPrice != value)
                {
                    // Zero is normalised to null, so entering 0 clears the fixed price instead of
                    // pricing the option at nothing. The comparison above runs first, so a 0
                    // arriving over null still reaches SetValue and recalculates.
                    if(value == 0)
                    {
                        value = null;
                    }
                    SetValue(ref m_FixedSalesPrice, value);
                    CalcSummary();
                }
            }
        }

        /// <summary>
        /// Unlock state and limits are only read by UpdateMarginRangeSummary. Changing them does
        /// not recalculate by itself.
        /// </summary>
        public bool MarginRangeUnlocked { get => m_MarginRangeUnlocked; set { SetValue(ref m_MarginRangeUnlocked, value); }}

        public string MarginRangeUnlockedBy { get => m_MarginRangeUnlockedBy; set => SetValue(ref m_MarginRangeUnlockedBy, value); }
        public decimal? MinMargin
        {
            get { return m_MinMargin; }
            set { SetValue(ref m_MinMargin, value); }
        }
        public decimal? MaxMargin
        {
            get { return m_MaxMargin; }
            set { SetValue(ref m_MaxMargin, value); }
        }

        /// <summary>
        /// As with the margin range, these markup limits only take effect at the next CalcSummary
        /// through UpdateMarkupRangeSummary.
        /// </summary>
        public bool MarkupRangeUnlocked { get => m_MarkupRangeUnlocked; set { SetValue(ref m_MarkupRangeUnlocked, value); } }

        public string MarkupRangeUnlockedBy { get => m_MarkupRangeUnlockedBy; set => SetValue(ref m_MarkupRangeUnlockedBy, value); }
        public decimal? MinMarkup
        {
            get { return m_MinMarkup; }
            set { SetValue(ref m_MinMarkup, value); }
        }
        public decimal? MaxMarkup
        {
            get { return m_MaxMarkup; }
            set { SetValue(ref m_MaxMarkup, value); }
        }

        /// <summary>
        /// Written by CalcSummary as SalesPrice / BasePrice. For example, 1250 over 1000 gives
        /// 1.25.
        /// </summary>
        public double MarkupFactor { get => m_MarkupFactor; set { SetValueIfChanged(ref m_MarkupFactor, value); } }

        public Collection<CalculationMessage> CalculationMessages
        {
            get
            {
                // Created lazily as a BulkObservableCollection so SuspendCalculationMessageUpdates
                // can pause its notifications. The local shares the field's name, hence the this.
                // qualifier when storing it. A collection assigned through the setter gets no
                // forwarding handler.
                if (m_CalculationMessages == null)
                {
                    var m_CalculationMessages = new BulkObservableCollection<CalculationMessage>();
                    // Each collection change refreshes the messages view model unless updates are
                    // suspended. Changes made while suspended are pushed in one go on resume.
                    m_CalculationMessages.CollectionChanged += (a, b) =>
                    {
                        if (!m_SuspendCalculationMessageUpdates)
                        {
                            _CalcMessagesVM?.OnSourceChanged(CalculationMessages);
                        }
                    };
                    this.m_CalculationMessages = m_CalculationMessages;
                }
                return m_CalculationMessages;
            }
            set
            {
                SetValue(ref m_CalculationMessages, value);
            }
        }

        [System.Text.Json.Serialization.JsonIgnore]
        [XmlIgnore]
        public CalcMessagesViewModel CalcMessagesVM
        {
            // Stays null until the first effective resume of message updates creates it.
            get
            {
                return _CalcMessagesVM;
            }
        }

        [XmlIgnore]
        public qtPriceList CurrentPriceList
        {
            get
            {
                return m_CurrentPriceList;
            }
            set
            {
                // Null and the same list are ignored, so a list cannot be cleared this way. A real
                // change reprices every product and recalculates through CurrentPriceListChanged.
                if (m_CurrentPriceList != value && value != null)
                {
                    SetValue(ref m_CurrentPriceList, value);
                    CurrentPriceListChanged();
                }
            }
        }

        /// <summary>
        /// The option's own list stays selectable even when it is no longer available to the user.
        /// With no package lists, the result is empty.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<qtPriceList> AvailablePriceListsForUser => Global.Package.PriceLists?.Where(p => p.AvailableToUser || p.idPriceList == fidPriceList)
                                                                       ?? Enumerable.Empty<qtPriceList>();

        /// <summary>
        /// CurrentPriceList is excluded from XML, so this id is what XML serialization writes and
        /// reads for the list. The getter prefers the resolved list's ID. The setter keeps the raw
        /// id and resolves it to an exact match, or else the latest list for the user. It assigns
        /// the field directly, so unlike CurrentPriceList it does not reprice products.
        /// </summary>
        public int fidPriceList
        {
            get => m_CurrentPriceList != null ? m_CurrentPriceList.ID : m_fidPriceList;
            set
            {
                m_fidPriceList = value;
                if (Global.Package.PriceLists != null)
                {
                    var priceList = Global.Package.PriceLists.SingleOrDefault(p => p.idPriceList == value) ?? Global.Package.PriceLists.LatestOrCurrentForUser();
                    if (priceList != null) SetValue(ref m_CurrentPriceList, priceList);
                }
            }
        }
        public string PriceListName
        {
            // The stored name is returned only while no list is resolved, so a loaded name still
            // shows when its list cannot be found.
            get => CurrentPriceList?.Name ?? m_PriceListName;
            set => m_PriceListName = value;
        }

        [XmlIgnore]
        public DelegateCommand CopyOptionCommand { get { if (m_CopyOptionCommand == null) m_CopyOptionCommand = new DelegateCommand(CopyOptionCommand_Execute); return m_CopyOptionCommand; } }
        /// <summary>
        /// Copies through the deep-copy constructor and names the copy after the next position:
        /// with 3 options, the copy is Option 4. Parent is read without a null check, so the option
        /// must be attached.
        /// </summary>
        private void CopyOptionCommand_Execute(object commandParameter)
        {                      
            int i = Parent.Options.Count + 1;
            string n = "Option " + i;
            var qo = new qtOption(this);
            qo.Name = n; 
            Parent.AddOption(qo);
        }

        /// <summary>
        /// Uses the refresh command's CanExecute, so both are enabled under the same conditions.
        /// Only the refresh command is re-evaluated when products are added or removed.
        /// </summary>
        public DelegateCommand UseCurrentPriceListCommand { get { if (m_UseCurrentPriceListCommand == null) m_UseCurrentPriceListCommand = new DelegateCommand(UseCurrentPriceListCommand_Execute, RefreshPricingCommand_CanExecute); return m_UseCurrentPriceListCommand; } }
        /// <summary>
        /// Does nothing when no list is available, leaving any existing list in place. The
        /// constructor and the global change handler also call it.
        /// </summary>
        private void UseCurrentPriceListCommand_Execute(object commandParameter)
        {
            var priceList = Global.Package.PriceLists.LatestOrCurrentForUser();
            if (priceList != null)
                CurrentPriceList = priceList;
        }

        public DelegateCommand RefreshPricingCommand { get { if (m_RefreshPricingCommand == null) m_RefreshPricingCommand = new DelegateCommand(RefreshPricingCommand_Execute, RefreshPricingCommand_CanExecute); return m_RefreshPricingCommand; } }
        private bool RefreshPricingCommand_CanExecute(object commandParameter)
        {
            // Requires a list, at least one product, a revision that is unlocked or approvable by
            // this user, and the latest version of the quote. It reads Parent.ApprovalInfo
            // directly, so it expects the option to be attached.
            return (CurrentPriceList != null && Products != null && Products.Count > 0 && (!Parent.ApprovalInfo.RevisionLocked || Parent.CanApproveThisQuote) && Parent.ApprovalInfo.IsLatestVersion);
        }
        private void RefreshPricingCommand_Execute(object commandParameter)
        {
            // Only a Yes answer proceeds. Products are then repriced with calculation held, and
            // the totals are computed once.
            if (MessageBox.Show("This will fetch the latest pricing for all products in this option. Are you sure you want to continue?", "Refresh Pricing", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;

            SuppressCalculation(true);
            if (CurrentPriceList != null)
            {
                foreach (var product in Products)
                {
                    product.CurrentPriceListChanged(CurrentPriceList);
                }
            }
            SuppressCalculation(false);
            CalcSummary();
        }


        public DelegateCommand PasteCommand { get { if (m_PasteCommand == null) m_PasteCommand = new DelegateCommand(PasteCommand_Execute); return m_PasteCommand; } }
        private void PasteCommand_Execute(object commandParameter)
        {
            try
            {
                // Only comma-separated clipboard data is used, and anything else does nothing. The
                // empty custom product is added before the dialog opens, so it is already part of
                // the option while the dialog fills it.
                var dataObj = Clipboard.GetDataObject();
                var format = DataFormats.CommaSeparatedValue;
                if (dataObj != null && dataObj.GetDataPresent(format))
                {
                    object mydata = dataObj.GetData(format);
                    string csvData = mydata.SafeTo<string>();

                    // Set configctor from clipboard
                    var c = new qtProductCustom();
                    AddProduct(c);
                    var configctor = new ConfigDialog { Owner = Application.Current.MainWindow };
                    configctor.SetProduct(c);
                    configctor.SetCSVData(csvData);                                        
                    configctor.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including clipboard access, is logged and reported with a generic
                // message rather than propagated.
                Global.Session.RemoteLogTrace(ex);
                MessageBox.Show("An error occurred during the paste operation.");
            }
        }

        #endregion

        private qtOverheads m_Overhead = null;
        private double m_Markup;
        private double m_Margin;
        private double m_TaxPercent;
        private bool m_ShowEscalation;
        private qtPaymentOptions m_PaymentOptions;
        private qtSummary m_Summary;
        private double m_SettlementValue;
        private double m_Escalation;
        private double m_Gifts;
        private double m_DiscountPercent;

        private bool m_OptionAccepted;
        private bool m_QuoteRejected;
        private bool m_OtherOptionAccepted;

        private qtProducts m_Products;
        private qtCurrency m_Currency;

        private qtQuote m_Parent;
        private string m_Name;
        private double m_AddGrossProfit;
        /// <summary>
        /// Null means no fixed price. Both the Markup and Margin setters reset it to null.
        /// </summary>
        private double? m_FixedSalesPrice;

        // margin range
        private bool m_MarginRangeUnlocked = false;
        private string m_MarginRangeUnlockedBy;
        private decimal? m_MinMargin;
        private decimal? m_MaxMargin;

        // markup range
        private bool m_MarkupRangeUnlocked = false;
        private string m_MarkupRangeUnlockedBy;
        private decimal? m_MinMarkup;
        private decimal? m_MaxMarkup;

        private double m_MarkupFactor;
        /// <summary>
        /// Nesting depth for SuspendCalculationMessageUpdates, passed by ref to
        /// CalculationMessageSuspension.
        /// </summary>
        private int m_SuspendCalculationMessageUpdateCount = 0;
        private Collection<CalculationMessage> m_CalculationMessages;

        private CalcMessagesViewModel _CalcMessagesVM;
        private qtPriceList m_CurrentPriceList;
        /// <summary>
        /// The requested id, kept for when no list object is resolved.
        /// </summary>
        private int m_fidPriceList;
        /// <summary>
        /// The name read from storage, shown only while CurrentPriceList is null.
        /// </summary>
        private string m_PriceListName;

        private DelegateCommand m_CopyOptionCommand = null;
        private DelegateCommand m_UseCurrentPriceListCommand = null;
        private DelegateCommand m_RefreshPricingCommand = null;
        private DelegateCommand m_PasteCommand = null;
        private ObservableCollection<CustomFieldViewModel> m_CustomFields = new ObservableCollection<CustomFieldViewModel>();
        /// <summary>
        /// Shared guard for CalcSummary, set during bulk changes or a calculation and cleared by
        /// whoever set it. CalcSummary skips while it is set unless called for its internal second
        /// pass.
        /// </summary>
        private bool m_suppressCalc = false;

        public ObservableCollection<CustomFieldViewModel> CustomFields
        {
            get { return m_CustomFields; }
            set
            {
                SetValue(ref m_CustomFields, value);
            }
        }

        [XmlIgnore]
        public Visibility ShowCustomFields { get { return m_CustomFields == null || m_CustomFields.Count == 0 ? Visibility.Collapsed : Visibility.Visible; } }

        #region Internal

        [XmlIgnore]
        internal bool CanAddProducts { get { return !(Parent?.ApprovalInfo?.RevisionLocked ?? false) || (Parent?.CanApproveThisQuote ?? false); } }

        /// <summary>
        /// Sets the flag directly with no nesting count, so true and false calls from different
        /// callers must not overlap.
        /// </summary>
        internal void SuppressCalculation(bool calc)
        {
            m_suppressCalc = calc;
        }

        /// <summary>
        /// ProductAdded is raised with the added product as sender and null arguments.
        /// </summary>
        internal event EventHandler ProductAdded;
        internal event EventHandler AcceptanceChanged;
        internal event EventHandler OptionCalculated;
        internal event EventHandler OptionsChanged;

        /// <summary>
        /// Recomputes every figure in Summary from the products and option settings, and returns
        /// the summed product base price without custom fields. It returns 0 when suppressed or
        /// unattached. Inputs are combined in a fixed order: product sums, custom fields, markup on
        /// the custom base, discount, line discounts, gifts and added gross profit, sales-price
        /// custom fields, overheads, settlement, fixed price and tax. If the calculator asks for
        /// it, the whole pass runs once more.
        /// </summary>
        internal double CalcSummary(bool performingInternalRecalc = false)
        {
            if (m_suppressCalc && !performingInternalRecalc)
                return 0;
            if (Parent == null)
                return 0;
            // Held for the whole run, so Summary writes and product updates that raise events
            // don't start another calculation.
            m_suppressCalc = true;
            CalulationEngine calc_engine;
            foreach(qtProduct p in Products)
            {
                // Every product record, nested ones included, has notifications muted until the
                // end of this method, where they are resumed.
                foreach (qtProduct child in p.EnumerateRecords().Where(r => r is qtProduct).Cast<qtProduct>())
                {
                    child.SuppressPropertyChange(true);
                }
            }

            double basePrice = 0;
            double customBasePricePropertyAdded = 0;
            double customSalesPricePropertyAdded = 0;
            double customMonthlyPricePropertyAdded = 0;
            double customOnceOffPricePropertyAdded = 0;
            double salesPrice = 0;
            double discountVal = 0;
            double monthly = 0;
            double totalDiscount = 0;
            double onceOff = 0;
            double retailPrice = 0;
            double sourceCost = 0;
            double monthlyCost = 0;
            double monthlyRetail = 0;
            double onceOffCost = 0;
            double onceOffRetail = 0;
            StringBuilder customFieldAddedToBaseToolTip = new StringBuilder("Includes custom fields:" + Environment.NewLine);
            StringBuilder customFieldAddedMonthlyToolTip = new StringBuilder("Includes custom fields:" + Environment.NewLine);
            StringBuilder customFieldAddedOnceOffToolTip = new StringBuilder("Includes custom fields:" + Environment.NewLine);
            StringBuilder customFieldAddedSalesToolTip = new StringBuilder("Includes custom fields:" + Environment.NewLine);

            var calc = new Calculator();
            // The calculator passes run only if some product is calculated. All inputs are fed
            // before any output is read, so each product's output can depend on every input.
            if (Products.Any(p => p.IsCalculated))
            {
                foreach (var product in Products)
                {
                    calc.InputProduct(product);
                }

                foreach (var product in Products)
                {
                    calc.OutputProduct(product);
                }

            }

            foreach (qtProduct p in Products)
            {     
                // Update calc states for hardcoded logic
                foreach (qtProduct child in p.EnumerateRecords().Where(r => r is qtProduct).Cast<qtProduct>())
                {
                    // Order matters: IncludeInQuote comes from selection up the parent chain, and
                    // TotalQuantity uses it, so excluded records count as 0.
                    child.ControlEnabled = child.ShouldControlBeEnabled();
                    child.IncludeInQuote = child.IsSelectedWithParents();
                    child.TotalQuantity = child.IncludeInQuote ? child.CalcTotalQuantity(child) : 0;
                }

                // The product's own price is refreshed before its WithChildren totals are read.
                p.NewCalcPrice();
                basePrice += p.BasePriceWithChildren;
                salesPrice += p.SalesPriceWithChildren;
                // Line discounts are summed separately and reported through DiscountValue.
                totalDiscount += AccumDiscount(p);
                monthly += p.MonthlyWithChildren;
                onceOff += p.OnceOffWithChildren;
                retailPrice += p.RetailPriceWithChildren;
                sourceCost += p.SourceCostWithChildren;
                monthlyCost += p.MonthlyCostWithChildren;
                monthlyRetail += p.MonthlyRetailWithChildren;
                onceOffCost += p.OnceOffCostWithChildren;
                onceOffRetail += p.OnceOffRetailWithChildren;

                if (p.CustomFields != null)
                {
                    // Zero or empty values are skipped, so they neither add to a total nor appear
                    // in the tooltip. The same rule applies to the other three targets and to the
                    // option-level fields below.
                    foreach (var cp in p.CustomFields.Where(c => c.AddsTo == CustomFieldAddsToEnum.BasePrice && (c.NumericValue ?? 0) != 0))
                    {
                        customBasePricePropertyAdded += cp.NumericValue.Value;
                        customFieldAddedToBaseToolTip.AppendLine($"{cp.Name} from {p.ProductName}: {cp.NumericValue:n2}");
                    }
                    foreach (var cp in p.CustomFields.Where(c => c.AddsTo == CustomFieldAddsToEnum.SalesPrice && (c.NumericValue ?? 0) != 0))
                    {
                        customSalesPricePropertyAdded += cp.NumericValue.Value;
                        customFieldAddedSalesToolTip.AppendLine($"{cp.Name} from {p.ProductName}: {cp.NumericValue:n2}");
                    }
                    foreach (var cp in p.CustomFields.Where(c => c.AddsTo == CustomFieldAddsToEnum.Monthly && (c.NumericValue ?? 0) != 0))
                    {
                        customMonthlyPricePropertyAdded += cp.NumericValue.Value;
                        customFieldAddedMonthlyToolTip.AppendLine($"{cp.Name} from {p.ProductName}: {cp.NumericValue:n2}");
                    }
                    foreach (var cp in p.CustomFields.Where(c => c.AddsTo == CustomFieldAddsToEnum.OnceOff && (c.NumericValue ?? 0) != 0))
                    {
                        customOnceOffPricePropertyAdded += cp.NumericValue.Value;
                        customFieldAddedOnceOffToolTip.AppendLine($"{cp.Name} from {p.ProductName}: {cp.NumericValue:n2}");
                    }
                }
            }

            if (CustomFields != null)
            {
                // Option-level fields use the same four targets and are listed without a product
                // name in the tooltips.
                foreach (var cp in CustomFields.Where(c => c.AddsTo == CustomFieldAddsToEnum.BasePrice && (c.NumericValue ?? 0) != 0))
                {
                    customBasePricePropertyAdded += cp.NumericValue.Value;
                    customFieldAddedToBaseToolTip.AppendLine($"{cp.Name}: {cp.NumericValue:n2}");
                }
                foreach (var cp in CustomFields.Where(c => c.AddsTo == CustomFieldAddsToEnum.SalesPrice && (c.NumericValue ?? 0) != 0))
                {
                    customSalesPricePropertyAdded += cp.NumericValue.Value;
                    customFieldAddedSalesToolTip.AppendLine($"{cp.Name}: {cp.NumericValue:n2}");
                }
                foreach (var cp in CustomFields.Where(c => c.AddsTo == CustomFieldAddsToEnum.Monthly && (c.NumericValue ?? 0) != 0))
                {
                    customMonthlyPricePropertyAdded += cp.NumericValue.Value;
                    customFieldAddedMonthlyToolTip.AppendLine($"{cp.Name}: {cp.NumericValue:n2}");
                }
                foreach (var cp in CustomFields.Where(c => c.AddsTo == CustomFieldAddsToEnum.OnceOff && (c.NumericValue ?? 0) != 0))
                {
                    customOnceOffPricePropertyAdded += cp.NumericValue.Value;
                    customFieldAddedOnceOffToolTip.AppendLine($"{cp.Name}: {cp.NumericValue:n2}");
                }
            }


            // Read once per pass. It decides whether settlement is part of the sales base for
            // percent-of-sales overheads.
            var IncludeSettleInOverheads = Global.RuntimeSettings.IncludeSettlementInOverheads;
            Summary.Gifts = m_Gifts;
            Summary.DiscountPercent = m_DiscountPercent;
            Summary.Settlement = m_SettlementValue;
            Summary.CustomFieldAddedBase = customBasePricePropertyAdded;
            // Custom base-price fields count as cost: they raise BasePrice and are also marked up
            // into the sales price. For example, 100 with Markup 25 adds 125.
            Summary.BasePrice = basePrice + customBasePricePropertyAdded;
            Summary.MarkupPercent = Markup;
            Summary.TaxPercent = TaxPercent;
            Summary.SalesPrice = salesPrice + customBasePricePropertyAdded * ((100 + Summary.MarkupPercent) / 100);
            // salesPrice is captured here, after the custom base markup and before discount. It is
            // used at the end as the base for spreading the final sales price over the products.
            salesPrice = Summary.SalesPrice;
            // Example: sales of 1250 with a 10% discount give a DiscountValue of 125 and a
            // SalesPrice of 1125.
            Summary.DiscountValue = (Summary.SalesPrice * Summary.DiscountPercent) / 100;
            Summary.SalesPrice -= Summary.DiscountValue;
            Summary.OnceOff = onceOff + customOnceOffPricePropertyAdded;
            Summary.CustomFieldAddedOnceOff = customOnceOffPricePropertyAdded;
            Summary.Monthly = monthly + customMonthlyPricePropertyAdded;
            Summary.CustomFieldAddedMonthly = customMonthlyPricePropertyAdded;
            Summary.RetailPrice = retailPrice;
            Summary.SourceCost = sourceCost;
            Summary.MonthlyCost = monthlyCost;
            Summary.MonthlyRetail = monthlyRetail;
            Summary.OnceOffCost = onceOffCost;
            Summary.OnceOffRetail = onceOffRetail;
            // Line discounts are added to the reported value only. SalesPrice is not reduced by
            // them here.
            Summary.DiscountValue += totalDiscount;
            // Gifts and added gross profit raise the sales price. With gifts at 0 and 50 added,
            // 1125 becomes 1175.
            Summary.SalesPrice += m_Gifts + m_AddGrossProfit;
            Summary.AdditionalGrossProfit = m_AddGrossProfit;
            Summary.SalesPrice += customSalesPricePropertyAdded;
            
            // Fixed uses Value as an amount. Percent on Cost takes a share of BasePrice, including
            // custom base fields. Percent on Sales takes a share of the current sales price, plus
            // settlement when the setting says so.
            switch (Overhead.OverheadType)
            {
                case OverheadTypeEnum.Fixed:
                    Summary.Overheads = Overhead.Value;
                    break;
                case OverheadTypeEnum.Percent:
                    switch (Overhead.OverheadBase)
                    {
                        case OverheadBaseEnum.Cost:
                            Summary.Overheads = (Summary.BasePrice) * (Overhead.Value / 100);
                            break;
                        case OverheadBaseEnum.Sales:
                            double overheadBasedOn = Summary.SalesPrice;
                            if (IncludeSettleInOverheads)
                                overheadBasedOn += m_SettlementValue;

                            switch (Overhead.OverheadCalc)
                            {
                                case OverheadCalcTypeEnum.Internally:
                                    // Internally: 10% of 1175 is 117.50, a cost that is taken out
                                    // of profit.
                                    Summary.Overheads = overheadBasedOn * (Overhead.Value / 100);
                                    break;
                                case OverheadCalcTypeEnum.Client:
                                    // Client: the amount is grossed up so overheads make up 10% of
                                    // the resulting price, giving 1175 / 0.9 - 1175 = 130.56.
                                    Summary.Overheads = overheadBasedOn / (1 - (Overhead.Value / 100)) - (overheadBasedOn);
                                    break;
                            }
                            break;
                    }
                    break;
            }

            // Only OverheadCalc is checked here, so any overhead amount is added to the sales
            // price when the calc type is Client. In the example, 1175 becomes 1305.56.
            if (Overhead.OverheadCalc == OverheadCalcTypeEnum.Client)
            {
                Summary.SalesPrice += Summary.Overheads; // Only add this if overheads are calculated using client rate
            }

            Summary.SalesPrice += m_SettlementValue; // Settlement price is added to the total sales price without an internal markup
            
            Summary.CustomFieldAddedSales = customSalesPricePropertyAdded;
            // A fixed price replaces whatever was built up. Percent-of-sales overheads are then
            // taken internally from the fixed price, less settlement unless settlement is
            // included. Example: fixed 2000, settlement 100 not included, 10% gives overheads of
            // 190.
            if (m_FixedSalesPrice != null)
            {
                Summary.SalesPrice = m_FixedSalesPrice.Value;
                Summary.FixedSalesTooltip = $"Using a fixed sales price of {m_FixedSalesPrice:f2}";
                if (Overhead.OverheadType == OverheadTypeEnum.Percent && Overhead.OverheadBase == OverheadBaseEnum.Sales)
                {
                    var overheadBasedOn = Summary.SalesPrice;
                    if(!IncludeSettleInOverheads)
                        overheadBasedOn -= m_SettlementValue;
                    Summary.Overheads = overheadBasedOn * (Overhead.Value / 100);
                }
            }
            else
            {
                Summary.FixedSalesTooltip = null;
            }

            // Settlement, gifts, overheads and sales-price custom fields are subtracted. Internal
            // overheads therefore reduce profit, while client overheads were added to the price
            // first and cancel out. Example: 1305.56 - 1000 - 130.56 = 175.
            Summary.GrossProfit = Summary.SalesPrice - Summary.BasePrice - m_SettlementValue - m_Gifts - Summary.Overheads - customSalesPricePropertyAdded;
            // A tooltip is set only when its total is non-zero, so fields that cancel each other
            // out leave no tooltip.
            Summary.AddedBaseTooltip = customBasePricePropertyAdded != 0 ? customFieldAddedToBaseToolTip.ToString() : null;
            Summary.AddedSalesTooltip = customSalesPricePropertyAdded != 0 ? customFieldAddedSalesToolTip.ToString() : null;
            Summary.AddedMonthlyTooltip = customMonthlyPricePropertyAdded != 0 ? customFieldAddedMonthlyToolTip.ToString() : null;
            Summary.AddedOnceOffTooltip = customOnceOffPricePropertyAdded != 0 ? customFieldAddedOnceOffToolTip.ToString() : null;
            // For that integration style, tax is the sum of each product's line tax scaled by
            // quantities through its children, reduced by the option discount: 200 with 10% gives
            // 180. Otherwise tax is a flat percentage of the final sales price: 15% of 1305.56 is
            // 195.83, for a total of 1501.39.
            if (Global.IntegrationManager.IntegrationStyle == IntegrationType.Pastel)
            {
                Summary.Tax = 0;
                foreach (var p in Products)
                {
                    Summary.Tax += PastelTaxAccum(p);
                }
                Summary.Tax = Summary.Tax * (1 - Summary.DiscountPercent / 100);
            }
            else
            {
                Summary.Tax = Summary.SalesPrice * Summary.TaxPercent / 100;
            }
            Summary.Total = Summary.SalesPrice + Summary.Tax;
            // A second pass runs when the calculator flags it, with performingInternalRecalc set
            // so it bypasses the held flag. The inner pass does not recurse again, and its result
            // is returned.
            if (calc.NeedsRecalc && !performingInternalRecalc)
                return CalcSummary(true);
            // The engine runs on a worker thread and is not awaited, so it proceeds alongside the
            // rest of this method and the events raised below.
            calc_engine = new CalulationEngine();
            Task.Run(() => calc_engine.Calc(this));
            MarkupFactor = Summary.SalesPrice / Summary.BasePrice;
            // Margin is measured against sales less settlement: 175 / 1305.56 gives 13.4. A 0/0
            // result is turned into 0.
            Summary.EffectiveMargin = Math.Round(Summary.GrossProfit / (Summary.SalesPrice - Summary.Settlement) * 100, 2);
            if (double.IsNaN(Summary.EffectiveMargin))
                Summary.EffectiveMargin = 0;
            // Example: 175 on a base of 1000 gives 17.5. A zero base gives 0.
            Summary.EffectiveMarkup = Summary.BasePrice == 0 ? 0 : Math.Round(Summary.GrossProfit / Summary.BasePrice * 100, 2);
            foreach (qtProduct p in Products)
            {
                foreach (qtProduct child in p.EnumerateRecords().Where(r => r is qtProduct).Cast<qtProduct>())
                {
                    // NetSalesPrice applies only the option discount percent. The effective prices
                    // spread the final sales price pro rata over the pre-discount total: a 200
                    // line with totals of 1250 before and 1305.56 after gets 208.89.
                    child.NetSalesPrice = child.SalesPrice * (1 - Summary.DiscountPercent / 100);
                    child.EffectiveSalesPrice = child.SalesPrice / salesPrice * Summary.SalesPrice;
                    child.EffectiveSalesPriceWithChildren = child.SalesPriceWithChildren / salesPrice * Summary.SalesPrice;
                }
            }
            foreach (qtProduct p in Products)
            {
                foreach (qtProduct child in p.EnumerateRecords().Where(r => r is qtProduct).Cast<qtProduct>())
                {
                    // Notifications are resumed, and ControlEnabled is raised explicitly because
                    // it changed while muted.
                    child.SuppressPropertyChange(false);
                    child.RaisePropertyChanged(nameof(qtProduct.ControlEnabled));
                }
            }

            // The range checks read EffectiveMargin and EffectiveMarkup, so they must follow their
            // computation.
            UpdateMarginRangeSummary();
            UpdateMarkupRangeSummary();

            // Released before the events so that handlers which change values can trigger a new
            // calculation.
            m_suppressCalc = false;

            //Calculation has finished
            OptionCalculated?.Invoke(this, EventArgs.Empty);
            // Notify other forms that calculation has finished
            Global.EventAggregator.GetEvent<Events.QuoteCalcCompleted>().Publish(Parent);
            // This is the base price without custom fields. Summary holds the full figures.
            return basePrice;
        }

        /// <summary>
        /// Sets the range flags and tooltips on Summary. With no base price or no limits, there is
        /// no range. When unlocked, the range is shown but never flagged. When locked, the
        /// effective margin is compared with each limit and a tooltip such as "Min: 15% Max: 40%"
        /// is built, with a leading space when only a maximum exists. Example: Min 15 with an
        /// effective margin of 13.4 is flagged out of range.
        /// </summary>
        internal void UpdateMarginRangeSummary()
        {
            if (Summary.BasePrice == 0)
            {
                Summary.MarginOutOfRange = false;
                Summary.HasMarginRange = false;
                return;
            }
            if (MinMargin == null && MaxMargin == null)
            {
                Summary.MarginOutOfRange = false;
                Summary.HasMarginRange = false;
                return;
            }

            if (MarginRangeUnlocked)
            {
                Summary.MarginOutOfRange = false;
                Summary.MarginRangeLocked = false;
                Summary.MarginRangeTooltip = "Unlocked by " + MarginRangeUnlockedBy;
                Summary.HasMarginRange = true;
            }
            else
            if (!MarginRangeUnlocked)
            {
                Summary.MarginRangeLocked = true;
                Summary.MarginRangeTooltip = (MinMargin != null ? $"Min: {MinMargin:0.##}%" : "") + (MaxMargin != null ? $" Max: {MaxMargin:0.##}%" : "");
                Summary.HasMarginRange = true;
                if (MinMargin != null && Summary.EffectiveMargin < (double)MinMargin.Value)
                {
                    Summary.MarginOutOfRange = true;
                    Summary.MarginOutOfRangeTooltip = Summary.MarginRangeTooltip;
                }
                else if (MaxMargin != null && Summary.EffectiveMargin > (double)MaxMargin.Value)
                {
                    Summary.MarginOutOfRange = true;
                    Summary.MarginOutOfRangeTooltip = Summary.MarginRangeTooltip;
                }
                else
                {
                    Summary.MarginOutOfRangeTooltip = null;
                    Summary.MarginOutOfRange = false;
                }
            }
        }

        /// <summary>
        /// Applies the same rules as the margin check to EffectiveMarkup and the markup limits.
        /// </summary>
        internal void UpdateMarkupRangeSummary()
        {
            if (Summary.BasePrice == 0)
            {
                Summary.MarkupOutOfRange = false;
                Summary.HasMarkupRange = false;
                return;
            }
            if (MinMarkup == null && MaxMarkup == null)
            {
                Summary.MarkupOutOfRange = false;
                Summary.HasMarkupRange = false;
                return;
            }

            if (MarkupRangeUnlocked)
            {
                Summary.MarkupOutOfRange = false;
                Summary.MarkupRangeLocked = false;
                Summary.MarkupRangeTooltip = "Unlocked by " + MarkupRangeUnlockedBy;
                Summary.HasMarkupRange = true;
            }
            else
            {
                Summary.MarkupRangeLocked = true;
                Summary.MarkupRangeTooltip = (MinMarkup != null ? $"Min: {MinMarkup:0.##}%" : "") + (MaxMarkup != null ? $" Max: {MaxMarkup:0.##}%" : "");
                Summary.HasMarkupRange = true;
                if (MinMarkup != null && Summary.EffectiveMarkup < (double)MinMarkup.Value)
                {
                    Summary.MarkupOutOfRange = true;
                    Summary.MarkupOutOfRangeTooltip = Summary.MarkupRangeTooltip;
                }
                else if (MaxMarkup != null && Summary.EffectiveMarkup > (double)MaxMarkup.Value)
                {
                    Summary.MarkupOutOfRange = true;
                    Summary.MarkupOutOfRangeTooltip = Summary.MarkupRangeTooltip;
                }
                else
                {
                    Summary.MarkupOutOfRangeTooltip = null;
                    Summary.MarkupOutOfRange = false;
                }
            }
        }


        /// <summary>
        /// Recursive: a line's discount plus that of its selected or label children, all multiplied
        /// by the line quantity, so nested quantities compound. Example: line discount 5 at
        /// quantity 2 with one selected child of 3 at quantity 1 gives (5 + 3) × 2 = 16.
        /// </summary>
        private double AccumDiscount(qtProduct p)
        {

            var discount = p.LineDiscountValue;
            foreach (var product in p.Children.Where(c => c.Selected || c.Type == ProductType.Label))
            {
                discount += AccumDiscount(product);
            }
            return (discount * p.Quantity);
        }

        /// <summary>
        /// The same recursion applied to line tax: the line's own tax amount plus that of its
        /// selected or label children, times the line quantity.
        /// </summary>
        private double PastelTaxAccum(qtProduct p)
        {
            var tax = p.LineItemDetails.TaxAmount;
            var products = p.Children.Where(o => o.Type == ProductType.Label || o.Selected);
            foreach (var component in products)
            {
                tax += PastelTaxAccum(component);
            }
            tax *= p.Quantity;
            return tax;
        }


        /// <summary>
        /// Exactly one option ends up selected, matched by reference. Passing an option that is not
        /// in the list leaves all of them deselected.
        /// </summary>
        internal void SelectPaymentOption(PaymentOption optionSelected)
        {
            foreach (PaymentOption item in PaymentOptions)
            {
                item.Selected = (item == optionSelected);
            }
        }
        #endregion

        #region Event Handling
        // Properties whose changes do not affect the option totals, so they
        // don't trigger a recalculation. The values CalcSummary itself computes are among them:
        // they are raised when the lines resume notifications at its end.
        private static readonly HashSet<string> IgnorePropertiesForRecalc = new HashSet<string>
        {
            nameof(qtProduct.SalesPrice),
            nameof(qtProduct.NetSalesPrice),
            nameof(qtProduct.EffectiveSalesPrice),
            nameof(qtProduct.EffectiveSalesPriceWithChildren),
            nameof(qtProduct.BasePriceWithChildren),
            nameof(qtProduct.SalesPriceWithChildren),
            nameof(qtProduct.MonthlyWithChildren),
            nameof(qtProduct.OnceOffWithChildren),
            nameof(qtProduct.RetailPriceWithChildren),
            nameof(qtProduct.SourceCostWithChildren),
            nameof(qtProduct.MonthlyCostWithChildren),
            nameof(qtProduct.MonthlyRetailWithChildren),
            nameof(qtProduct.OnceOffCostWithChildren),
            nameof(qtProduct.OnceOffRetailWithChildren),
            nameof(qtProduct.TotalQuantity),
            nameof(qtProduct.IncludeInQuote),
            nameof(qtProduct.ProductName),
            nameof(qtProduct.Description),
            nameof(qtProduct.PartNumber),
            nameof(qtProduct.ControlEnabled),
            nameof(qtProduct.AccessoriesRowVisibility),
            nameof(qtProduct.ShowAccessories),
            nameof(qtProduct.CalculationMessages),
            nameof(qtProduct.IsDirty),
            nameof(qtProduct.FlattenedChildren),
            nameof(qtProduct.CalcMessagesVM),
            nameof(qtProduct.ConfigExcelPath),
            nameof(qtProduct.ShowCalculationNotes),
            nameof(qtProduct.ShowCustomFields)
        };

        /// <summary>
        /// The pending debounce timer. It is replaced on each relevant change and stopped on
        /// Dispose.
        /// </summary>
        private DispatcherTimer _calcDebounceTimer;

        /// <summary>
        /// Debounces recalculation for product and overhead changes: five edits 50 ms apart end in
        /// one CalcSummary 150 ms after the last. Ignored property names return without touching a
        /// pending timer. DispatcherTimer ticks on the dispatcher thread that created it.
        /// </summary>
        private void ChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_disposed) return;
            if (!IgnorePropertiesForRecalc.Contains(e.PropertyName))
            {
                // Replace-on-each-change semantics: cancel any pending tick so
                // a flurry of changes settles into ONE calc at the trailing edge.
                _calcDebounceTimer?.Stop();
                var debounceTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(150) };
                debounceTimer.Tick += (s, args) =>
                {
                    // Stopped first so each timer fires only once. The disposed check covers a
                    // tick that was already queued.
                    debounceTimer.Stop();
                    if (_disposed) return;
                    CalcSummary();
                };
                _calcDebounceTimer = debounceTimer;
                debounceTimer.Start();
            }
        }

        /// <summary>
        /// Any property whose name contains Value, such as Value and NumericValue, recalculates at
        /// once without the debounce used for products.
        /// </summary>
        private void OnCustomFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Contains("Value"))
            {
                CalcSummary();
            }
        }

        /// <summary>
        /// Reprices every product against CurrentPriceList with calculation held, then computes
        /// once. It clears the flag outright, so a caller that held it will find it released.
        /// </summary>
        internal void CurrentPriceListChanged()
        {
            m_suppressCalc = true;
            foreach (var product in Products)
            {
                product.CurrentPriceListChanged(CurrentPriceList);
            }

            m_suppressCalc = false;
            CalcSummary();
        }

        #region IDisposable

        /// <summary>
        /// Repeat calls return at once because of the flag. Detaches the global price list handler,
        /// stops the debounce timer, and unhooks the overhead, products and custom fields. Products
        /// are also disposed; payment options are not.
        /// </summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            if (_priceListChangedHandler != null)
            {
                Global.PriceListChanged -= _priceListChangedHandler;
                _priceListChangedHandler = null;
            }
            _calcDebounceTimer?.Stop();
            _calcDebounceTimer = null;
            if (m_Overhead != null)
                m_Overhead.PropertyChanged -= new PropertyChangedEventHandler(ChildPropertyChanged);
            foreach (var product in m_Products)
            {
                product.PropertyChanged -= new PropertyChangedEventHandler(ChildPropertyChanged);
                product.Dispose();
            }
            foreach (var cf in m_CustomFields)
            {
                cf.PropertyChanged -= OnCustomFieldPropertyChanged;
            }
        }
        #endregion
        #endregion
    }
}
