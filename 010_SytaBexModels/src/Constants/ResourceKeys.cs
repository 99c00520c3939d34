/*
 * Collects string constants used as lookup keys for named settings, covering leads and clients,
 * pricing, overheads, tax, margins and markups, sync batch sizes and memo subtypes. The class
 * holds nothing but these constants. Because they are const, each value is copied into every
 * assembly that references it at compile time. A changed string here therefore reaches other
 * assemblies only after they are rebuilt.
 */
namespace SytaBex.Models.Constants
{
    public class ResourceKeys
    {
        /// <summary>
        /// Keys for lead sources, the three auto-assign settings and whether unassigned clients are
        /// visible.
        /// </summary>
        public const string LEAD_SOURCES = "LeadSources";
        public const string AUTO_ASSIGN_NEW_CLIENTS = "AutoAssignNewClients";
        public const string AUTO_ASSIGN_CREATED_CLIENTS = "AutoAssignCreatedClients";
        public const string AUTO_ASSIGN_ANY_CLIENTS = "AutoAssignAnyClients";
        public const string UNASSIGNED_CLIENTS_VISIBLE = "UnassignedClientsVisible";
        /// <summary>
        /// Once-off and monthly pricing keys; they are different strings from the Pricing* keys
        /// further down.
        /// </summary>
        public const string ONCE_OFF_PRICING = "OnceOffPricing";
        public const string MONTHLY_PRICING = "MonthlyPricing";
        public const string TAX_NUMBER = "TaxNumber";
        /// <summary>
        /// Overhead keys for a default value plus its value type, calculation type and calculation
        /// base.
        /// </summary>
        public const string DEFAULT_OVERHEAD_VALUE = "DefaultOverheadValue";
        public const string OVERHEAD_VALUE_TYPE = "OverheadValueType";
        public const string OVERHEAD_CALC_TYPE = "OverheadCalcType";
        public const string OVERHEAD_CALC_BASE = "OverheadCalcBase";
        public const string REGISTERED_NAME = "RegisteredName";
        public const string IMAGE_RESOLUTION_OPTIMISATION = "ImageResolutionOptimisation";
        /// <summary>
        /// LEAD_REJECTION_REASONS and REJECTION_REASONS are distinct keys, and each has its own
        /// ...Required key, so lead and general rejection settings are looked up separately.
        /// </summary>
        public const string LEAD_REJECTION_REASONS = "LeadRejectionReasons";
        public const string LEAD_REJECTION_REASON_REQUIRED = "LeadRejectionReasonRequired";
        public const string SESSION_TIMEOUT_MINUTES = "SessionTimeoutMinutes";
        public const string COLUMN_HEADER_MAP = "ColumnHeaderMap";
        public const string REJECTION_REASONS = "RejectionReasons";
        /// <summary>
        /// Default percentages for tax, markup and margin, followed by lower and upper bounds for
        /// margin and markup.
        /// </summary>
        public const string DEFAULT_TAX_PERCENT = "DefaultTaxPercent";
        public const string DEFAULT_MARKUP_PERCENT = "DefaultMarkupPercent";
        public const string DEFAULT_MARGIN_PERCENT = "DefaultMarginPercent";
        public const string MINIMUM_MARGIN_PERCENT = "MinimumMarginPercent";
        public const string MAXIMUM_MARGIN_PERCENT = "MaximumMarginPercent";
        public const string MINIMUM_MARKUP_PERCENT = "MinimumMarkupPercent";
        public const string MAXIMUM_MARKUP_PERCENT = "MaximumMarkupPercent";
        /// <summary>
        /// The constant names say RESYNC, but the stored strings start with BatchSyncSize_, so
        /// search by value when tracing where these keys are read.
        /// </summary>
        public const string RESYNC_SIZE_PRODUCTS = "BatchSyncSize_products";
        public const string RESYNC_SIZE_CLIENTS = "BatchSyncSize_clients";
        public const string RESYNC_SIZE_RESOURCES = "BatchSyncSize_resources";
        public const string SAVE_CONFIG_WORKBOOKS = "SaveConfigWorkbooks";
        /// <summary>
        /// Eleven subtype-list keys, one per memo kind; each has a matching key in the next block,
        /// where the plural "Subtypes" becomes the singular "SubtypeRequired".
        /// </summary>
        public const string MEMO_SUBTYPE_MEETING = "MemoMeetingSubtypes";
        public const string MEMO_SUBTYPE_DOCUMENT = "MemoDocumentSubtypes";
        public const string MEMO_SUBTYPE_EMAIL = "MemoEmailSubtypes";
        public const string MEMO_SUBTYPE_CALL = "MemoCallSubtypes";
        public const string MEMO_SUBTYPE_NOTE = "MemoNoteSubtypes";
        public const string MEMO_SUBTYPE_IMAGE = "MemoImageSubtypes";
        public const string MEMO_SUBTYPE_REMINDER_CALL = "MemoReminderCallSubtypes";
        public const string MEMO_SUBTYPE_REMINDER_EMAIL = "MemoReminderEmailSubtypes";
        public const string MEMO_SUBTYPE_REMINDER_MEETING = "MemoReminderMeetingSubtypes";
        public const string MEMO_SUBTYPE_REMINDER_CONTRACT_REVIEW = "MemoReminderContractReviewSubtypes";
        public const string MEMO_SUBTYPE_REMINDER_FOLLOWUP = "MemoReminderFollowupSubtypes";
        /// <summary>
        /// Eleven required-subtype keys in the same order as the list keys above, e.g.
        /// MemoCallSubtypes pairs with MemoCallSubtypeRequired.
        /// </summary>
        public const string MEMO_SUBTYPE_MEETING_REQUIRED = "MemoMeetingSubtypeRequired";
        public const string MEMO_SUBTYPE_DOCUMENT_REQUIRED = "MemoDocumentSubtypeRequired";
        public const string MEMO_SUBTYPE_EMAIL_REQUIRED = "MemoEmailSubtypeRequired";
        public const string MEMO_SUBTYPE_CALL_REQUIRED = "MemoCallSubtypeRequired";
        public const string MEMO_SUBTYPE_NOTE_REQUIRED = "MemoNoteSubtypeRequired";
        public const string MEMO_SUBTYPE_IMAGE_REQUIRED = "MemoImageSubtypeRequired";
        public const string MEMO_SUBTYPE_REMINDER_CALL_REQUIRED = "MemoReminderCallSubtypeRequired";
        public const string MEMO_SUBTYPE_REMINDER_EMAIL_REQUIRED = "MemoReminderEmailSubtypeRequired";
        public const string MEMO_SUBTYPE_REMINDER_MEETING_REQUIRED = "MemoReminderMeetingSubtypeRequired";
        public const string MEMO_SUBTYPE_REMINDER_CONTRACT_REVIEW_REQUIRED = "MemoReminderContractReviewSubtypeRequired";
        public const string MEMO_SUBTYPE_REMINDER_FOLLOWUP_REQUIRED = "MemoReminderFollowupSubtypeRequired";
        public const string REJECTION_REASON_REQUIRED = "RejectionReasonRequired";
        public const string INCLUDE_SETTLEMENT_IN_OVERHEADS = "IncludeSettlementInOverheads";
        /// <summary>
        /// Pricing keys for source cost and retail, then once-off and monthly variants of retail
        /// and cost.
        /// </summary>
        public const string PRICING_SOURCE_COST = "PricingSourceCost";
        public const string PRICING_RETAIL = "PricingRetail";
        public const string PRICING_MONTHLY_RETAIL = "PricingMonthlyRetail";
        public const string PRICING_ONCEOFF_RETAIL = "PricingOnceOffRetail";
        public const string PRICING_ONCEOFF_COST = "PricingOnceOffCost";
        public const string PRICING_MONTHLY_COST = "PricingMonthlyCost";
        public const string PACKAGE_ADMIN_ITEM_CODE_VISIBLE = "PackageAdminItemCodeVisible";
    }
}
