/*
 * Supplies the common base for product layouts that render one quote product's XML into a Telerik
 * RadDocument, plus helpers that turn XML text into styled spans and paragraphs. Subclasses
 * override the empty processing hooks they need. The helpers read text either from a node itself
 * or from a named child node, and style it from a ProductFont. The currency helpers look up the
 * quote's Currency/Symbol and put it in front of numeric text. Instances can be XML-serialized,
 * and the Fonts list carries each part's styling.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Controls;
using System.Xml.Serialization;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Lists;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;
using QuoterTemplateProcessor.ProductParts.Models;

namespace QuoterTemplateProcessor.ProductParts
{
    /// <summary>
    /// XmlInclude lets XmlSerializer write and read the two listed subclasses wherever a
    /// ProductPartBase is declared, such as in a list of parts.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ProductPartLeftImageSimple))]
    [XmlInclude(typeof(ProductPartTableRow))]
    public class ProductPartBase : IProductDocumentPart
    {
        /// <summary>
        /// Font slots in a fixed order; subclasses read them by index, so the order of entries is
        /// part of the contract.
        /// </summary>
        public List<ProductFont> Fonts
        {
            get { return m_Fonts; }
            set { m_Fonts = value; }
        }

        public string PartName { get; set; }
        public string Description { get; set; }
        public string FriendlyName { get; set; }
        public bool Selected { get; set; }
        
        #region Processing Methods

        /// <summary>
        /// The default hooks do nothing, so a subclass overrides only the stages it uses.
        /// </summary>
        public virtual void Process(RadDocument doc, XmlNode xProductNode, XmlNode xQuoteNode, IMergeCallback merge)
        {

        }
        public virtual void PreProcess(RadDocument doc)
        {

        }
        public virtual void PostProcess(RadDocument doc)
        {

        }
        public virtual void PreOptionProcess(RadDocument doc)
        {

        }
        public virtual void PostOptionProcess(RadDocument doc)
        {

        }

        #endregion

        #region Utility

        List<ProductFont> m_Fonts = new List<ProductFont>();
        /// <summary>
        /// A null or whitespace childNode uses the node's own InnerText; otherwise the first match
        /// of childNode is read, and that match must exist because its InnerText is read directly.
        /// </summary>
        internal Span SpanFromXmlNode(XmlNode node, ProductFont font, string childNode = null)
        {
            string text = (string.IsNullOrWhiteSpace(childNode) ? node : node.SelectSingleNode(childNode)).InnerText;
            return SpanFromText(text, font);
        }

        internal Paragraph ParagraphFromXmlNode(XmlNode node, ProductFont font, string childNode = null)
        {
            Paragraph paragraph = new Paragraph();
            paragraph.Children.Add(SpanFromXmlNode(node, font, childNode));
            return paragraph;
        }
        
        /// <summary>
        /// Copies family, weight, size, underline and colour from the font; with Underline false
        /// the decoration is set to null.
        /// </summary>
        internal Span SpanFromText(string text, ProductFont font)
        {
            Span span = new Span(text);
            span.FontFamily = font.Font.FontFamily;
            span.FontWeight = font.FontWeight;
            span.FontSize = font.FontSize;
            span.UnderlineDecoration = font.Underline ? UnderlineTypes.Line : null;
            span.ForeColor = font.ForeColor;
            return span;
        }

        internal Paragraph ParagraphFromText(string text, ProductFont font)
        {
            Paragraph paragraph = new Paragraph();
            paragraph.Children.Add(SpanFromText(text, font));
            return paragraph;
        }

        /// <summary>
        /// Text that parses as a double gets the currency symbol and the "n" format, e.g. symbol
        /// "$" and "1234.5" give "$1,234.50" under an en-US culture. Text that does not parse is
        /// used unchanged. quoteNode must have a Currency child.
        /// </summary>
        internal Span CurrencySpanFromXmlNode(XmlNode node, XmlNode quoteNode, ProductFont font, string childNode = null)
        {
            XmlNode currencyNode = quoteNode.SelectSingleNode("Currency");
            string textPrice = (string.IsNullOrWhiteSpace(childNode) ? node : node.SelectSingleNode(childNode)).InnerText;
            double dTest = 0.0;
            if (double.TryParse(textPrice, out dTest))
                textPrice = string.Format("{0}{1:n}", currencyNode.SelectSingleNode("Symbol").InnerText, double.Parse(textPrice));
            Span span = SpanFromText(textPrice, font);
            return span;
        }

        internal Paragraph CurrencyParagraphFromXmlNode(XmlNode node, XmlNode quoteNode, ProductFont font, string childNode = null)
        {
            Paragraph paragraph = new Paragraph();
            paragraph.Children.Add(CurrencySpanFromXmlNode(node, quoteNode, font, childNode));
            return paragraph;
        }
        #endregion
        #region Construction

        /// <summary>
        /// The parameterless constructor suits XmlSerializer and leaves Fonts empty.
        /// </summary>
        public ProductPartBase()
        {
            
        }

        #endregion
    }
}
