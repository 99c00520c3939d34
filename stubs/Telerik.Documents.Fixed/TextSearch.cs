// Stand-in for Telerik.Documents.Fixed.Search (Telerik Document Processing, Fixed): finds text,
// plain or by regular expression, in the page text PdfPig read from an imported PDF.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Telerik.Documents.Fixed.Model;

namespace Telerik.Documents.Fixed.Search
{
    public class TextSearchOptions
    {
        public bool UseRegularExpression { get; set; }
        public bool CaseSensitive { get; set; }
    }

    public class SearchResult
    {
        internal SearchResult(string result)
        {
            Result = result;
        }

        public string Result { get; }
    }

    public class TextSearch
    {
        private readonly RadFixedDocument document;

        public TextSearch(RadFixedDocument document)
        {
            this.document = document;
        }

        public IEnumerable<SearchResult> FindAll(string text, TextSearchOptions options)
        {
            var pattern = options.UseRegularExpression ? text : Regex.Escape(text);
            var regexOptions = options.CaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase;
            for (int i = 0; i < document.Pages.Count; i++)
            {
                foreach (Match match in Regex.Matches(document.Pages[i].Text, pattern, regexOptions))
                {
                    yield return new SearchResult(match.Value);
                }
            }
        }
    }
}
