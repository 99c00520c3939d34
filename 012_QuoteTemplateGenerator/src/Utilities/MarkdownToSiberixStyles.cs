/*
 * Default style names for Markdown conversion, one per element kind, with heading styles stored by
 * level.
 */
namespace QuoteTemplateGenerator.Utilities
{
	public class MarkdownToSiberixStyles
	{
		public enum HeadingLevel
		{
			H1 = 1,
			H2 = 2,
			H3 = 3,
			H4 = 4,
			H5 = 5,
			H6 = 6
		}

		public MarkdownToSiberixStyles()
		{
			// Seven slots put heading level n at index n, matching HeadingLevel's values 1–6; slot
			// 0 stays null.
			Headings = new string[7];
			for (int i = 1; i <= 6; i++)
			{
				Headings[i] = $"h{i}";
			}
			Paragraph = "body";
			Bold = "bodybold";
			Italic = "bodyitalic";
			BoldItalic = "bodybolditalic";
			Link = "link";
			Bullet = "body";
			Quote = "body";
		}

		public string Paragraph { get; set; }
		public string Bold { get; set; }
		public string Italic { get; set; }
		public string BoldItalic { get; set; }
		public string[] Headings { get; set; }
		public string Link { get; set; }
		public string Bullet { get; set; }
		public string Quote { get; set; }
	}
}
