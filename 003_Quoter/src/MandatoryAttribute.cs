using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;

namespace Quoter
{
    /// <summary>
    /// Marks a field that the company may make mandatory in the package editor
    /// (qtPackageMandatoryFields, keyed "class.field"). On a class it gives the class name used in
    /// those keys ("Client", "Lead"); on a property it says whether the field is mandatory by
    /// default and may name a Validator (a ValidationRule) its value must pass.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
    public class MandatoryAttribute : Attribute
    {
        public MandatoryAttribute(string attributeName = null, bool isMandatory = false)
        {
            AttributeName = attributeName;
            MandatoryByDefault = isMandatory;
        }

        /// <summary>
        /// The friendly class or field name used in the mandatory field keys; null uses the type or
        /// property name.
        /// </summary>
        public string AttributeName { get; set; }

        public bool MandatoryByDefault { get; set; }

        /// <summary>
        /// A ValidationRule type that a non-empty value must pass, e.g. EmailValidator.
        /// </summary>
        public Type Validator { get; set; }

        /// <summary>
        /// Checks the marked properties of instance: propertyName limits the check to that
        /// property, null checks them all. A field fails when the package makes it mandatory (or,
        /// with no package loaded, when it is mandatory by default) and it is empty, or when it has
        /// a value its Validator rejects. Returns the number of failures; message lists them one per
        /// line, or is null when there are none.
        /// </summary>
        public static int PerformValidation(Type type, object instance, out string message, string propertyName)
        {
            message = null;
            if (type == null || instance == null)
                return 0;

            string className = type.GetCustomAttributes(typeof(MandatoryAttribute), false)
                .OfType<MandatoryAttribute>()
                .Select(a => a.AttributeName)
                .FirstOrDefault(n => !string.IsNullOrEmpty(n)) ?? type.Name;

            var messages = new List<string>();
            foreach (PropertyInfo property in type.GetProperties())
            {
                if (propertyName != null && property.Name != propertyName)
                    continue;

                var attribute = property.GetCustomAttribute<MandatoryAttribute>(false);
                if (attribute == null || !property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;

                string fieldName = string.IsNullOrEmpty(attribute.AttributeName) ? property.Name : attribute.AttributeName;
                object value = property.GetValue(instance);
                bool isEmpty = value == null || (value is string s && string.IsNullOrWhiteSpace(s));

                bool mandatory = Global.Package?.MandatoryFields != null
                    ? Global.Package.MandatoryFields.IsMandatory(className, fieldName)
                    : attribute.MandatoryByDefault;

                if (isEmpty)
                {
                    if (mandatory)
                        messages.Add($"{fieldName} is required.");
                }
                else if (attribute.Validator != null && Activator.CreateInstance(attribute.Validator) is ValidationRule rule)
                {
                    ValidationResult result = rule.Validate(value, CultureInfo.CurrentCulture);
                    if (!result.IsValid)
                        messages.Add(result.ErrorContent?.ToString() ?? $"{fieldName} is not valid.");
                }
            }

            if (messages.Count > 0)
                message = string.Join(Environment.NewLine, messages);
            return messages.Count;
        }
    }
}
