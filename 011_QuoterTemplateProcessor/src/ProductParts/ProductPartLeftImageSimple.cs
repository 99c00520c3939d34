/*
 * Renders one quote product as a centred, full-width table. The product image sits in a column
 * spanning two or three rows; the first row holds the name, quantity and currency-formatted total,
 * and the rows below hold the description and a bulleted list of qualifying sub-products. Process
 * fetches the image through the merge callback, builds the table apart from the document and then
 * inserts it at the end. AddChildProductList recurses down the Children/Product tree and adds one
 * indented paragraph per child to the same cell. Fonts must hold four entries, in the order
 * product, description, price, sub-product.
 */
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows.Controls;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Lists;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;
using QuoterTemplateProcessor.ProductParts.Models;
using System.Windows;

namespace QuoterTemplateProcessor.ProductParts
{
    public class ProductPartLeftImageSimple : ProductPartBase
    {
        #region Construction
        public ProductPartLeftImageSimple()
        {
            PartName = "LeftImageSimple";
            FriendlyName = "Simple";
            Description = "Product image on the left, with a quantity, total sales price and a bulleted list of sub-products";
        }
        /// <summary>
        /// The bool argument only selects this overload, which adds the four default fonts; the
        /// parameterless constructor leaves Fonts empty.
        /// </summary>
        public ProductPartLeftImageSimple(bool internalCreation) : this()
        {
            Fonts.Add(new ProductFont() { FontWeight = FontWeights.Bold, Name = "Product Font" });
            Fonts.Add(new ProductFont() { Name = "Description Font" });
            Fonts.Add(new ProductFont() { Name = "Price Font" });
            Fonts.Add(new ProductFont() { Name = "Sub-product Font" });
        }
        #endregion

        #region Properties

        ProductFont productFont, descFont, priceFont, subFont;
        /// <summary>
        /// Binds the font fields to Fonts by position, so a part with fewer than four fonts fails
        /// here before anything is built.
        /// </summary>
        void EnsureFonts()
        {
            productFont = Fonts[0];  // Product Name
            descFont = Fonts[1];     // Product Description
            priceFont = Fonts[2];    // Price
            subFont = Fonts[3];      // Sub-product bulletted list
        }
        #endregion

        #region Processing
        public override void Process(RadDocument document, XmlNode xProductNode, XmlNode xQuoteNode, IMergeCallback merge)
        {
            EnsureFonts();

            RadDocumentEditor editor = new RadDocumentEditor(document);

            // Asks for the image at width 100 with MaxWidth set; the ImageID child must exist
            // because its InnerText is read directly.
            PictureFieldDimensions specialDimensions = new PictureFieldDimensions();
            specialDimensions.Width = 100;
            specialDimensions.MaxWidth = true;
            System.IO.Stream image = merge.GetImage(xProductNode.SelectSingleNode("ImageID").InnerText, xProductNode, specialDimensions);

            Table table = new Table(rowCount: 3, columnCount: 4);
            table.HorizontalAlignment = RadHorizontalAlignment.Center;
            table.PreferredWidth = new TableWidthUnit(TableWidthUnitType.Percent, 100);
            table.SetGridColumnWidth(0, new TableWidthUnit(TableWidthUnitType.Auto));  // Auto width
            table.SetGridColumnWidth(1, new TableWidthUnit(TableWidthUnitType.Percent, 50));    // 50% width for product name and desc, and child product
            table.SetGridColumnWidth(2, new TableWidthUnit(TableWidthUnitType.Percent, 10));    // small width for quantity
            table.SetGridColumnWidth(3, new TableWidthUnit(TableWidthUnitType.Percent, 30));    // 30% width for total sale price
            TableRow[] rows = table.Rows.ToArray();

            XmlNode xCurrencyNode = xQuoteNode.SelectSingleNode("Currency");

            string strDesc = xProductNode.SelectSingleNode("Description").InnerText;
            TableCell[] cells = rows[0].Cells.ToArray();
            // The span covers the rows that hold content: 3 with a description (name, description,
            // children), or 2 without one, since the children then move up to row 1.
            cells[0].RowSpan = (string.IsNullOrWhiteSpace(strDesc) ? 2 : 3); // attach the image to this area and apply a row span so it does not get to large
            var paragraph = new Paragraph();
            if(image != null)  // this would be odd
                paragraph.Inlines.Add(new ImageInline(image));
            cells[0].Children.Add(paragraph);
            paragraph = new Paragraph();
            paragraph.Children.Add(SpanFromXmlNode(xProductNode, productFont, "ProductName"));
            cells[1].Children.Add(paragraph);
            paragraph = new Paragraph();
            paragraph.Children.Add(SpanFromXmlNode(xProductNode, priceFont, "Quantity"));
            cells[2].Children.Add(paragraph);
            cells[3].Children.Add(CurrencyParagraphFromXmlNode(xProductNode, xQuoteNode, priceFont, "SalesPriceWithChildren"));
            cells[3].TextAlignment = RadTextAlignment.Right;

            cells = rows[1].Cells.ToArray();
            cells[0].Children.Add(ParagraphFromXmlNode(xProductNode, descFont, "Description"));

            // Children go to row 2 when there is a description, or else to row 1, the same row
            // that received the empty description paragraph.
            int childRow = (string.IsNullOrWhiteSpace(strDesc) ? 1 : 2);
            cells = rows[childRow].Cells.ToArray();
            // add children here
            DocumentList listTarget = new DocumentList(DefaultListStyles.Bulleted, document);
            // Only children with Selected = 'True' or a SalesPriceWithChildren above zero are
            // listed, at every depth.
            foreach (XmlNode xChild in xProductNode.SelectNodes("Children/Product[Selected = 'True' or SalesPriceWithChildren > 0]"))
            {
                AddChildProductList(xChild, document, cells[0].Children, 1, listTarget);
            }

            // Moving the caret to the end first makes the table append after the existing content
            // instead of going in at the current caret.
            document.CaretPosition.MoveToLastPositionInDocument();
            editor.InsertTable(table);
        }

        /// <summary>
        /// Adds one paragraph for xChild, then recurses into its qualifying children with level +
        /// 1. All descendants land flat in the same cell and differ only by indentation. A null
        /// listTarget gets a new bulleted list.
        /// </summary>
        private void AddChildProductList(XmlNode xChild, RadDocument document, DocumentElementCollection cellChildren, int level, DocumentList listTarget)
        {
            DocumentList listSub = listTarget;
            if (listTarget == null)
                listSub = new DocumentList(DefaultListStyles.Bulleted, document);

            Paragraph paragraph = new Paragraph();
            // Zero, non-automatic spacing keeps the list lines tight.
            paragraph.SpacingBefore = 0;
            paragraph.SpacingAfter = 0;
            paragraph.AutomaticSpacingAfter = false;
            paragraph.AutomaticSpacingBefore = false;
            paragraph.Inlines.Add(SpanFromXmlNode(xChild, subFont, "ProductName"));
            listSub.AddParagraph(paragraph);
            // The indent grows by 25 per level: level 1 gives 25 and level 2 gives 50.
            paragraph.LeftIndent = level * 25;
            cellChildren.Add(paragraph);

            DocumentList listChildren = new DocumentList(DefaultListStyles.Bulleted, document);
            foreach (XmlNode xSubChild in xChild.SelectNodes("Children/Product[Selected = 'True' or SalesPriceWithChildren > 0]"))
            {
                AddChildProductList(xSubChild, document, cellChildren, level+1, listChildren);
            }
        }
        #endregion
    }
}
