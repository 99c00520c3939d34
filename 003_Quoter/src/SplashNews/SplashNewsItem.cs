/*
 * Parses news index lines into items: the first eight characters are a yyyyMMdd date and the rest,
 * trimmed, is the title, and the same date digits also build the item's source address and its
 * numeric DateAsLong.
 */
using System;
using System.Globalization;

namespace Quoter.SplashNews
{
	public class SplashNewsItem
	{
		public Uri SourceUri { get; set; }
		public string HtmlContent { get; set; } // loaded on demand
		public string Title { get; set; }
		public DateTime PublishDate { get; set; }
		public string PublishYear => PublishDate.Year.ToString();
		public long DateAsLong { get; private set; }

		public SplashNewsItem() { }

		public SplashNewsItem(string date, string title)
		{
			PublishDate = DateTime.ParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture);
			Title = title;
			SourceUri = new Uri("http://www.newsfeed.example/app-news/" + date + ".html");
			// The yyyyMMdd digits read as a number sort in date order, so a later item always has
			// a larger DateAsLong.
			DateAsLong = long.Parse(date);
		}

		internal static SplashNewsItem FromString(string line)
		{
			// Blank lines, lines shorter than eight characters, ';' comment lines and lines whose
			// first eight characters fail to parse as a date all yield null rather than throwing.
			if (string.IsNullOrWhiteSpace(line))
				return null;

			if (line.Length < 8)
				return null;

			if (line.StartsWith(";"))
				return null;

			var date = line.Substring(0, 8);
			var text = line.Substring(8).Trim();
			try
			{
				return new SplashNewsItem(date, text);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public override string ToString()
		{
			return Title;
		}

	}
}
