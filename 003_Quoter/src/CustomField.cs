/*
 * Holds one custom field definition together with the value entered for it, keeping that value as
 * text in Value and exposing numeric, boolean, date, date-time and time views that parse from that
 * text and format back into it. Setters raise change notifications for the property and for each
 * view derived from it, so bindings re-read them. Numeric fields keep a cached double in
 * m_NumericValue, and the Value and NumericValue setters update each other. Dates and times are
 * written in fixed invariant formats but read leniently, trying exact formats before invariant and
 * current-culture parsing. ResolveDefaultValue turns "now" and "today" into concrete text, and
 * CopyTo and CloneAsNewType copy fields by reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Quoter.Extensions;

namespace Quoter
{
    /// <summary>
    /// The XML type name differs from the class name, and CustomFieldViewModel registers
    /// "CustomField", so the base and derived types serialize under distinct names.
    /// </summary>
    [XmlType("CustomFieldBase")]
    public class CustomField : Integration.ServerSync.NotifyingSyncedRecord<CustomField>, ITransferIDRecord
    {
        private string m_Name;
        private CustomFieldTypeEnum m_FieldType;
        private string m_Value;
        private string m_Default;
        private int m_Sort;
        private double? m_NumericValue;
        private CustomFieldAppliesToEnum m_AppliesTo;
        private string m_ComboItems;
        private string m_Category;
        private string m_HelpText;
        private CustomFieldAddsToEnum m_AddsTo;
        /// <summary>
        /// Starts at 2, so a field whose Decimals is never set reports two.
        /// </summary>
        private int? m_Decimals = 2;
        private const string DateTimeValueFormat = "yyyy-MM-dd HH:mm";
        private const string DateValueFormat = "yyyy-MM-dd";
        /// <summary>
        /// The colon is escaped because TimeSpan custom formats accept literal characters only when
        /// escaped; the three constants are the canonical texts the formatters write.
        /// </summary>
        private const string TimeValueFormat = @"hh\:mm";

        /// <summary>
        /// Tried in order by ParseDateTimeValue before any culture-based parsing: first the written
        /// format, then texts with seconds, with an ISO "T" separator, with fractional seconds and
        /// an offset, and the round-trip and sortable standard patterns.
        /// </summary>
        private static readonly string[] DateTimeParseFormats =
        {
            DateTimeValueFormat,
            "yyyy-MM-dd HH:mm:ss",
            "yyyy-MM-ddTHH:mm",
            "yyyy-MM-ddTHH:mm:ss",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFFK",
            "o",
            "s"
        };

        /// <summary>
        /// Accepted by ParseTimeValue with or without a leading zero on the hour and with or
        /// without seconds, so "9:05" and "09:05:30" both parse exactly.
        /// </summary>
        private static readonly string[] TimeParseFormats =
        {
            TimeValueFormat,
            @"h\:mm",
            @"hh\:mm\:ss",
            @"h\:mm\:ss"
        };
        private double? m_MinValue;
        private double? m_MaxValue;
        private bool m_Protected;
        private bool m_EditableWhileLocked;

        /// <summary>
        /// Transfer identifier for round-trip synchronization without exposing real database IDs.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string TransferId { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Passes "custom_fields" to the synced-record base and seeds the numeric cache with 0
        /// rather than null, so NumericValue on a new field reads 0 instead of parsing the
        /// still-null Value.
        /// </summary>
        public CustomField()
            : base("custom_fields")
        {
            m_NumericValue = 0.0;
        }

        /// <summary>
        /// Apply saved transfer IDs from the portfolio file to the loaded database records.
        /// </summary>
        public void ApplySavedTransferIds(Dictionary<string, int> savedTransferIds)
        {
            // Looks the record up by its TransferId; when no saved entry matches, idQuoteCustom
            // keeps its current value. The dictionary must not be null.
            if (savedTransferIds.TryGetValue(TransferId, out int realId))
            {
                idQuoteCustom = realId;
            }
        }

        /// <summary>
        /// Quote-specific identifier (r_quotecustom.idQuoteCustom) — loaded from DB, not serialized.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int idQuoteCustom { get; set; }

        [DataMember]
        public int idCustomField
        {
            // The field's identifier is the base record's ID; the setter notifies only on an
            // actual change.
            get { return ID; }

            set
            {
                if (ID != value)
                {
                    ID = value;
                    OnPropertyChanged("idCustomField");
                }
            }
        }

        [DataMember]
        [MaxLength(45)]
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        [DataMember]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public CustomFieldTypeEnum FieldType
        {
            get { return m_FieldType; }
            set
            {
                if (m_FieldType != value)
                {
                    m_FieldType = value;
                    OnPropertyChanged("FieldType");
                    // The two default views are re-announced here so bindings to them are re-read
                    // after a type change.
                    OnPropertyChanged(nameof(DefaultNumericValue));
                    OnPropertyChanged(nameof(DefaultBooleanValue));
                }
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public virtual string Value
        {
            get { return m_Value; }
            set
            {
                if (m_Value != value)
                {
                    // The equality check uses the incoming text, but the stored text has invalid
                    // XML characters removed, so what is kept can differ from what was assigned.
                    m_Value = MyExtensions.RemoveInvalidXmlChars(value);
                    OnPropertyChanged("Value");
                    OnPropertyChanged(nameof(DateTimeValue));
                    OnPropertyChanged(nameof(DateValue));
                    OnPropertyChanged(nameof(TimeValue));
                    // m_Value is already stored when this runs, which lets the write-back from
                    // NumericValue end the cycle: assigning "3" (converting to 3) stores "3",
                    // NumericValue becomes 3, and writing "3" back finds no change. Text such as
                    // "3.0" re-enters once, is replaced by "3", and stops when the number compares
                    // equal.
                    if (FieldType == CustomFieldTypeEnum.Numeric)
                        NumericValue = MyExtensions.SafeCultureConvertTo(value, new double?());
                }
            }
        }

        [DataMember]
        [MaxLength(1024)]
        public string Default
        {
            get { return m_Default; }
            set
            {
                if (m_Default != value)
                {
                    m_Default = value;
                    OnPropertyChanged("Default");
                    OnPropertyChanged(nameof(DefaultNumericValue));
                    OnPropertyChanged(nameof(DefaultBooleanValue));
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        [XmlIgnore]
        [IgnoreDataMember]
        public double? DefaultNumericValue
        {
            // Blank defaults give null; other text goes through the culture-tolerant conversion.
            // The setter writes invariant text, so 2.5 is stored as "2.5" under any culture.
            get => string.IsNullOrWhiteSpace(Default) ? new double?() : Default.SafeCultureConvertTo(new double?());
            set => Default = value?.ToString(CultureInfo.InvariantCulture);
        }

        [Newtonsoft.Json.JsonIgnore]
        [XmlIgnore]
        [IgnoreDataMember]
        public bool DefaultBooleanValue
        {
            // True only when Default parses as a boolean that is true; null, "yes" or any other
            // text reads as false. The setter writes "True" or "False".
            get => bool.TryParse(Default, out bool result) && result;
            set => Default = value ? bool.TrueString : bool.FalseString;
        }

        [DataMember]
        public int Sort
        {
            get { return m_Sort; }
            set
            {
                if (m_Sort != value)
                {
                    m_Sort = value;
                    OnPropertyChanged("Sort");
                }
            }
        }

        [DataMember]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public CustomFieldAppliesToEnum AppliesTo
        {
            get { return m_AppliesTo; }
            set
            {
                if (m_AppliesTo != value)
                {
                    m_AppliesTo = value;
                    OnPropertyChanged("AppliesTo");
                }
            }
        }

        [DataMember]
        [MaxLength(512)]
        public string ComboItems
        {
            get { return m_ComboItems; }
            set
            {
                if (m_ComboItems != value)
                {
                    m_ComboItems = value;
                    OnPropertyChanged("ComboItems");
                }
            }
        }

        [DataMember]
        [MaxLength(128)]
        public string Category
        {
            get { return m_Category; }
            set
            {
                if (m_Category != value)
                {
                    m_Category = value;
                    OnPropertyChanged("Category");
                }
            }
        }

        [DataMember]
        [MaxLength(1024)]
        [XmlIgnore]
        public string HelpText
        {
            get { return m_HelpText; }
            set
            {
                if (m_HelpText != value)
                {
                    m_HelpText = value;
                    OnPropertyChanged("HelpText");
                }
            }
        }

        [DataMember]
        public CustomFieldAddsToEnum AddsTo
        {
            get { return m_AddsTo; }
            set { SetValueIfChanged(ref m_AddsTo, value, "AddsTo"); }
        }

        [XmlIgnore]
        public virtual double? NumericValue
        {
            get
            {
                // Lazy parse: while the cache is null, each read converts the stored text again.
                if (m_NumericValue == null)
                    m_NumericValue = MyExtensions.SafeCultureConvertTo(m_Value, new double?());
                return m_NumericValue;
            }

            set
            {
                // object.Equals treats two nulls as equal and compares boxed doubles by value, so
                // only a real change writes back into Value.
                if (!object.Equals(m_NumericValue, value))
                {
                    m_NumericValue = value;
                    // ToString on a null double? yields an empty string, so clearing the number
                    // leaves Value as "".
                    Value = value.ToString();
                }
                // Raised even when nothing changed, so listeners re-read after every assignment.
                OnPropertyChanged("NumericValue");
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        [XmlIgnore]
        [IgnoreDataMember]
        public DateTime? DateTimeValue
        {
            // Computed from Value on each read with nothing cached; unparsable text reads as null,
            // and assigning null clears Value.
            get => ParseDateTimeValue(Value);
            set => Value = value.HasValue ? FormatDateTimeValue(value.Value) : null;
        }

        [Newtonsoft.Json.JsonIgnore]
        [XmlIgnore]
        [IgnoreDataMember]
        public DateTime? DateValue
        {
            // Same parse as DateTimeValue with the time of day dropped; written back as the date
            // only.
            get => ParseDateTimeValue(Value)?.Date;
            set => Value = value.HasValue ? FormatDateValue(value.Value) : null;
        }

        [Newtonsoft.Json.JsonIgnore]
        [XmlIgnore]
        [IgnoreDataMember]
        public TimeSpan? TimeValue
        {
            // Written as hours and minutes, so seconds in an assigned TimeSpan are lost on the
            // round trip.
            get => ParseTimeValue(Value);
            set => Value = value.HasValue ? FormatTimeValue(value.Value) : null;
        }

        /// <summary>
        /// Turns "now" and "today" (any case, surrounding spaces ignored) into concrete text for
        /// date-time, date and time fields; blank input, any other text and any other field type
        /// come back unchanged and untrimmed. For a Time field "today" gives "00:00", the start of
        /// the day, and "now" gives the current hour and minute.
        /// </summary>
        internal static string ResolveDefaultValue(CustomFieldTypeEnum fieldType, string defaultValue)
        {
            if (string.IsNullOrWhiteSpace(defaultValue))
                return defaultValue;

            string normalized = defaultValue.Trim();
            // Read once so every branch uses the same instant.
            DateTime now = DateTime.Now;

            switch (fieldType)
            {
                case CustomFieldTypeEnum.DateTime:
                    if (normalized.Equals("now", StringComparison.OrdinalIgnoreCase))
                        return FormatDateTimeValue(now);
                    if (normalized.Equals("today", StringComparison.OrdinalIgnoreCase))
                        return FormatDateTimeValue(DateTime.Today);
                    break;

                // For Date fields both keywords mean the current date.
                case CustomFieldTypeEnum.Date:
                    if (normalized.Equals("now", StringComparison.OrdinalIgnoreCase) ||
                        normalized.Equals("today", StringComparison.OrdinalIgnoreCase))
                        return FormatDateValue(now);
                    break;

                case CustomFieldTypeEnum.Time:
                    if (normalized.Equals("now", StringComparison.OrdinalIgnoreCase))
                        return FormatTimeValue(now.TimeOfDay);
                    if (normalized.Equals("today", StringComparison.OrdinalIgnoreCase))
                        return FormatTimeValue(TimeSpan.Zero);
                    break;
            }

            return defaultValue;
        }

        private static string FormatDateTimeValue(DateTime value) =>
            value.ToString(DateTimeValueFormat, CultureInfo.InvariantCulture);

        private static string FormatDateValue(DateTime value) =>
            value.Date.ToString(DateValueFormat, CultureInfo.InvariantCulture);

        /// <summary>
        /// Rebuilt from Hours and Minutes alone, which drops days, seconds and fractions: 1 day
        /// 2:30:45 formats as "02:30".
        /// </summary>
        private static string FormatTimeValue(TimeSpan value) =>
            new TimeSpan(value.Hours, value.Minutes, 0).ToString(TimeValueFormat, CultureInfo.InvariantCulture);

        private static DateTime? ParseDateTimeValue(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            // Exact formats first so the written form and ISO texts parse the same on every
            // machine; AssumeLocal treats text without an offset as local time.
            if (DateTime.TryParseExact(value, DateTimeParseFormats, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime parsedExact))
            {
                return parsedExact;
            }

            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime parsedInvariant))
                return parsedInvariant;

            // Last resort for text in the user's own format; anything still unreadable gives null
            // rather than an exception.
            if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out DateTime parsedCurrent))
                return parsedCurrent;

            return null;
        }

        private static TimeSpan? ParseTimeValue(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            // Exact patterns first, then general TimeSpan parsing, then date-time parses whose
            // time of day is taken, so texts with an AM/PM marker can still be read.
            if (TimeSpan.TryParseExact(value, TimeParseFormats, CultureInfo.InvariantCulture, out TimeSpan parsedExact))
                return parsedExact;

            // General parsing also accepts forms with days or fractions, which FormatTimeValue
            // trims to hours and minutes when written back.
            if (TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out TimeSpan parsedInvariant))
                return parsedInvariant;

            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime parsedInvariantDateTime))
                return parsedInvariantDateTime.TimeOfDay;

            if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out DateTime parsedCurrentDateTime))
                return parsedCurrentDateTime.TimeOfDay;

            return null;
        }

        [DataMember]
        public double? MinValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue != value)
                {
                    m_MinValue = value;
                    OnPropertyChanged("MinValue");
                }
            }
        }

        [DataMember]
        public double? MaxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue != value)
                {
                    m_MaxValue = value;
                    OnPropertyChanged("MaxValue");
                }
            }
        }

        [DataMember]
        public bool Protected
        {
            get { return m_Protected; }
            set
            {
                if (m_Protected != value)
                {
                    m_Protected = value;
                    OnPropertyChanged("Protected");
                }
            }
        }

        [DataMember]
        public bool EditableWhileLocked
        {
            get { return m_EditableWhileLocked; }
            set { SetValueIfChanged(ref m_EditableWhileLocked, value, "EditableWhileLocked"); }
        }

        [DataMember]
        public int? Decimals
        {
            get => m_Decimals;
            set => SetValueIfChanged(ref m_Decimals, value, "Decimals");
        }

        /// <summary>
        /// Builds a plain CustomField even from a derived instance, with TransferId and
        /// idQuoteCustom carried over by CopyTo, then replaces the copied value with the raw
        /// Default; "now" and "today" are not resolved here.
        /// </summary>
        public CustomField CloneAsNewType()
        {
            CustomField c = new CustomField();
            CopyTo(c);
            c.Value = c.Default;
            return c;
        }

        /// <summary>
        /// Copies every public property, other than the views derived from Default, that exists by
        /// name on the target and is writable,
        /// including computed ones such as DateTimeValue and NumericValue, so setter side effects
        /// run in property order and later properties can overwrite earlier ones.
        /// </summary>
        internal void CopyTo(object target)
        {
            Type t1 = this.GetType();
            Type t2 = target.GetType();
            
            foreach (PropertyInfo pi1 in t1.GetProperties())
            {
                // Skipped because their setters rewrite Default: copying DefaultBooleanValue from
                // a field whose Default is "abc" would read false and set the target's Default to
                // "False".
                if (pi1.Name == nameof(DefaultNumericValue) || pi1.Name == nameof(DefaultBooleanValue))
                    continue;
                PropertyInfo pi2 = t2.GetProperty(pi1.Name);
                // Properties missing on the target or lacking a setter, such as read-only computed
                // ones, are passed over silently.
                if (pi2 != null && pi2.CanWrite)
                {
                    pi2.SetValue(target, pi1.GetValue(this, null), null);
                }
            }
        }

        public override string ToString()
        {
            // Null members print as empty, e.g. ":Width (Numeric) Default: 10 Decimals: 2" when
            // Category is null.
            return $"{Category}:{Name} ({FieldType}) Default: {Default} Decimals: {Decimals}";
        }

        /// <summary>
        /// Runs after the serializer has read the object and recomputes the cached number from the
        /// text just read, so NumericValue matches Value for numeric fields.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            if (FieldType == CustomFieldTypeEnum.Numeric)
                NumericValue = MyExtensions.SafeCultureConvertTo(Value, new double?());
        }
    }
}
