// Stand-in for Telerik Document Processing's workbook import (Telerik.Documents.Spreadsheet.FormatProviders:
// IWorkbookFormatProvider, and its OpenXml.Xlsx.XlsxFormatProvider). Reading the xlsx is handed on to ClosedXML.
using ClosedXML.Excel;
using Telerik.Documents.Spreadsheet.Model;

namespace Telerik.Documents.Spreadsheet.FormatProviders
{
    public interface IWorkbookFormatProvider
    {
        Workbook Import(Stream input, TimeSpan? timeout);
    }
}

namespace Telerik.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx
{
    public class XlsxFormatProvider : IWorkbookFormatProvider
    {
        /// <summary>
        /// Reads the whole workbook into memory, so the stream may be closed afterwards. ClosedXML loads in one
        /// synchronous call, so the time limit is not applied.
        /// </summary>
        public Workbook Import(Stream input, TimeSpan? timeout)
        {
            return new Workbook(new XLWorkbook(input));
        }
    }
}
