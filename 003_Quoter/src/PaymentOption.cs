/*
 * Holds one payment plan on a quote: its name, payment count and frequency, installment and
 * totals, factor overrides, and settings that take deposit, balloon, installment, interest and
 * total-payment figures from Excel cells or from a deal-value factor table. Properties raise
 * change notifications through base-class setters, and their attributes decide which are
 * change-tracked and serialized. The five Excel links get this object attached as a listener in
 * the constructor and detached in the finalizer. Factor brackets and team restrictions round-trip
 * as JSON strings through Factors and Teams. Calculation messages live in a lazy collection that
 * feeds a view model, with counted suspension to batch updates.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Quoter.Calculation;
using SytaBex.Models.CalculationMessages;
using Quoter.Extensions;
using Quoter.Integration.ServerSync;
using Quoter.LiveQuoteCalc;
using Quoter.QuoteView.CalcMessagesView;
using Quoter.UtilityClasses;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using static Quoter.qtPaymentOptionFactors;

namespace Quoter
{
    /// <summary>
    /// With DataContract, only members marked DataMember take part in that serialization, while
    /// XmlSerializer writes public properties under the element name PaymentOption unless they
    /// carry XmlIgnore.
    /// </summary>
    [XmlType("PaymentOption")]
    [DataContract]
    public class PaymentOption : NotifyingSyncedRecord<PaymentOption>, ICloneable, ICalculationMessageContainer, ITransferIDRecord
    {
        /// <summary>
        /// Given a new GUID string when the object is built; ApplySavedTransferIds uses it as the
        /// key to find this option's saved identifier.
        /// </summary>
        [DataMember]
        [ChangeTrackingIgnore]
        [JsonIgnore]
        public string TransferId { get; set; } = Guid.NewGuid().ToString();

        private string m_DisplayDescription;
        private string m_ErrorTooltip;
        private bool m_IsError;
        private qtCurrency m_Currency;
        private string m_Name;
        private string m_QuoteDescription;
        private int m_Periods;
        private bool m_Selected;
        private double m_Installment;
        private double m_InstallmentExTax;
        private double m_TotalRepayment;
        private PaymentPeriod m_Frequency;
        private double m_FactorUsed;
        private double m_FactorUsedExTax;
        private double m_BankFactor;
        private double m_Escalation;
        private string _Category;
        private decimal? m_FactorOverride;
        private int? m_FactorOverrideBy;
        private decimal? m_OriginalInstallment;
        private decimal? m_OriginalInstallmentExTax;
        private bool m_UseExcel;
        private string m_ExcelInputSheet;
        private string m_ExcelInputSales;
        private string m_ExcelInputBase;
        private string m_ExcelInputGP;
        private string m_ExcelInputSalesWithTax;
        private double m_DepositPercent;
        /// <summary>
        /// Each Excel link is created with the object so the constructor can attach listeners to it
        /// and the Sheet and Cell pass-through properties have a link to read on a fresh instance.
        /// </summary>
        private CalcExcelLink m_DepositExcel = new CalcExcelLink();
        private double m_BalloonPercent;
        private CalcExcelLink m_BalloonExcel = new CalcExcelLink();
        private double m_InstallmentFactor;
        private CalcExcelLink m_InstallmentExcel = new CalcExcelLink();
        private double m_InterestRate;
        private CalcExcelLink m_InterestRateExcel = new CalcExcelLink();
        private double m_TotalPaymentFactor;
        private CalcExcelLink m_TotalPaymentExcel = new CalcExcelLink();
        /// <summary>
        /// Starts with the default single open-ended bracket, so a new option resolves every deal
        /// value to a factor of 1 until Factors is assigned.
        /// </summary>
        private qtPaymentOptionFactors m_FactorLookup = new qtPaymentOptionFactors();
        private bool m_UseFactorTable;
        private string m_Factors;
        private string m_Teams;
        private string m_UIDisplay;
        /// <summary>
        /// Built on first read of CalculationMessages rather than here.
        /// </summary>
        private Collection<CalculationMessage> m_CalculationMessages;
        private CalcMessagesViewModel _CalcMessagesVM;

        /// <summary>
        /// Listeners are attached first, then Frequency is set through its property, so Month is
        /// the default and a change notification is raised for it.
        /// </summary>
        public PaymentOption() : base("payment_options")
        {
            AttachExcelCalcPropertyChangeEvents();
            Frequency = PaymentPeriod.Month;
        }

        /// <summary>
        /// Chains to the parameterless constructor so listeners and the default frequency are in
        /// place before the name is assigned.
        /// </summary>
        public PaymentOption(string sName) : this()
        {
            this.Name = sName;
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the object, removing it from the five
        /// links the properties hold at that moment.
        /// </summary>
        ~PaymentOption()
        {
            DetachExcelCalcPropertyChangeEvents();
        }

        /// <summary>
        /// Clones the current PaymentOption, preserving the ID from Quote Manager
        /// </summary>
        /// <returns></returns>
        public PaymentOption CloneWithID()
        {
            // Clone leaves ID at 0; copying idPaymentOption back makes the copy point at the same
            // stored record. Clone always returns a PaymentOption, so the cast never yields null.
            PaymentOption newOne = Clone() as PaymentOption;
            newOne.idPaymentOption = idPaymentOption;

            return newOne;
        }

        /// <summary>
        /// Clones the current payment option as a new record
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The new instance runs the parameterless constructor, so its own Excel links exist
            // and have it attached before values are copied in.
            PaymentOption newOne = new PaymentOption();

            this.CopyProperties(newOne, true);

            // Detaches and then reattaches this source object on its current links, in that order,
            // after the copy.
            DetachExcelCalcPropertyChangeEvents();
            AttachExcelCalcPropertyChangeEvents();

            // Zeroing ID also zeroes idPaymentOption, since that property reads ID, so
            // qtPaymentOptions.Add accepts the copy even when an option with the same name is
            // already present.
            newOne.ID = 0;
            return newOne;
        }

        /// <summary>
        /// Touches the same five links as DetachExcelCalcPropertyChangeEvents, so each attach has a
        /// matching detach.
        /// </summary>
        private void AttachExcelCalcPropertyChangeEvents()
        {
            InstallmentExcel.AttachChangeEvent(this);
            InterestRateExcel.AttachChangeEvent(this);
            BalloonExcel.AttachChangeEvent(this);
            DepositExcel.AttachChangeEvent(this);
            TotalPaymentExcel.AttachChangeEvent(this);
        }

        private void DetachExcelCalcPropertyChangeEvents()
        {
            InstallmentExcel.DetachChangeEvent(this);
            InterestRateExcel.DetachChangeEvent(this);
            BalloonExcel.DetachChangeEvent(this);
            DepositExcel.DetachChangeEvent(this);
            TotalPaymentExcel.DetachChangeEvent(this);
        }

        /// <summary>
        /// Periods of 0 or 1 print only name and currency-formatted installment; otherwise the
        /// frequency name is repeated in lower case with an s. Example: Name Lease, Installment
        /// 250, Frequency Month, Periods 36 gives "Lease: $250.00 per Month for 36 months" under a
        /// US-dollar culture.
        /// </summary>
        public override string ToString()
        {
            if (this.Periods == 1 || this.Periods == 0)
                return $"{m_Name}: {this.Installment:C}";

            // Start by adding the regular quote description
            var sDesc = $"{m_Name}: {this.Installment:C} per {this.Frequency} for {this.Periods} {this.Frequency.ToString().ToLower()}s";

            return sDesc;
        }

        /// <summary>
        /// Same layout with a caller-supplied symbol instead of culture currency formatting. The
        /// single-payment form prints the raw installment; the multi-period form uses N2. Example:
        /// symbol R, Category Gold, Name Rent, Installment 99.5, Month, 12 periods gives "Gold
        /// Rent: R99.50 per Month for 12 months" in a culture using a dot as decimal separator.
        /// </summary>
        public string ToString(string currencySymbol)
        {
            if (this.Periods == 1 || this.Periods == 0)
                return $"{(Category != null ? Category + " " : "")}{m_Name}: {currencySymbol}{this.Installment}";

            // Start by adding the regular quote description
            var sDesc = $"{(Category != null ? Category + " " : "")}{m_Name}: {currencySymbol}{this.Installment:N2} per {this.Frequency} for {this.Periods} {this.Frequency.ToString().ToLower()}s";

            return sDesc;
        }

        /// <summary>
        /// Alias for the base record's ID so the identifier is serialized under this name; the
        /// setter returns early on an equal value and notifies only on a real change.
        /// </summary>
        [DataMember]
        public int idPaymentOption
        {
            get { return this.ID; }
            set { if (ID == value) return; else { this.ID = value; OnPropertyChanged(nameof(idPaymentOption)); } }
        }

        /// <summary>
        /// Set only by ApplySavedTransferIds in this class and not written to JSON.
        /// </summary>
        [JsonIgnore]
        public int idQuotePaymentOption { get; set; }

        /// <summary>
        /// When TransferId is not in the map, idQuotePaymentOption keeps its current value; a null
        /// map throws when TryGetValue is called.
        /// </summary>
        public void ApplySavedTransferIds(Dictionary<string, int> savedTransferIds)
        {
            if (savedTransferIds.TryGetValue(TransferId, out int foundId))
            {
                this.idQuotePaymentOption = foundId;
            }
        }

        public string DisplayDescription
        {
            get { return m_DisplayDescription; }
            set { this.SetValueIfChanged(ref m_DisplayDescription, value, nameof(DisplayDescription)); }
        }

        /// <summary>
        /// UI-only state: excluded from XML, JSON and change tracking, so it never travels with the
        /// record.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [ChangeTrackingIgnore]
        public string ErrorTooltip
        {
            get
            {
                return m_ErrorTooltip;
            }
            set
            {
                this.SetValueIfChanged(ref m_ErrorTooltip, value, nameof(ErrorTooltip));
                m_ErrorTooltip = value;
                OnPropertyChanged(nameof(ErrorTooltip));
            }
        }

        /// <summary>
        /// Excluded from XML and change tracking but, lacking JsonIgnore, still written by JSON
        /// serialization.
        /// </summary>
        [XmlIgnore]
        [ChangeTrackingIgnore]
        public bool IsError
        {
            get => m_IsError;
            set => this.SetValueIfChanged(ref m_IsError, value, nameof(IsError));
        }
        [XmlIgnore]
        [ChangeTrackingIgnore]
        public qtCurrency Currency
        {
            get => m_Currency;
            set => this.SetValueIfChanged(ref m_Currency, value, nameof(Currency));
        }

        #region Data Properties
        /// <summary>
        /// The 1 to 45 character limit applies when data-annotation validation runs; Name is also
        /// the duplicate key checked by qtPaymentOptions.Add.
        /// </summary>
        [DataMember, StringLength(45, MinimumLength = 1)]
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                this.SetValueIfChanged(ref m_Name, value, nameof(Name));
            }
        }

        [DataMember, StringLength(96)]
        public string QuoteDescription
        {
            get
            {
                return m_QuoteDescription;
            }
            set
            {
                this.SetValueIfChanged(ref m_QuoteDescription, value, nameof(QuoteDescription));
            }
        }

        /// <summary>
        /// ToString treats 0 and 1 as a single payment and drops the frequency text.
        /// </summary>
        [DataMember]
        public int Periods
        {
            get
            {
                return m_Periods;
            }
            set
            {
                this.SetValueIfChanged(ref m_Periods, value, nameof(Periods));
            }
        }

        [ChangeTrackingIgnore, JsonIgnore]
        public bool Selected
        {
            get
            {
                return m_Selected;
            }
            set
            {
                this.SetValueIfChanged(ref m_Selected, value, nameof(Selected));
            }
        }

        /// <summary>
        /// A calculated result: like InstallmentExTax, TotalRepayment, FactorUsed, FactorUsedExTax
        /// and BankFactor it has no DataMember, so DataContract serialization does not write it.
        /// </summary>
        [ChangeTrackingIgnore]
        public double Installment
        {
            get
            {
                return m_Installment;
            }
            set
            {
                this.SetValue(ref m_Installment, value, nameof(Installment));
            }
        }

        [ChangeTrackingIgnore]
        public double InstallmentExTax
        {
            get
            {
                return m_InstallmentExTax;
            }
            set
            {
                this.SetValue(ref m_InstallmentExTax, value, nameof(InstallmentExTax));
            }
        }

        [ChangeTrackingIgnore]
        public double TotalRepayment
        {
            get
            {
                return m_TotalRepayment;
            }
            set
            {
                this.SetValueIfChanged(ref m_TotalRepayment, value, nameof(TotalRepayment));
            }
        }

        /// <summary>
        /// Defaults to Month from the constructor; both ToString overloads print its enum name and
        /// a lower-cased plural of it.
        /// </summary>
        [DataMember]
        public PaymentPeriod Frequency
        {
            get
            {
                return m_Frequency;
            }
            set
            {
                this.SetValueIfChanged(ref m_Frequency, value, nameof(Frequency));
            }
        }

        [ChangeTrackingIgnore]
        public double FactorUsed
        {
            get { return m_FactorUsed; }
            set { this.SetValueIfChanged(ref m_FactorUsed, value, nameof(FactorUsed)); }
        }
        [ChangeTrackingIgnore]
        public double FactorUsedExTax
        {
            get { return m_FactorUsedExTax; }
            set { this.SetValue(ref m_FactorUsedExTax, value, nameof(FactorUsedExTax)); }
        }

        [ChangeTrackingIgnore]
        public double BankFactor
        {
            get { return m_BankFactor; }
            set { this.SetValueIfChanged(ref m_BankFactor, value, nameof(BankFactor)); }
        }

        [DataMember]
        public double Escalation
        {
            get { return m_Escalation; }
            set { this.SetValueIfChanged(ref m_Escalation, value, nameof(Escalation)); }
        }

        /// <summary>
        /// The getter turns null into an empty string, so readers never get null even though the
        /// backing field may hold it.
        /// </summary>
        [DataMember]
        [StringLength(256)]
        public string Category
        {
            get => string.IsNullOrEmpty(_Category) ? string.Empty : _Category;
            set => this.SetValueIfChanged(ref _Category, value, nameof(Category));
        }

        /// <summary>
        /// Nullable, so having no override is distinct from an override of zero; persisted as a
        /// data member yet excluded from change tracking.
        /// </summary>
        [DataMember]
        [ChangeTrackingIgnore]
        public decimal? FactorOverride { get => m_FactorOverride; set => this.SetValueIfChanged(ref m_FactorOverride, value, nameof(FactorOverride)); }

        [DataMember]
        [ChangeTrackingIgnore]
        public int? FactorOverrideBy { get => m_FactorOverrideBy; set => this.SetValueIfChanged(ref m_FactorOverrideBy, value, nameof(FactorOverrideBy)); }

        /// <summary>
        /// Assigns and notifies on every set, with no equality check, unlike the SetValueIfChanged
        /// properties.
        /// </summary>
        [DataMember]
        [ChangeTrackingIgnore]
        public decimal? OriginalInstallment
        {
            get { return m_OriginalInstallment; }
            set
            {
                m_OriginalInstallment = value;
                OnPropertyChanged(nameof(OriginalInstallment));
            }
        }

        [DataMember]
        [ChangeTrackingIgnore]
        public decimal? OriginalInstallmentExTax
        {
            get { return m_OriginalInstallmentExTax; }
            set
            {
                m_OriginalInstallmentExTax = value;
                OnPropertyChanged(nameof(OriginalInstallmentExTax));
            }
        }

        #endregion

        #region Data Properties
        [DataMember]
        public bool UseExcel
        {
            get { return m_UseExcel; }
            set { this.SetValueIfChanged(ref m_UseExcel, value, nameof(UseExcel)); }
        }

        [DataMember]
        public string ExcelInputSheet
        {
            get
            {
                return m_ExcelInputSheet;
            }
            set
            {
                this.SetValueIfChanged(ref m_ExcelInputSheet, value, nameof(ExcelInputSheet));
            }
        }

        [DataMember]
        public string ExcelInputSales
        {
            get
            {
                return m_ExcelInputSales;
            }
            set
            {
                this.SetValueIfChanged(ref m_ExcelInputSales, value, nameof(ExcelInputSales));
            }
        }

        [DataMember]
        public string ExcelInputBase
        {
            get
            {
                return m_ExcelInputBase;
            }
            set
            {
                this.SetValueIfChanged(ref m_ExcelInputBase, value, nameof(ExcelInputBase));
            }
        }

        [DataMember]
        public string ExcelInputGP
        {
            get
            {
                return m_ExcelInputGP;
            }
            set
            {
                this.SetValueIfChanged(ref m_ExcelInputGP, value, nameof(ExcelInputGP));
            }
        }

        [DataMember]
        public string ExcelInputSalesWithTax
        {
            get
            {
                return m_ExcelInputSalesWithTax;
            }
            set
            {
                this.SetValueIfChanged(ref m_ExcelInputSalesWithTax, value, nameof(ExcelInputSalesWithTax));
            }
        }

        [DataMember]
        public double DepositPercent
        {
            get { return m_DepositPercent; }
            set { this.SetValueIfChanged(ref m_DepositPercent, value, nameof(DepositPercent)); }
        }

        /// <summary>
        /// Setter only swaps the reference and notifies when it differs; listener attachment is
        /// done by the constructor and Clone, not here.
        /// </summary>
        [ChangeTrackingIgnore]
        public CalcExcelLink DepositExcel
        {
            get
            {
                return m_DepositExcel;
            }
            set
            {
                if (m_DepositExcel == value)
                    return;
                m_DepositExcel = value;
                OnPropertyChanged(nameof(DepositExcel));
            }
        }

        /// <summary>
        /// Flattens the link into plain string data members, Sheet here and ExcelOut in
        /// DepositExcelCell, so the link itself need not be serialized. It raises no notification
        /// of its own and needs DepositExcel to be non-null.
        /// </summary>
        [DataMember]
        public string DepositExcelSheet
        {
            get
            {
                return m_DepositExcel.Sheet;
            }

            set
            {
                m_DepositExcel.Sheet = value;
            }
        }

        [DataMember]
        public string DepositExcelCell
        {
            get
            {
                return m_DepositExcel.ExcelOut;
            }

            set
            {
                m_DepositExcel.ExcelOut = value;
            }
        }

        [DataMember]
        public double BalloonPercent
        {
            get { return m_BalloonPercent; }
            set { this.SetValueIfChanged(ref m_BalloonPercent, value, nameof(BalloonPercent)); }
        }

        [ChangeTrackingIgnore]
        public CalcExcelLink BalloonExcel
        {
            get
            {
                return m_BalloonExcel;
            }
            set
            {
                if (m_BalloonExcel == value)
                    return;
                m_BalloonExcel = value;
                OnPropertyChanged(nameof(BalloonExcel));
            }
        }

        /// <summary>
        /// Same flattening as DepositExcelSheet, for the balloon link.
        /// </summary>
        [DataMember]
        public string BalloonExcelSheet
        {
            get
            {
                return m_BalloonExcel.Sheet;
            }

            set
            {
                m_BalloonExcel.Sheet = value;
            }
        }

        [DataMember]
        public string BalloonExcelCell
        {
            get
            {
                return m_BalloonExcel.ExcelOut;
            }

            set
            {
                m_BalloonExcel.ExcelOut = value;
            }
        }

        [DataMember]
        public double InstallmentFactor
        {
            get { return m_InstallmentFactor; }
            set { this.SetValueIfChanged(ref m_InstallmentFactor, value, nameof(InstallmentFactor)); }
        }

        [ChangeTrackingIgnore]
        public CalcExcelLink InstallmentExcel
        {
            get
            {
                return m_InstallmentExcel;
            }
            set
            {
                if (m_InstallmentExcel == value)
                    return;
                m_InstallmentExcel = value;
                OnPropertyChanged(nameof(InstallmentExcel));
            }
        }

        /// <summary>
        /// Same flattening as DepositExcelSheet, for the installment link.
        /// </summary>
        [DataMember]
        public string InstallmentExcelSheet
        {
            get
            {
                return m_InstallmentExcel.Sheet;
            }

            set
            {
                m_InstallmentExcel.Sheet = value;
            }
        }

        [DataMember]
        public string InstallmentExcelCell
        {
            get
            {
                return m_InstallmentExcel.ExcelOut;
            }

            set
            {
                m_InstallmentExcel.ExcelOut = value;
            }
        }

        [DataMember]
        public double InterestRate
        {
            get { return m_InterestRate; }
            set { this.SetValueIfChanged(ref m_InterestRate, value, nameof(InterestRate)); }
        }

        [ChangeTrackingIgnore]
        public CalcExcelLink InterestRateExcel
        {
            get
            {
                return m_InterestRateExcel;
            }
            set
            {
                if (m_InterestRateExcel == value)
                    return;
                m_InterestRateExcel = value;
                OnPropertyChanged(nameof(InterestRateExcel));
            }
        }

        /// <summary>
        /// Same flattening as DepositExcelSheet, for the interest-rate link.
        /// </summary>
        [DataMember]
        public string InterestRateExcelSheet
        {
            get
            {
                return m_InterestRateExcel.Sheet;
            }

            set
            {
                m_InterestRateExcel.Sheet = value;
            }
        }

        [DataMember]
        public string InterestRateExcelCell
        {
            get
            {
                return m_InterestRateExcel.ExcelOut;
            }

            set
            {
                m_InterestRateExcel.ExcelOut = value;
            }
        }

        [DataMember]
        public double TotalPaymentFactor
        {
            get { return m_TotalPaymentFactor; }
            set { this.SetValueIfChanged(ref m_TotalPaymentFactor, value, nameof(TotalPaymentFactor)); }
        }

        [ChangeTrackingIgnore]
        public CalcExcelLink TotalPaymentExcel
        {
            get
            {
                return m_TotalPaymentExcel;
            }
            set
            {
                if (m_TotalPaymentExcel == value)
                    return;
                m_TotalPaymentExcel = value;
                OnPropertyChanged(nameof(TotalPaymentExcel));
            }
        }

        /// <summary>
        /// Same flattening as DepositExcelSheet, for the total-payment link.
        /// </summary>
        [DataMember]
        public string TotalPaymentExcelSheet
        {
            get
            {
                return m_TotalPaymentExcel.Sheet;
            }

            set
            {
                m_TotalPaymentExcel.Sheet = value;
            }
        }

        [DataMember]
        public string TotalPaymentExcelCell
        {
            get
            {
                return m_TotalPaymentExcel.ExcelOut;
            }

            set
            {
                m_TotalPaymentExcel.ExcelOut = value;
            }
        }

        /// <summary>
        /// No setter: the lookup is replaced only when Factors is assigned a new string, and can be
        /// edited in place through its SetFactor and Clear methods.
        /// </summary>
        [XmlIgnore]
        public qtPaymentOptionFactors FactorLookup
        {
            get => m_FactorLookup;
        }

        [DataMember]
        public bool UseFactorTable
        {
            get { return m_UseFactorTable; }
            set
            {
                if (m_UseFactorTable == value)
                    return;
                m_UseFactorTable = value;
                OnPropertyChanged(nameof(UseFactorTable));
            }
        }

        /// <summary>
        /// The getter serializes the live lookup, so in-place SetFactor or Clear edits appear here.
        /// The setter rebuilds the lookup from the string; null or unparsable input leaves a lookup
        /// with ErrorCondition set and only the default open-ended bracket, and JSON null also
        /// keeps that default.
        /// </summary>
        [DataMember]
        public string Factors
        {
            get
            {
                return m_FactorLookup?.ToString();
            }

            set
            {
                if (m_Factors == value)
                    return;
                m_Factors = value;
                m_FactorLookup = new qtPaymentOptionFactors(value);
                OnPropertyChanged(nameof(Factors));
            }
        }

        /// <summary>
        /// A list of IDs of teams that this payment option applies to. If none, then this payment option is assumed to be available to all users. If using the Teams feature, this limits the payment option to only the specified teams.
        /// </summary>
        [XmlIgnore]
        public List<int> TeamIdList { get; set; }

        /// <summary>
        /// This is intended only to be used to save teams settings to CM DB. This functionality is not exposed in the UI
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public string Teams
        {
            // Null when there are no team IDs, otherwise a JSON array such as [3,7]; it reads
            // TeamIdList rather than the stored string, so direct edits to the list show up here.
            get
            {
                return TeamIdList != null && TeamIdList.Count > 0 ? JsonConvert.SerializeObject(TeamIdList) : null;
            }
            // Null or unparsable input clears both the list and the stored string, and the
            // notification fires either way; the JSON text null yields a null list.
            set
            {
                if (m_Teams == value)
                    return;
                m_Teams = value;
                try 
                { 
                    TeamIdList = JsonConvert.DeserializeObject<List<int>>(m_Teams); 
                }
                catch(Exception) 
                { 
                    TeamIdList = null;
                    m_Teams = null;
                }
                OnPropertyChanged(nameof(Teams));
            }
        }
        #endregion
        #region UI Properties
        [XmlIgnore]
        [JsonIgnore]
        [ChangeTrackingIgnore]
        public string UIDisplay
        {
            get
            {
                return m_UIDisplay;
            }
            set
            {
                this.SetValueIfChanged(ref m_UIDisplay, value, nameof(UIDisplay));
            }
        }

        /// <summary>
        /// The lazy collection's handler forwards the current messages to the view model on each
        /// change unless updates are suspended, and forwards nothing while the view model is null.
        /// A collection assigned through the setter has no such handler, and one that is not a
        /// BulkObservableCollection makes the suspend and resume calls skip notification batching.
        /// </summary>
        [JsonIgnore]
        [ChangeTrackingIgnore]
        public Collection<CalculationMessage> CalculationMessages
        {
            get
            {
                if (m_CalculationMessages == null)
                {
                    var messages = new BulkObservableCollection<CalculationMessage>();
                    messages.CollectionChanged += (s, e) =>
                    {
                        if (!m_SuspendCalculationMessageUpdates)
                            _CalcMessagesVM?.OnSourceChanged(this.CalculationMessages);
                    };
                    m_CalculationMessages = messages;
                }
                return m_CalculationMessages;
            }
            set { this.SetValue(ref m_CalculationMessages, value, nameof(CalculationMessages)); }
        }

        /// <summary>
        /// Read by the collection handler on every change; the answer comes from
        /// CalculationMessageSuspension applied to the counter below.
        /// </summary>
        private bool m_SuspendCalculationMessageUpdates
        {
            get => LiveQuoteCalc.CalculationMessageSuspension.IsSuspended(ref m_SuspendCalculationMessageUpdateCount);
        }

        // The property changed blocker is required here because whenever the messages collection changes, we need to update this here regardless of whether the property changed event is raised or not.
        private int m_SuspendCalculationMessageUpdateCount = 0;
        /// <summary>
        /// The counter is passed by ref to CalculationMessageSuspension, whose bool results decide
        /// when the collection's notifications actually pause or resume. On a reported resume it
        /// raises CalculationMessages changed, builds the view model on first use and announces
        /// CalcMessagesVM, then pushes the current messages into it.
        /// </summary>
        public void SuspendCalculationMessageUpdates(bool suspend)
        {
            if (suspend)
            {
                if (LiveQuoteCalc.CalculationMessageSuspension.Suspend(ref m_SuspendCalculationMessageUpdateCount))
                {
                    (this.CalculationMessages as BulkObservableCollection<CalculationMessage>)?.SuspendNotifications();
                }
            }
            else
            {
                if (LiveQuoteCalc.CalculationMessageSuspension.Resume(ref m_SuspendCalculationMessageUpdateCount))
                {
                    (this.CalculationMessages as BulkObservableCollection<CalculationMessage>)?.ResumeNotifications();
                    this.RaisePropertyChanged(nameof(this.CalculationMessages));
                    // The view model is created only here, so CalcMessagesVM stays null until the
                    // first resume that Resume reports.
                    if (_CalcMessagesVM == null)
                    {
                        _CalcMessagesVM = new CalcMessagesViewModel();
                        RaisePropertyChanged(nameof(CalcMessagesVM));
                    }
                    _CalcMessagesVM.OnSourceChanged(this.CalculationMessages);
                }
            }
        }

        /// <summary>
        /// Null until SuspendCalculationMessageUpdates creates it during a resume.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public CalcMessagesViewModel CalcMessagesVM
        {
            get => _CalcMessagesVM;
        }
        #endregion
    }
}
