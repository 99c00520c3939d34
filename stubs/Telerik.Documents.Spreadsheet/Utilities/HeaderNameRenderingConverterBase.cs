// Stand-in for Telerik Document Processing's header-name hook (Telerik.Documents.Spreadsheet.Utilities):
// a spreadsheet view asks it for the text of a column header.
namespace Telerik.Documents.Spreadsheet.Utilities
{
    public class HeaderNameRenderingConverterContext
    {
    }

    public abstract class HeaderNameRenderingConverterBase
    {
        /// <summary>
        /// The column's letters: 0 gives "A".
        /// </summary>
        protected virtual string ConvertColumnIndexToNameOverride(HeaderNameRenderingConverterContext context, int columnIndex)
        {
            return NameConverter.ConvertColumnIndexToName(columnIndex);
        }
    }
}
