using System.Xml;

namespace CommonExtensions
{
    public static class XmlExtensions
    {
        /// <summary>
        /// The attribute's value, or an empty string when the node or the attribute is missing.
        /// </summary>
        public static string SafeAttribute(this XmlNode x, string name)
        {
            return x?.Attributes?[name]?.Value ?? string.Empty;
        }

        public static string SafeInnerText(this XmlNode x)
        {
            return x?.InnerText ?? string.Empty;
        }
    }
}
