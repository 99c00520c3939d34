/*
 * Shared enumerations and small contracts used across the application. Members with explicit
 * numbers keep their integer value even if they are reordered. ProductType is marked for
 * data-contract serialization, and LineDiscountType carries display names for the UI.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Quoter
{
    public enum OverheadTypeEnum
    {
        Percent = 0, Fixed = 1
    };

    public enum OverheadCalcTypeEnum
    {
        Internally = 0, Client = 1
    };

    public enum OverheadBaseEnum
    {
        Sales = 0, Cost = 1
    };

    public enum LineDiscountType
    {
        [Display(Name = "None")]
        None,
        /// <summary>
        /// Shown to users as "Value", although the member name is Fixed.
        /// </summary>
        [Display(Name = "Value")]
        Fixed,
        [Display(Name = "Percent")]
        Percent
    }

    public enum PackageAreaType { Country = 0, Region, Area, Sector };

    /// <summary>
    /// DataContract and EnumMember let DataContractSerializer read and write these members.
    /// </summary>
    [DataContract]
    public enum ProductType
    {
        [EnumMember]
        Product = 0,
        [EnumMember]
        Label = 1,
        [EnumMember]
        Radio = 2,
        [EnumMember]
        Check = 3,
        [EnumMember]
        Combo = 4,
        [EnumMember]
        Custom = 5,
    }

    public enum QuoteStatusEnum { Draft, Active, Deleted, Rejected, Accepted };

    public enum Salutations { Mr, Miss, Mrs, Dr, Prof, Sir, Ms, Hon, Dear, Mnr, Mev };

    public enum CustomFieldTypeEnum { Text, Numeric, Check, Combo, MultiLine, DateTime, Date, Time };

    public enum MaskType { Any = 0, Integer, Decimal };

    public enum QuoteAttachmentType { Image = 0, File = 1, Photo = 2, GPS = 3, Signature = 4 };

    public enum PaymentPeriod { Week = 0, Month = 1, Quarter = 2, Semiyear = 3, Year = 4 };

    public enum CustomFieldAppliesToEnum { Quote = 0, Option, Product };

    public enum CustomFieldAddsToEnum { None = 0, BasePrice, SalesPrice, OnceOff, Monthly };

    public enum ProductTreeSortMode
    {
        PriceAscending,
        PriceDescending,
        AlphabeticallyAscending,
        AlphabeticallyDescending,
        CustomSortString
    };

    /// <summary>
    /// Validate and ValidateNonMandatory both return success and give a message through the out
    /// parameter.
    /// </summary>
    public interface IValidator
    {
        bool Validate(object value, out string message);
        bool ValidateNonMandatory(object value, out string message);
    }


    /// <summary>
    /// Counters are 64-bit, so progress stays correct for uploads over 2 GB.
    /// </summary>
    internal struct FileUploadProgress
    {
        internal Int64 BytesUploaded;
        internal Int64 BytesTotal;
    }

    /// <summary>
    /// ApplySavedTransferIds receives saved transfer ids keyed by string.
    /// </summary>
    public interface ITransferIDRecord
    {
        string TransferId { get; set; }
        void ApplySavedTransferIds(System.Collections.Generic.Dictionary<string, int> savedTransferIds);
    }
}
