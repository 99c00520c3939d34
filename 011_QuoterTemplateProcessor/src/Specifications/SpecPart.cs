/*
 * Appends specification images for Product elements in the quote XML to the end of the document
 * and returns how many it inserted. Each product's AttachedImages/ProductImage entries are taken
 * in ascending text order of Key. Unless TestMode is set, only entries whose Key starts with
 * "specification", ignoring case, are used. Each image is fetched through the merge callback,
 * limited to the document's measured width, and placed after two line breaks.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows.Controls;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Lists;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;
using System.Windows;
using System.Xml.XPath;



namespace QuoterTemplateProcessor.Specifications
{
    public class SpecPart
    {
        public bool TestMode { get; set; }
        public int Process(RadDocument doc, XmlNode xQuoteNode, IMergeCallback merge)
        {
            RadDocumentEditor editor = new RadDocumentEditor(doc);
            int picCount = 0;
            // "//Product" searches the whole XML document from its root, not only below
            // xQuoteNode, and includes nested sub-products.
            var products = xQuoteNode.SelectNodes("//Product");
            foreach(var product in products)
            {
                var xNav = ((XmlNode)product).CreateNavigator();
                XPathExpression expr = xNav.Compile("AttachedImages/ProductImage");
                expr.AddSort("Key", XmlSortOrder.Ascending, XmlCaseOrder.None, "", XmlDataType.Text);
                xNav.Select(expr);

                foreach (XPathNavigator ph in xNav.Select(expr))
                {
                    var xNode = ph.UnderlyingObject as XmlNode;
                    if(xNode != null)
                    {
                        // Measuring fills DesiredSize, whose width becomes the image width limit.
                        doc.Measure(RadDocument.MAX_DOCUMENT_SIZE);
                        PictureFieldDimensions specialDimensions = new PictureFieldDimensions();
                        specialDimensions.Width = (int)editor.Document.DesiredSize.Width;
                        specialDimensions.MaxWidth = true;
                        // The Key child must exist, because its InnerText is read directly.
                        if(xNode.SelectSingleNode("Key").InnerText.ToLower().StartsWith("specification") || TestMode)
                        {
                            var xImageId = xNode.SelectSingleNode("ImageID");
                            // ImageID is preferred and ID is the fallback; an entry with neither
                            // is skipped.
                            if(xImageId == null) xImageId = xNode.SelectSingleNode("ID");
                            if (xImageId != null)
                            {
                                Stream s = merge.GetImage(xImageId.InnerText, xNode, specialDimensions);
                                // A null stream is skipped and not counted.
                                if (s != null)
                                {
                                    editor.Document.CaretPosition.MoveToLastPositionInDocument();
                                    editor.InsertLineBreak();
                                    editor.InsertLineBreak();
                                    editor.InsertInline(new ImageInline(s));
                                    ++picCount;
                                }
                            }
                        }
                    }
                }
            }

            return picCount;
        }
    } // class SpecPart
} // namespace
