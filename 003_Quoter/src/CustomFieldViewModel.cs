/*
 * Wraps a CustomField for editing, adding range-limit validation, a per-user override of those
 * limits and a lock that depends on the current security settings. Every assignment to Value or
 * NumericValue runs Validate, which rebuilds the error map from MinValue and MaxValue (read as
 * character lengths for text fields and as bounds for numeric ones) and raises error and property
 * notifications so the UI refreshes. OverrideRangeCommand toggles the override, records who set it
 * and revalidates. ValueSerialized is the member persisted as "Value", writing numbers in
 * invariant form, and AttachPackageFields merges the package's field definitions into a record's
 * list.
 */
using DataObjects.Web;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Input;
using Newtonsoft.Json;
using Quoter.Extensions;

namespace Quoter
{
    /// <summary>
    /// Adds virtual properties that allow the UI to display the value as a specific type (e.g. NumericValue).
    /// 
    /// NOTES:
    /// 
    /// 1. Add a property called <type>Value (e.g. NumericValue, BooleanValue, etc.) to allow a specific control to bind for this type.
    ///    data binding requires a read/write property.  Always save the type value to Value for persistance.
    /// </summary>
    [System.Xml.Serialization.XmlType("CustomField")]
    public class CustomFieldViewModel : CustomField, INotifyDataErrorInfo
    {
        /// <summary>
        /// Error messages keyed by property name: "Value" for text-length errors, "NumericValue"
        /// for numeric ones; every Validate rebuilds it from empty.
        /// </summary>
        private Dictionary<string, List<string>> m_Errors = new Dictionary<string, List<string>>();
        private bool m_IsOverridden;
        private string m_RangeOverrideBy;
        private int? m_RangeOverrideUserId;
        private ICommand m_OverrideRangeCommand;

        public CustomFieldViewModel()
        {
        }

        /// <summary>
        /// Attaches the package's custom fields that apply to one kind of record: a field the record
        /// already holds (by name) keeps its value and takes the package's definition, a new one is
        /// added. The list ends sorted.
        /// </summary>
        internal static void AttachPackageFields(System.Collections.ObjectModel.ObservableCollection<CustomFieldViewModel> fields, CustomFieldAppliesToEnum appliesTo)
        {
            // Names are matched exactly, so with duplicates only the first entry is updated;
            // package fields for other record kinds are ignored, and entries the package does not
            // define stay in the list.
            foreach (var cf in Global.Package.CustomFields)
            {
                if (cf.AppliesTo != appliesTo) continue;
                var existing = fields.FirstOrDefault(c => c.Name == cf.Name);
                if (existing == null)
                {
                    fields.Add(new CustomFieldViewModel(cf));
                    continue;
                }
                // Only these settings are refreshed; the existing entry's Value, Default,
                // FieldType, ComboItems and idCustomField are left as they were, so entered data
                // survives.
                existing.Sort = cf.Sort;
                existing.Category = cf.Category;
                existing.HelpText = cf.HelpText;
                existing.MinValue = cf.MinValue;
                existing.AddsTo = cf.AddsTo;
                existing.MaxValue = cf.MaxValue;
                existing.Protected = cf.Protected;
                existing.EditableWhileLocked = cf.EditableWhileLocked;
                existing.Decimals = cf.Decimals;
            }
            fields.Sort(c => c.Sort);
        }

        /// <summary>
        /// FieldType, MinValue and MaxValue are set before Value because assigning Value checks
        /// FieldType to update the number and runs Validate against the limits.
        /// </summary>
        public CustomFieldViewModel(CustomField cf)
        {
            // Manually copy fields
            AppliesTo = cf.AppliesTo;
            Category = cf.Category;
            ComboItems = cf.ComboItems;
            Default = cf.Default;
            FieldType = cf.FieldType;
            HelpText = cf.HelpText;
            idCustomField = cf.idCustomField;
            MaxValue = cf.MaxValue;
            MinValue = cf.MinValue;
            Name = cf.Name;
            Protected = cf.Protected;
            Sort = cf.Sort;
            // The value starts from the package default: a numeric default is converted and
            // rewritten as number text (an empty string when no number results), a null default
            // stays null, and other types go through ResolveDefaultValue so "now" or "today"
            // become the current date or time.
            Value = cf.FieldType == CustomFieldTypeEnum.Numeric
                ? cf.Default?.SafeCultureConvertTo(new double?()).ToString()
                : CustomField.ResolveDefaultValue(cf.FieldType, cf.Default);
            AddsTo = cf.AddsTo;
            EditableWhileLocked = cf.EditableWhileLocked;
            Decimals = cf.Decimals;
        }

        public bool IsLocked
        {
            // Locked only when the field is protected and the team's security settings require
            // approval; with no security context loaded this reads false.
            get { return Protected && Global.CurrentSecurity?.TeamSecuritySettings?.RequiresApproval == true; }
        }

        public bool CanOverride
        {
            // False when no security context is loaded.
            get { return Global.CurrentSecurity?.OverrideCustomFields ?? false; }
        }

        /// <summary>
        /// This forces us to check if authentication is required for this field when the user attempts to override it.
        /// </summary>
        public bool RangeOverride
        {
            get { return m_IsOverridden; }
            // Toggled by OverrideRangeCommand; while true, Validate skips every range check.
            set { SetValue(ref m_IsOverridden, value, "RangeOverride"); }
        }

        public string RangeOverrideBy
        {
            get { return m_RangeOverrideBy; }
            set { SetValue(ref m_RangeOverrideBy, value, "RangeOverrideBy"); }
        }

        public int? RangeOverrideUserId
        {
            get { return m_RangeOverrideUserId; }
            set { SetValue(ref m_RangeOverrideUserId, value, "RangeOverrideUserId"); }
        }

        public bool HasRangeLimits
        {
            get { return MinValue.HasValue || MaxValue.HasValue; }
        }


        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public override string Value
        {
            get => base.Value;
            set 
            {
                // The base setter may assign NumericValue, whose override also validates, so one
                // edit can validate twice; the result is the same because Validate starts from an
                // empty map.
                base.Value = value;
                Validate();
            }
        }

        public override double? NumericValue
        { 
            get => base.NumericValue; 
            set 
            { 
                base.NumericValue = value;
                Validate();
            } 
        }



        /// <summary>
        /// The member persisted under the name "Value", since Value itself is excluded from XML and
        /// JSON.
        /// </summary>
        [System.Xml.Serialization.XmlElement("Value")]
        [DataMember(Name = "Value")]
        public string ValueSerialized
        {
            get
            {
                // Numeric fields are written from the number in invariant form, so 1234.5 becomes
                // "1234.5" whatever the machine's culture; other types write the raw text.
                if (FieldType == CustomFieldTypeEnum.Numeric && NumericValue.HasValue)
                {
                    return NumericValue.Value.ToString(CultureInfo.InvariantCulture);
                }
                return Value;
            }
            set
            {
                // Reading back goes through Value, so the number is reparsed and Validate runs
                // while the object is being deserialized.
                Value = value;
            }
        }

        public ICommand OverrideRangeCommand
        {
            // Created on first use and reused afterwards; it can execute only while CanOverride is
            // true.
            get { return m_OverrideRangeCommand ?? (m_OverrideRangeCommand = new Prism.Commands.DelegateCommand(ToggleOverride, () => CanOverride)); }
        }

        /// <summary>
        /// Flips the override and stamps the current user's email and id, or clears both when
        /// turning it off, then revalidates so errors vanish or reappear at once. Global.User must
        /// be set when enabling.
        /// </summary>
        private void ToggleOverride()
        {
            RangeOverride = !RangeOverride;
            if (RangeOverride)
            {
                RangeOverrideBy = Global.User.Email;
                RangeOverrideUserId = Global.User.idUser;
            }
            else
            {
                RangeOverrideBy = null;
                RangeOverrideUserId = null;
            }
            Validate();
        }

        /// <summary>
        /// With MinValue 1 and MaxValue 10 a numeric field shows "Minimum value: 1, Maximum value:
        /// 10", while text fields describe the same limits as character lengths. Lock and override
        /// notices follow on new lines, and other field types show only those.
        /// </summary>
        public string RangeLimitToolTip
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                switch (FieldType)
                {
                    case CustomFieldTypeEnum.Text:
                    case CustomFieldTypeEnum.MultiLine:
                        if (MinValue.HasValue)
                            sb.Append("Minimum length: " + MinValue.ToString() + " characters");
                        if (MaxValue.HasValue)
                        {
                            if (sb.Length > 0)
                                sb.Append(", ");
                            sb.Append("Maximum length: " + MaxValue.ToString() + " characters");
                        }
                        break;
                    case CustomFieldTypeEnum.Numeric:
                        if (MinValue.HasValue)
                            sb.Append("Minimum value: " + MinValue.ToString());
                        if (MaxValue.HasValue)
                        {
                            if (sb.Length > 0)
                                sb.Append(", ");
                            sb.Append("Maximum value: " + MaxValue.ToString());
                        }
                        break;
                }
                if (IsLocked)
                {
                    if (sb.Length > 0) sb.AppendLine();
                    sb.Append($"You cannot edit {Name}");
                }
                if (RangeOverride)
                {
                    if (sb.Length > 0) sb.AppendLine();
                    sb.Append($"{Name} range limits have been unlocked by {RangeOverrideBy}");
                }
                return sb.ToString();
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            // Returns null for an empty name or a property without errors, so entity-level queries
            // get nothing.
            if (string.IsNullOrEmpty(propertyName) || !m_Errors.ContainsKey(propertyName))
                return null;
            return m_Errors[propertyName];
        }

        public bool HasErrors
        {
            get { return m_Errors.Count > 0; }
        }

        public string AllErrors
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Joins every message from all properties with ", ", e.g. "Between 3 and 10
                // characters, ...".
                foreach (KeyValuePair<string, List<string>> kvp in m_Errors)
                {
                    foreach (var e in kvp.Value)
                    {
                        if (sb.Length > 0)
                            sb.Append(", ");
                        sb.Append(e);
                    }
                }
                return sb.ToString();
            }
        }

        private void AddError(string propertyName, string error)
        {
            // Creates the list on first use of a name and raises ErrorsChanged for that property
            // after each message.
            if (!m_Errors.ContainsKey(propertyName))
                m_Errors.Add(propertyName, new List<string>());
            m_Errors[propertyName].Add(error);
            if (ErrorsChanged != null)
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Validates against range limits if not overridden
        /// </summary>
        public bool Validate()
        {
            // Clear raises nothing by itself, which is why the notifications at the end are sent
            // unconditionally.
            m_Errors.Clear();
            if (!RangeOverride)
            {
                switch (FieldType)
                {
                    case CustomFieldTypeEnum.Text:
                    case CustomFieldTypeEnum.MultiLine:
                        // A null Value counts as length 0. With MinValue 3, MaxValue 10 and Value
                        // "ab", "Between 3 and 10 characters" is recorded under "Value".
                        if (MinValue.HasValue && (Value?.Length ?? 0) < MinValue)
                        {
                            if (MaxValue == null)
                                AddError("Value", "At least " + MinValue.ToString() + " characters");
                            else
                                AddError("Value", "Between " + MinValue.ToString() + " and " + MaxValue.ToString() + " characters");
                        }
                        if (MaxValue.HasValue && (Value?.Length ?? 0) > MaxValue)
                        {
                            if (MinValue == null)
                                AddError("Value", "Maximum " + MaxValue.ToString() + " characters");
                            else
                                AddError("Value", "Between " + MinValue.ToString() + " and " + MaxValue.ToString() + " characters");
                        }
                        break;
                    case CustomFieldTypeEnum.Numeric:
                        // A null NumericValue makes both comparisons false, so an empty number
                        // never fails the range.
                        if (MinValue.HasValue && NumericValue < MinValue)
                        {
                            if (MaxValue == null)
                                AddError(nameof(NumericValue), "Minimum value is " + MinValue.ToString());
                            else
                                AddError(nameof(NumericValue), "Between " + MinValue.ToString() + " and " + MaxValue.ToString());
                        }
                        if (MaxValue.HasValue && NumericValue > MaxValue)
                        {
                            if (MinValue == null)
                                AddError(nameof(NumericValue), "Maximum value is " + MaxValue.ToString());
                            else
                                AddError(nameof(NumericValue), "Between " + MinValue.ToString() + " and " + MaxValue.ToString());
                        }
                        break;
                }
            }
            // Sent for the whole object and for both value properties every time, so controls drop
            // stale error marks even when the map ended up empty.
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(string.Empty));
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(NumericValue)));
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(Value)));
            RaisePropertyChanged(nameof(HasErrors));
            RaisePropertyChanged(nameof(AllErrors));
            // True when no range error was found, which is always the case while RangeOverride is
            // on.
            return !HasErrors;
        }
    }
}
