/*
 * Holds the figures of a quote option's summary, such as prices, markup, margins, discount, tax
 * and totals, along with the margin and markup range state and its tooltips. Each property setter
 * goes through the base class's SetValueIfChanged under its own name, and no property here is
 * computed from another. The numeric figures are written to XML under the type name Summary.
 * Currency, the tooltips, the range flags and the commands are marked XmlIgnore and left out. The
 * two toggle commands act on ParentOption: after a permission check they flip the option's unlock
 * flag and ask it to update its range summary.
 */
using Prism.Commands;
using System.Windows.Input;
using System.Xml.Serialization;

namespace Quoter {
    /// <summary>
    /// Serialized XML uses the element name Summary and the property names below, so renaming
    /// either changes what saved documents contain and what they can load back.
    /// </summary>
    [XmlType("Summary")]
    public class qtSummary : ViewModel {
        /// <summary>
        /// Backing fields, one per property; within this class each is assigned only through its
        /// property's setter, so every change goes through SetValueIfChanged.
        /// </summary>
        private double m_SalesPrice;
        private double m_BasePrice;
        private double m_MarkupPercent;
        private double m_EffectiveMargin;
        private double m_EffectiveMarkup;
        private double m_AdditionalGrossProfit;
        private double m_GrossProfit;
        private double m_Tax;
        private double m_Total;
        private double m_TaxPercent;
        private double m_Gifts;
        private double m_Settlement;
        private double m_Overheads;
        private double m_DiscountPercent;
        private double m_DiscountValue;
        /// <summary>
        /// Currency is excluded from XML, so a summary loaded from XML has it null until something
        /// sets it.
        /// </summary>
        private qtCurrency m_Currency;
        private double m_Monthly;
        private double m_OnceOff;
        private double m_SourceCost;
        private double m_RetailPrice;
        private double m_MonthlyCost;
        private double m_MonthlyRetail;
        private double m_OnceOffCost;
        private double m_OnceOffRetail;
        private double m_CustomFieldAddedBase;
        private double m_CustomFieldAddedSales;
        private double m_CustomFieldAddedMonthly;
        private double m_CustomFieldAddedOnceOff;
        /// <summary>
        /// Tooltip texts for the added and fixed amounts are held for display only and none of them
        /// is serialized.
        /// </summary>
        private string m_AddedBaseTooltip;
        private string m_AddedSalesTooltip;
        private string m_FixedSalesTooltip;
        private string m_AddedMonthlyTooltip;
        private string m_AddedOnceOffTooltip;
        /// <summary>
        /// Margin and markup range state is kept in matching sets of fields: whether a range
        /// applies, whether it is locked, its tooltip, and the out-of-range flag with its own
        /// tooltip.
        /// </summary>
        private bool m_HasMarginRange;
        private bool m_MarginRangeLocked;
        private string m_MarginRangeTooltip;
        private string m_MarginOutOfRangeTooltip;
        private bool m_MarginOutOfRange;
        private bool m_HasMarkupRange;
        private bool m_MarkupRangeLocked;
        private string m_MarkupRangeTooltip;
        private string m_MarkupOutOfRangeTooltip;
        private bool m_MarkupOutOfRange;
        /// <summary>
        /// Each command is created on first read of its property and then reused.
        /// </summary>
        private ICommand m_ToggleMarginLockCommand;
        private ICommand m_ToggleMarkupLockCommand;

        public qtSummary() {
        }

        /// <summary>
        /// Internal, so XmlSerializer skips it; the owning option has to set it after creating or
        /// loading the summary, otherwise both toggle commands change nothing.
        /// </summary>
        internal qtOption ParentOption { get; set; }

        #region Properties

        /// <summary>
        /// Each figure is a plain double with no validation or rounding. Changing one figure does
        /// not update any other, so whatever writes these values must write every related figure
        /// itself.
        /// </summary>
        public double SalesPrice {
            get { return m_SalesPrice; }
            set { SetValueIfChanged(ref m_SalesPrice, value, nameof(SalesPrice)); }
        }

        public double BasePrice {
            get { return m_BasePrice; }
            set { SetValueIfChanged(ref m_BasePrice, value, nameof(BasePrice)); }
        }

        public double MarkupPercent {
            get { return m_MarkupPercent; }
            set { SetValueIfChanged(ref m_MarkupPercent, value, nameof(MarkupPercent)); }
        }

        public double EffectiveMargin {
            get { return m_EffectiveMargin; }
            set { SetValueIfChanged(ref m_EffectiveMargin, value, nameof(EffectiveMargin)); }
        }

        public double EffectiveMarkup {
            get { return m_EffectiveMarkup; }
            set { SetValueIfChanged(ref m_EffectiveMarkup, value, nameof(EffectiveMarkup)); }
        }

        public double AdditionalGrossProfit {
            get { return m_AdditionalGrossProfit; }
            set { SetValueIfChanged(ref m_AdditionalGrossProfit, value, nameof(AdditionalGrossProfit)); }
        }

        public double GrossProfit {
            get { return m_GrossProfit; }
            set { SetValueIfChanged(ref m_GrossProfit, value, nameof(GrossProfit)); }
        }

        public double Tax {
            get { return m_Tax; }
            set { SetValueIfChanged(ref m_Tax, value, nameof(Tax)); }
        }

        public double Total {
            get { return m_Total; }
            set { SetValueIfChanged(ref m_Total, value, nameof(Total)); }
        }

        public double TaxPercent {
            get { return m_TaxPercent; }
            set { SetValueIfChanged(ref m_TaxPercent, value, nameof(TaxPercent)); }
        }

        public double Gifts {
            get { return m_Gifts; }
            set { SetValueIfChanged(ref m_Gifts, value, nameof(Gifts)); }
        }

        public double Settlement {
            get { return m_Settlement; }
            set { SetValueIfChanged(ref m_Settlement, value, nameof(Settlement)); }
        }

        public double Overheads {
            get { return m_Overheads; }
            set { SetValueIfChanged(ref m_Overheads, value, nameof(Overheads)); }
        }

        /// <summary>
        /// DiscountPercent and DiscountValue are stored independently; setting one does not
        /// recalculate the other.
        /// </summary>
        public double DiscountPercent {
            get { return m_DiscountPercent; }
            set { SetValueIfChanged(ref m_DiscountPercent, value, nameof(DiscountPercent)); }
        }

        public double DiscountValue {
            get { return m_DiscountValue; }
            set { SetValueIfChanged(ref m_DiscountValue, value, nameof(DiscountValue)); }
        }

        [XmlIgnore]
        public qtCurrency Currency {
            get { return m_Currency; }
            set { SetValueIfChanged(ref m_Currency, value, nameof(Currency)); }
        }

        /// <summary>
        /// Monthly and OnceOff are separate from the monthly and once-off cost and retail figures
        /// below, and each is stored and serialized on its own.
        /// </summary>
        public double Monthly {
            get { return m_Monthly; }
            set { SetValueIfChanged(ref m_Monthly, value, nameof(Monthly)); }
        }

        public double OnceOff {
            get { return m_OnceOff; }
            set { SetValueIfChanged(ref m_OnceOff, value, nameof(OnceOff)); }
        }

        public double SourceCost {
            get { return m_SourceCost; }
            set { SetValueIfChanged(ref m_SourceCost, value, nameof(SourceCost)); }
        }

        public double RetailPrice {
            get { return m_RetailPrice; }
            set { SetValueIfChanged(ref m_RetailPrice, value, nameof(RetailPrice)); }
        }

        public double MonthlyCost {
            get { return m_MonthlyCost; }
            set { SetValueIfChanged(ref m_MonthlyCost, value, nameof(MonthlyCost)); }
        }

        public double MonthlyRetail {
            get { return m_MonthlyRetail; }
            set { SetValueIfChanged(ref m_MonthlyRetail, value, nameof(MonthlyRetail)); }
        }

        public double OnceOffCost {
            get { return m_OnceOffCost; }
            set { SetValueIfChanged(ref m_OnceOffCost, value, nameof(OnceOffCost)); }
        }

        public double OnceOffRetail {
            get { return m_OnceOffRetail; }
            set { SetValueIfChanged(ref m_OnceOffRetail, value, nameof(OnceOffRetail)); }
        }

        /// <summary>
        /// Amounts added by custom fields to the base, sales, monthly and once-off figures; these
        /// are serialized, unlike the tooltips that go with them.
        /// </summary>
        public double CustomFieldAddedBase {
            get { return m_CustomFieldAddedBase; }
            set { SetValueIfChanged(ref m_CustomFieldAddedBase, value, nameof(CustomFieldAddedBase)); }
        }

        public double CustomFieldAddedSales {
            get { return m_CustomFieldAddedSales; }
            set { SetValueIfChanged(ref m_CustomFieldAddedSales, value, nameof(CustomFieldAddedSales)); }
        }

        public double CustomFieldAddedMonthly {
            get { return m_CustomFieldAddedMonthly; }
            set { SetValueIfChanged(ref m_CustomFieldAddedMonthly, value, nameof(CustomFieldAddedMonthly)); }
        }

        public double CustomFieldAddedOnceOff {
            get { return m_CustomFieldAddedOnceOff; }
            set { SetValueIfChanged(ref m_CustomFieldAddedOnceOff, value, nameof(CustomFieldAddedOnceOff)); }
        }

        /// <summary>
        /// Because the tooltips are XmlIgnore, they stay null after loading from XML until they are
        /// set again.
        /// </summary>
        [XmlIgnore]
        public string AddedBaseTooltip {
            get { return m_AddedBaseTooltip; }
            set { SetValueIfChanged(ref m_AddedBaseTooltip, value, nameof(AddedBaseTooltip)); }
        }

        [XmlIgnore]
        public string AddedSalesTooltip {
            get { return m_AddedSalesTooltip; }
            set { SetValueIfChanged(ref m_AddedSalesTooltip, value, nameof(AddedSalesTooltip)); }
        }

        [XmlIgnore]
        public string FixedSalesTooltip {
            get { return m_FixedSalesTooltip; }
            set { SetValueIfChanged(ref m_FixedSalesTooltip, value, nameof(FixedSalesTooltip)); }
        }

        [XmlIgnore]
        public string AddedMonthlyTooltip {
            get { return m_AddedMonthlyTooltip; }
            set { SetValueIfChanged(ref m_AddedMonthlyTooltip, value, nameof(AddedMonthlyTooltip)); }
        }

        [XmlIgnore]
        public string AddedOnceOffTooltip {
            get { return m_AddedOnceOffTooltip; }
            set { SetValueIfChanged(ref m_AddedOnceOffTooltip, value, nameof(AddedOnceOffTooltip)); }
        }

        /// <summary>
        /// The range flags are not persisted, so a loaded summary reads as having no range,
        /// unlocked and in range (all false) until they are set again.
        /// </summary>
        [XmlIgnore]
        public bool HasMarginRange {
            get { return m_HasMarginRange; }
            set { SetValueIfChanged(ref m_HasMarginRange, value, nameof(HasMarginRange)); }
        }

        [XmlIgnore]
        public bool MarginRangeLocked {
            get { return m_MarginRangeLocked; }
            set { SetValueIfChanged(ref m_MarginRangeLocked, value, nameof(MarginRangeLocked)); }
        }

        [XmlIgnore]
        public string MarginRangeTooltip {
            get { return m_MarginRangeTooltip; }
            set { SetValueIfChanged(ref m_MarginRangeTooltip, value, nameof(MarginRangeTooltip)); }
        }

        [XmlIgnore]
        public string MarginOutOfRangeTooltip {
            get { return m_MarginOutOfRangeTooltip; }
            set { SetValueIfChanged(ref m_MarginOutOfRangeTooltip, value, nameof(MarginOutOfRangeTooltip)); }
        }

        [XmlIgnore]
        public bool MarginOutOfRange {
            get { return m_MarginOutOfRange; }
            set { SetValueIfChanged(ref m_MarginOutOfRange, value, nameof(MarginOutOfRange)); }
        }

        [XmlIgnore]
        public bool HasMarkupRange {
            get { return m_HasMarkupRange; }
            set { SetValueIfChanged(ref m_HasMarkupRange, value, nameof(HasMarkupRange)); }
        }

        [XmlIgnore]
        public bool MarkupRangeLocked {
            get { return m_MarkupRangeLocked; }
            set { SetValueIfChanged(ref m_MarkupRangeLocked, value, nameof(MarkupRangeLocked)); }
        }

        [XmlIgnore]
        public string MarkupRangeTooltip {
            get { return m_MarkupRangeTooltip; }
            set { SetValueIfChanged(ref m_MarkupRangeTooltip, value, nameof(MarkupRangeTooltip)); }
        }

        [XmlIgnore]
        public string MarkupOutOfRangeTooltip {
            get { return m_MarkupOutOfRangeTooltip; }
            set { SetValueIfChanged(ref m_MarkupOutOfRangeTooltip, value, nameof(MarkupOutOfRangeTooltip)); }
        }

        [XmlIgnore]
        public bool MarkupOutOfRange {
            get { return m_MarkupOutOfRange; }
            set { SetValueIfChanged(ref m_MarkupOutOfRange, value, nameof(MarkupOutOfRange)); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// DelegateCommand is built without a can-execute check, so the command is always enabled
        /// and the permission test happens only when ToggleMarginLock runs.
        /// </summary>
        [XmlIgnore]
        public ICommand ToggleMarginLockCommand {
            get {
                return m_ToggleMarginLockCommand ?? (m_ToggleMarginLockCommand = new DelegateCommand(ToggleMarginLock));
            }
        }

        /// <summary>
        /// Example: with OverrideMargin granted and MarginRangeUnlocked false, one call sets the
        /// flag to true, records the current user's full name and calls UpdateMarginRangeSummary. A
        /// second call sets it back to false, leaves the recorded name in place and updates again.
        /// </summary>
        private void ToggleMarginLock() {
            // A null CurrentSecurity counts as no permission and leads to the warning.
            if (Global.CurrentSecurity?.OverrideMargin ?? false) {
                // Without a ParentOption, a permitted user gets neither a change nor a message.
                if (ParentOption != null) {
                    ParentOption.MarginRangeUnlocked = !ParentOption.MarginRangeUnlocked;
                    if (ParentOption.MarginRangeUnlocked) {
                        // A null FullName is stored as an empty string.
                        ParentOption.MarginRangeUnlockedBy = Global.User.FullName ?? "";
                    }
                    // Runs after the flag change so the option's summary reflects the new lock
                    // state.
                    ParentOption.UpdateMarginRangeSummary();
                }
            } else {
                System.Windows.MessageBox.Show("You do not have permission to override margin limits.",
                    "Margin Range Limits", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Created lazily and cached, in the same way as the margin command.
        /// </summary>
        [XmlIgnore]
        public ICommand ToggleMarkupLockCommand {
            get {
                return m_ToggleMarkupLockCommand ?? (m_ToggleMarkupLockCommand = new DelegateCommand(ToggleMarkupLock));
            }
        }

        /// <summary>
        /// Mirrors ToggleMarginLock for the markup range, using the option's MarkupRangeUnlocked
        /// flags and UpdateMarkupRangeSummary.
        /// </summary>
        private void ToggleMarkupLock() {
            // The markup toggle checks the same OverrideMargin permission as the margin toggle.
            if (Global.CurrentSecurity?.OverrideMargin ?? false) {
                if (ParentOption != null) {
                    ParentOption.MarkupRangeUnlocked = !ParentOption.MarkupRangeUnlocked;
                    if (ParentOption.MarkupRangeUnlocked) {
                        ParentOption.MarkupRangeUnlockedBy = Global.User.FullName ?? "";
                    }
                    // Called whether the range was just locked or unlocked.
                    ParentOption.UpdateMarkupRangeSummary();
                }
            } else {
                System.Windows.MessageBox.Show("You do not have permission to override markup limits.",
                    "Markup Range Limits", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
        }

        #endregion

    }
}
