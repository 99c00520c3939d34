/*
 * Builds a five-column product table in a RadDocument with item code, description, price, quantity
 * and total columns. PreOptionProcess creates the table with a header row and a RadDocumentEditor.
 * Process appends a row for the product and rows for its qualifying children. PostOptionProcess
 * inserts the finished table at the end of the document. The table and editor are fields shared
 * across those calls, so PreOptionProcess must run before Process or PostOptionProcess. Fonts come
 * from the base Fonts list by position: header, detail, then price.
 */
using System.Windows;
using System.Xml;
using Telerik.Windows.Documents.Model;
using QuoterTemplateProcessor.ProductParts.Models;
using Telerik.Windows.Documents.Layout;

namespace QuoterTemplateProcessor.ProductParts
{

	public class ProductPartTableRow : ProductPartBase
	{
		Table m_table = null;
		RadDocumentEditor editor;

		ProductFont headerFont;
		ProductFont detailFont;
		ProductFont priceFont;

		public ProductPartTableRow() : base()
		{
			PartName = "Tabular";
			FriendlyName = PartName;
			Description = "Tabular view of products and sub-products";
		}

		/// <summary>
		/// This overload adds the three fonts that EnsureFonts reads at indexes 0, 1 and 2, so
		/// their order decides which is the header, detail and price font.
		/// </summary>
		public ProductPartTableRow(bool internalCreation) : this()
		{

			Fonts.Add(new ProductFont() { FontWeight = FontWeights.Bold, Name = "Header Font" });
			Fonts.Add(new ProductFont() { Name = "Detail Font" });
			Fonts.Add(new ProductFont() { Name = "Price Font" });

		}

		void EnsureFonts()
		{
			headerFont = Fonts[0];
			detailFont = Fonts[1];
			priceFont = Fonts[2];
		}

		public override void PreOptionProcess(RadDocument doc)
		{
			EnsureFonts();

			editor = new RadDocumentEditor(doc);
			// One row and five columns; that single row becomes the header row.
			m_table = new Telerik.Windows.Documents.Model.Table(1, 5);
			m_table.HorizontalAlignment = Telerik.Windows.Documents.Layout.RadHorizontalAlignment.Center;
			m_table.PreferredWidth = new Telerik.Windows.Documents.Model.TableWidthUnit(Telerik.Windows.Documents.Model.TableWidthUnitType.Percent, 100);

			// Column widths are percentages of the full-width table and add up to 100
			// (15+35+20+10+20).
			m_table.SetGridColumnWidth(0, new Telerik.Windows.Documents.Model.TableWidthUnit(Telerik.Windows.Documents.Model.TableWidthUnitType.Percent, 15));
			m_table.SetGridColumnWidth(1, new Telerik.Windows.Documents.Model.TableWidthUnit(Telerik.Windows.Documents.Model.TableWidthUnitType.Percent, 35));
			m_table.SetGridColumnWidth(2, new Telerik.Windows.Documents.Model.TableWidthUnit(Telerik.Windows.Documents.Model.TableWidthUnitType.Percent, 20));
			m_table.SetGridColumnWidth(3, new Telerik.Windows.Documents.Model.TableWidthUnit(Telerik.Windows.Documents.Model.TableWidthUnitType.Percent, 10));
			m_table.SetGridColumnWidth(4, new Telerik.Windows.Documents.Model.TableWidthUnit(Telerik.Windows.Documents.Model.TableWidthUnitType.Percent, 20));

			TableCell[] headers = m_table.Rows.First.Cells.ToArray();
			headers[0].Children.Add(ParagraphFromText("ITEM CODE", headerFont));
			headers[1].Children.Add(ParagraphFromText("PRODUCT DESCRIPTION", headerFont));
			headers[2].Children.Add(ParagraphFromText("SALES PRICE", headerFont));
			headers[3].Children.Add(ParagraphFromText("QTY", headerFont));
			headers[4].Children.Add(ParagraphFromText("TOTAL", headerFont));
			AlignCells(headers);
		}

		void AlignCells(TableCell[] cells)
		{
			// Price and total are right-aligned and quantity is centred, while code and
			// description are left unchanged.
			cells[2].TextAlignment = RadTextAlignment.Right;
			cells[3].TextAlignment = RadTextAlignment.Center;
			cells[4].TextAlignment = RadTextAlignment.Right;
		}

		public override void PostOptionProcess(RadDocument doc)
		{
			// Moving the caret first puts the table after all existing content rather than
			// wherever the caret happened to be.
			doc.CaretPosition.MoveToLastPositionInDocument();
			editor.InsertTable(m_table);
		}

		// updates m_table with the product's rows
		public override void Process(RadDocument doc, XmlNode xProductNode, XmlNode xQuoteNode, IMergeCallback merge)
		{
			AddProductRow(xProductNode, xQuoteNode);
		}

		void AddProductRow(XmlNode xProductNode, XmlNode xQuoteNode)
		{
			// Each new row goes below the current last row, so a parent appears before its
			// children in depth-first order.
			TableCell[] cells = m_table.AddRowBelow(m_table.Rows.Last).Cells.ToArray();
			cells[0].Children.Add(ParagraphFromXmlNode(xProductNode, detailFont, "PartNumber"));
			cells[1].Children.Add(ParagraphFromXmlNode(xProductNode, detailFont, "ProductName"));
			cells[2].Children.Add(ParagraphFromXmlNode(xProductNode, detailFont, "SalesPrice"));
			cells[3].Children.Add(ParagraphFromXmlNode(xProductNode, detailFont, "Quantity"));
			cells[4].Children.Add(CurrencyParagraphFromXmlNode(xProductNode, xQuoteNode, priceFont, "SalesPriceWithChildren"));
			AlignCells(cells);
			// Recurses into child products that are selected or have a positive total price,
			// applying the same rule again at every deeper level.
			XmlNodeList nodeList = xProductNode.SelectNodes("Children/Product[Selected = 'True' or SalesPriceWithChildren > 0]");
			foreach(XmlNode xChildNode in nodeList)
				AddProductRow(xChildNode, xQuoteNode);
		}

	}
}
