using System;
using System.Xml.Serialization;

namespace Quoter
{
    /// <summary>
    /// XmlType renames the serialized element to FormItem; changing it breaks reading previously
    /// saved XML.
    /// </summary>
    [XmlType("FormItem")]
    /// <summary>
    /// Defines a single "form item" object with name/value pair of data
    /// that can be applied to custom quote form templates to further enhance
    /// a quote document.
    /// </summary>
    public class qtFormItem
    {
        /// <summary>
        /// Name of the data item matching the placeholder in the quote form template
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// The value that will be applied to the quote form template
        /// </summary>
        public String Value { get; set; }
    }
}
