/*
 * Exposes a package's quoting settings as typed properties, stored through PackageSettings against
 * one qtPackage. Most properties read or write the store on every access, so their changes take
 * effect at once without calling Save. The nested Pricing group works differently: the constructor
 * copies it into memory, and it is written back only when Save is called. Edits to Pricing are
 * therefore lost unless Save runs.
 */
using Quoter.UtilityClasses;

namespace Quoter
{
    public class RuntimeSettings
    {
        /// <summary>
        /// The package that every property reads from and writes to; it is set once in the
        /// constructor.
        /// </summary>
        private qtPackage _package;

        /// <summary>
        /// The field initializer runs before the constructor body, so this instance already exists
        /// when Load fills it.
        /// </summary>
        public Pricing PricingOptions { get; set; } = new Pricing();

        /// <summary>
        /// Pricing is loaded only here, so later changes to the stored pricing keys are not seen
        /// until a new RuntimeSettings is built.
        /// </summary>
        public RuntimeSettings(qtPackage p) {
            _package = p;
            PricingOptions.Load(p);
        }

        /// <summary>
        /// Persists only the Pricing flags. The other properties already wrote through in their
        /// setters, and CookbookPath is not stored at all.
        /// </summary>
        public void Save() {
            PricingOptions.Save(_package);
        }

        public bool AutoAssignNewClients
        {
            get => PackageSettings.GetSetting<bool>(_package, "AutoAssignNewClients", false);
            set => PackageSettings.SetSetting(_package, "AutoAssignNewClients", value);
        }

        public bool AutoAssignCreatedClients
        {
            // The current AutoAssignNewClients value is read on every get and passed as the
            // default, so until this key is stored it mirrors that setting.
            get => PackageSettings.GetSetting<bool>(_package, "AutoAssignCreatedClients", AutoAssignNewClients);
            set => PackageSettings.SetSetting(_package, "AutoAssignCreatedClients", value);
        }

        public bool AutoAssignAnyClients
        {
            get => PackageSettings.GetSetting<bool>(_package, "AutoAssignAnyClients", false);
            set => PackageSettings.SetSetting(_package, "AutoAssignAnyClients", value);
        }

        public bool SeeButNotQuoteUnassignedClients
        {
            // The stored key is UnassignedClientsVisible, not the property name; renaming the key
            // would leave values already saved under the old key unread.
            get => PackageSettings.GetSetting<bool>(_package, "UnassignedClientsVisible", true);
            set => PackageSettings.SetSetting(_package, "UnassignedClientsVisible", value);
        }

        public int SessionTimeoutMinutes
        {
            // The default of 720 minutes is 12 hours.
            get => PackageSettings.GetSetting(_package, "SessionTimeoutMinutes", 720);
            set => PackageSettings.SetSetting(_package, "SessionTimeoutMinutes", value);
        }

        public bool ImageResolutionOptimisation
        {
            get => PackageSettings.GetSetting<bool>(_package, "ImageResolutionOptimisation", true);
            set => PackageSettings.SetSetting(_package, "ImageResolutionOptimisation", value);
        }

        public bool SaveConfigWorkbooks
        {
            get => PackageSettings.GetSetting(_package, "SaveConfigWorkbooks", false);
            set => PackageSettings.SetSetting(_package, "SaveConfigWorkbooks", value);
        }

        public bool RejectionReasonRequired
        {
            get => PackageSettings.GetSetting(_package, "RejectionReasonRequired", true);
            set => PackageSettings.SetSetting(_package, "RejectionReasonRequired", value);
        }

        public bool LeadRejectionReasonRequired
        {
            // Like AutoAssignCreatedClients, this takes the live RejectionReasonRequired value as
            // its default.
            get => PackageSettings.GetSetting(_package, "LeadRejectionReasonRequired", RejectionReasonRequired);
            set => PackageSettings.SetSetting(_package, "LeadRejectionReasonRequired", value);
        }

        public bool IncludeSettlementInOverheads
        {
            get => PackageSettings.GetSetting(_package, "IncludeSettlementInOverheads", false);
            set => PackageSettings.SetSetting(_package, "IncludeSettlementInOverheads", value);
        }

        /// <summary>
        /// The decimal percent settings pass no default and return a nullable value, so callers
        /// must handle a null result.
        /// </summary>
        public decimal? DefaultMarkupPercent {
            get => PackageSettings.GetDecimalValue(_package, "DefaultMarkupPercent");
            set => PackageSettings.SetDecimalSetting(_package, "DefaultMarkupPercent", value);
        }
        public decimal? DefaultMarginPercent {
            get => PackageSettings.GetDecimalValue(_package, "DefaultMarginPercent");
            set => PackageSettings.SetDecimalSetting(_package, "DefaultMarginPercent", value);
        }
        public decimal? MinimumMarginPercent {
            get => PackageSettings.GetDecimalValue(_package, "MinimumMarginPercent");
            set => PackageSettings.SetDecimalSetting(_package, "MinimumMarginPercent", value);
        }
        public decimal? MaximumMarginPercent {
            get => PackageSettings.GetDecimalValue(_package, "MaximumMarginPercent");
            set => PackageSettings.SetDecimalSetting(_package, "MaximumMarginPercent", value);
        }
        public decimal? MinimumMarkupPercent {
            get => PackageSettings.GetDecimalValue(_package, "MinimumMarkupPercent");
            set => PackageSettings.SetDecimalSetting(_package, "MinimumMarkupPercent", value);
        }
        public decimal? MaximumMarkupPercent {
            get => PackageSettings.GetDecimalValue(_package, "MaximumMarkupPercent");
            set => PackageSettings.SetDecimalSetting(_package, "MaximumMarkupPercent", value);
        }

        /// <summary>
        /// A plain auto-property that is never read from or written to the package.
        /// </summary>
        public string CookbookPath { get; set; }
        /// <summary>
        /// Holds the pricing visibility flags in memory. Load and Save must use the same key
        /// strings pair by pair, or saved values will not be read back.
        /// </summary>
        public class Pricing : ViewModel
        {
            public bool OnceOff { get; set; }
            public bool Monthly { get; set; }
            public bool SourceCost { get; set; }
            public bool Retail { get; set; }
            public bool MonthlyRetail { get; set; }
            public bool OnceOffRetail { get; set; }
            public bool OnceOffCost { get; set; }
            public bool MonthlyCost { get; set; }

            private bool _ItemCodeVisible;
            /// <summary>
            /// Only this flag goes through SetValueIfChanged to raise a change notification; the
            /// plain auto-properties above raise none.
            /// </summary>
            public bool ItemCodeVisible {
                get => _ItemCodeVisible;
                set => SetValueIfChanged(ref _ItemCodeVisible, value, nameof(ItemCodeVisible));
            }

            public void Load(qtPackage _package) {
                OnceOff = (PackageSettings.GetSetting(_package, "OnceOffPricing", false));
                Monthly = (PackageSettings.GetSetting(_package, "MonthlyPricing", false));
                SourceCost = (PackageSettings.GetSetting(_package, "PricingSourceCost", false));
                Retail = (PackageSettings.GetSetting(_package, "PricingRetail", false));
                MonthlyRetail = (PackageSettings.GetSetting(_package, "PricingMonthlyRetail", false));
                OnceOffRetail = (PackageSettings.GetSetting(_package, "PricingOnceOffRetail", false));
                OnceOffCost = (PackageSettings.GetSetting(_package, "PricingOnceOffCost", false));
                MonthlyCost = (PackageSettings.GetSetting(_package, "PricingMonthlyCost", false));
                // Item codes default to visible, while the other pricing flags default to off.
                ItemCodeVisible = (PackageSettings.GetSetting(_package, "PackageAdminItemCodeVisible", true));
            }
            /// <summary>
            /// Writes all nine keys every time, including those unchanged since Load.
            /// </summary>
            public void Save(qtPackage _package) {
                PackageSettings.SetSetting(_package, "OnceOffPricing", OnceOff);
                PackageSettings.SetSetting(_package, "MonthlyPricing", Monthly);
                PackageSettings.SetSetting(_package, "PricingSourceCost", SourceCost);
                PackageSettings.SetSetting(_package, "PricingRetail", Retail);
                PackageSettings.SetSetting(_package, "PricingMonthlyRetail", MonthlyRetail);
                PackageSettings.SetSetting(_package, "PricingOnceOffRetail", OnceOffRetail);
                PackageSettings.SetSetting(_package, "PricingOnceOffCost", OnceOffCost);
                PackageSettings.SetSetting(_package, "PricingMonthlyCost", MonthlyCost);
                PackageSettings.SetSetting(_package, "PackageAdminItemCodeVisible", ItemCodeVisible);
            }

        }

    }
}
