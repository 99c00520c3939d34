/*
 * Chooses the display template for a custom field from its FieldType. The templates come from the
 * selector's properties, so each field kind is rendered with its own template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.QuoteView
{
    public class CustomFieldTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CheckTemplate { get; set; }
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate MultilineTextTemplate { get; set; }
        public DataTemplate ComboTemplate { get; set; }
        public DataTemplate NumericTemplate { get; set; }
        public DataTemplate DateTimeTemplate { get; set; }
        public DataTemplate DateTemplate { get; set; }
        public DataTemplate TimeTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items that are not a CustomField get no template.
            var customField = item as CustomField;
            if (customField == null) return null;

            // Each known type maps to exactly one property; for example, a Date field gets
            // DateTemplate. A property that was never set yields null.
            switch (customField.FieldType)
            {
                case CustomFieldTypeEnum.Text:
                    return TextTemplate;
                case CustomFieldTypeEnum.Numeric:
                    return NumericTemplate;
                case CustomFieldTypeEnum.Check:
                    return CheckTemplate;
                case CustomFieldTypeEnum.Combo:
                    return ComboTemplate;
                case CustomFieldTypeEnum.MultiLine:
                    return MultilineTextTemplate;
                case CustomFieldTypeEnum.DateTime:
                    return DateTimeTemplate;
                case CustomFieldTypeEnum.Date:
                    return DateTemplate;
                case CustomFieldTypeEnum.Time:
                    return TimeTemplate;
                default:
                    // Unlisted types fall back to the base selector, which returns null unless it
                    // is overridden.
                    return base.SelectTemplate(item, container);
            }
        }
    }
}
