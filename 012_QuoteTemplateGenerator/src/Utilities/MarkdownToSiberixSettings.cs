/*
 * Holds Markdown layout options: text alignment and spacing, list indent and spacing, bullet type,
 * a numbering type and template for each ordered-list level, and style names in Styles. Set
 * applies one option by name, after IndexFromSetting splits any level or heading index off that
 * name. Default is a shared mutable instance that RestoreDefault replaces.
 */
using CommonMark;
using System.Collections.Generic;

namespace QuoteTemplateGenerator.Utilities
{
	public class MarkdownToSiberixSettings
	{
		public enum ListNumericType
		{
			Decimal,
			SmallLetters,
			BigLetters,
			SmallRoman,
			BigRoman
		}

		public enum ListBulletType
		{
			Circle,
			Square
		}

		/// <summary>
		/// Used only as the initial capacity of OrderedListTypes; the constructor fills nine
		/// levels.
		/// </summary>
		private const int OrderedListLevels = 10;

		public static MarkdownToSiberixSettings Default = new MarkdownToSiberixSettings();

		/// <summary>
		/// Code that already holds the old Default instance keeps it; only later reads of Default
		/// see the fresh one.
		/// </summary>
		public static void RestoreDefault()
		{
			Default = new MarkdownToSiberixSettings();
		}

		public MarkdownToSiberixSettings()
		{
			OrderedListTemplates = new List<string>();
			OrderedListTypes = new List<ListNumericType>(OrderedListLevels);
			// Runs for i = 0, 3 and 6, so both lists get nine entries. Levels 0–8 cycle through
			// Decimal, SmallLetters and SmallRoman, with the templates "{0}.", "{0})" and "{0}.".
			for (int i = 0; i < 7; i += 3)
			{
				OrderedListTypes.Add(ListNumericType.Decimal);
				OrderedListTypes.Add(ListNumericType.SmallLetters);
				OrderedListTypes.Add(ListNumericType.SmallRoman);
				OrderedListTemplates.Add("{0}.");
				OrderedListTemplates.Add("{0})");
				OrderedListTemplates.Add("{0}.");
			}
			UnorderedListType = ListBulletType.Circle;
			Styles = new MarkdownToSiberixStyles();
		}

		public string TextAlignment { get; set; }
		public string TextInterval { get; set; }
		public MarkdownToSiberixStyles Styles { get; set; }
		public string ListInterval { get; set; }
		public string ListIndent { get; set; }
		public ListBulletType UnorderedListType { get; set; }
		public List<ListNumericType> OrderedListTypes { get; set; }
		public List<string> OrderedListTemplates { get; set; }

		public void Set(string item, string newValue)
		{
			// For example, "oltype[2]" becomes item "oltype" with index 2, and a plain name gives
			// index -1; a null item throws here.
			int index = IndexFromSetting(item, out item);
			switch (item.ToLower())
			{
				case "listinterval":
					ListInterval = newValue;
					break;
				case "listindent":
					ListIndent = newValue;
					break;
				case "ultype":
				case "unorderedlisttype":
					UnorderedListType = string.Equals(newValue, "square", System.StringComparison.OrdinalIgnoreCase) ? ListBulletType.Square : ListBulletType.Circle;
					break;
				case "oltype":
				case "orderedlisttype":
					// Without an ignoreCase argument TryParse is case-sensitive, so "smallroman"
					// fails and no level changes.
					if (System.Enum.TryParse(newValue, out ListNumericType numericType))
					{
						// Index -1 sets every level; an index outside the list is ignored without
						// error.
						if (index == -1)
						{
							for (int i = 0; i < OrderedListTypes.Count; i++)
							{
								OrderedListTypes[i] = numericType;
							}
						}
						else if (index >= 0 && index < OrderedListTypes.Count)
						{
							OrderedListTypes[index] = numericType;
						}
					}
					break;
				case "oltemplate":
				case "orderedlisttemplate":
					if (index == -1)
					{
						for (int i = 0; i < OrderedListTemplates.Count; i++)
						{
							OrderedListTemplates[i] = newValue;
						}
					}
					else if (index >= 0 && index < OrderedListTemplates.Count)
					{
						OrderedListTemplates[index] = newValue;
					}
					break;
				case "para":
				case "paragraph":
				case "p":
					Styles.Paragraph = newValue;
					break;
				case "bold":
				case "b":
					Styles.Bold = newValue;
					break;
				case "italic":
				case "italics":
				case "i":
					Styles.Italic = newValue;
					break;
				case "bolditalic":
				case "bi":
				case "bolditalics":
					Styles.BoldItalic = newValue;
					break;
				case "href":
				case "link":
				case "a":
					Styles.Link = newValue;
					break;
				case "quote":
					Styles.Quote = newValue;
					break;
				case "bullet":
				case "bullets":
					Styles.Bullet = newValue;
					break;
				case "h":
					// "h3" arrives as "h" with index 3, and any index from 0 to 6 fits Headings; a
					// bare "h" arrives with -1 and is ignored.
					if (index < Styles.Headings.Length && index >= 0)
					{
						Styles.Headings[index] = newValue;
					}
					break;
				case "textalign":
				case "alignment":
				case "align":
				case "textalignment":
					TextAlignment = newValue;
					break;
				case "textinterval":
				case "interval":
					TextInterval = newValue;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// A two-character name starting with h or H takes its index from a digit second character
		/// and shrinks to the first letter; a non-digit leaves index 0 and keeps only the second
		/// character. A name containing "[" takes as its index the number before the trailing "]"
		/// and spaces (0 if it won't parse) and keeps the text before "[". Any other name returns
		/// -1.
		/// </summary>
		private int IndexFromSetting(string setting, out string trimmedSetting)
		{
			int index = -1;
			if (setting.ToLower().StartsWith("h") && setting.Length == 2)
			{
				if (int.TryParse(setting.Substring(1), out index))
				{
					setting = setting.Substring(0, 1);
				}
				else
				{
					setting = setting.Substring(1);
				}
			}
			else if (setting.Contains("["))
			{
				int.TryParse(setting.Substring(setting.IndexOf('[') + 1).TrimEnd(new[] { ']', ' ' }), out index);
				setting = setting.Substring(0, setting.IndexOf('['));
			}
			trimmedSetting = setting;
			return index;
		}
	}
}
