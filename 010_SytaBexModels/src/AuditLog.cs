/*
 * Holds one audit entry: its time, the acting user, the kind of action, free text and an optional
 * integer key. The nested enum lists the action kinds, and the converter on ActionType makes JSON
 * carry the kind's name instead of its number.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SytaBex.Models
{
    public class AuditLog
    {
        public int idAudit { get; set; }
        /// <summary>
        /// Set to UTC when the object is constructed, unlike Memo.Created, which uses local time; a
        /// value assigned later or supplied by deserialization replaces it.
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;
        public int? fidUser { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public AuditActionType ActionType { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable, so an entry can be recorded with no key at all.
        /// </summary>
        public int? DataKey { get; set; }

        /// <summary>
        /// Members take implicit values from zero in declaration order (Login is 0, SaveQuote 1,
        /// and so on), so inserting or reordering a member shifts the number of every member after
        /// it. JSON written through the converter uses names and is unaffected, but any value kept
        /// as a number would then map to a different action; appending new members at the end keeps
        /// existing numbers stable.
        /// </summary>
        public enum AuditActionType
        {
            Login,
            SaveQuote,
            OpenQuote,
            QueryServer,
            GetCompanyList,
            NewUser,
            UpdateUser,
            DownloadPackage,
            UploadPackage,
            RegisterCompany,
            UpdateCompany,
            AttachUserToCompany,
            DetachUserFromCompany,
            PasswordResetRequest,
            PasswordChange,
            Error,
            AutoNumberOptionsChange,
            UpdateLicense,
            QuoteDeleted,
            QuoteRestored,
            ServerConfigSet,
            UpdateUserImage,
            PriceOverride,
            ClientCreated,
            ClientUpdated,
            CatalogPublished,
            CatalogDownloaded,
            SubscriptionUpdated,
            QuoteArchived,
            QuoteUnArchived,
            PaymentOptionsChange,
            SecurityRightsChange,
            ExportProducts,
            ImportProducts,
            PriceListUpdate,
            MergeClients,
            GenerateQuoteDocument,
            RequestApproval,
            AuthoriseApproval,
            DenyApproval,
            ChangeQuoteStage,
            ChangeQuoteStatus,
            CreateLead,
            UpdateLead,
            AssignLead,
            DeleteLead,
            ConvertLead,
            CreateMemo,
            UpdateMemo,
            DeleteMemo,
            CustomFieldsChange,
            OverridePaymentOption,
            OverridePrice,
            UnlockCustomField,
            UpdateTemplate,
            EmailQuote,
            SaveQuotePDF,
            PrintQuote,
            NewQuoteVersion,
            AddQuoteTag,
            RemoveQuoteTag,
            AttachUserToQuote,
            DetachUserFromQuote,
            AssignQuote,
            AssignClient,
            AddMemoAttachment,
            RemoveMemoAttachment,
            AddClientTag,
            RemoveClientTag,
            AddTargetSchedule,
            RemoveTargetSchedule,
            AddUserTargetSchedule,
            RemoveUserTargetSchedule,
            UpdateUserTargetSchedule,
            AddTeamTargetSchedule,
            RemoveTeamTargetSchedule,
            UpdateTeamTargetSchedule,
            CreateTeam,
            UpdateTeam,
            DeleteTeam,
            AddTeamMember,
            RemoveTeamMember,
            UpdateTeamMember,
            ViewReport,
            ExportReport,
            ExportClients,
            ImportClients,
            DeleteClient,
            ArchiveClient,
            RestoreClient,
            CreateStage,
            DeleteStage,
            UpdateStage,
            UpdateTargetSchedule,
            PriceImport,
            ProductsSaved,
            PackageSaved,
            AssignUserToPriceList,
            RemoveUserFromPriceList,
            SendForSignature,
            ImportContacts
        };
    }
}
