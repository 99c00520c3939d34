/*
 * Serializable font settings for a product part, defaulting to 18-point, normal-weight, black
 * Calibri with no underline.
 */
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.Core.Fonts;
using System.Xml.Serialization;

namespace QuoterTemplateProcessor.ProductParts.Models
{
	public class ProductFont
	{
		public ProductFont()
		{
			Name = "Font";
			this.Font = new FontProperties(new FontFamily("Calibri"));
			this.FontSize = 18;
			this.FontWeight = FontWeights.Normal;
			this.Underline = false;
			this.ForeColor = System.Windows.Media.Colors.Black;
		}
		public string Name { get; set; }
		/// <summary>
		/// Setting the family replaces Font with a new FontProperties. FontFamily is therefore what
		/// gets serialized, while XmlSerializer skips Font itself.
		/// </summary>
		public string FontFamily { get { return Font.FontFamilyName; } set { Font = new FontProperties(new FontFamily(value)); } }
		public double FontSize { get; set; }
		public FontWeight FontWeight { get; set; }
		public bool Underline { get; set; }
		public Color ForeColor { get; set; }
		[XmlIgnore]
		public FontProperties Font { get; set; }

	}
}
