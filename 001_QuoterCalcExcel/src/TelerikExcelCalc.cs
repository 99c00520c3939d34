/*
 * Loads an xlsx workbook through Telerik's XlsxFormatProvider, writes up to four numbers into
 * cells of a named input sheet, and reads cell results back as doubles. OpenWorkbook must succeed
 * first, because SetValues and GetExcelValue both work on the stored workbook. None of the public
 * methods throw: a failure stores the exception message in LastError instead.
 */
using System;
using System.IO;
using Telerik.Documents.Spreadsheet.Model;
using Telerik.Documents.Spreadsheet.FormatProviders;
using Telerik.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Documents.Spreadsheet.Utilities;
using System.Data;

namespace QuoterCalcExcel
{
    public class TelerikExcelCalc
    {
        private Telerik.Documents.Spreadsheet.Model.Workbook m_book = null;
        private string m_sPath = String.Empty;

        /// <summary>
        /// Holds the message of the latest failure; OpenWorkbook and SetValues clear it on entry,
        /// and GetExcelValue clears it only when both of its arguments are non-empty.
        /// </summary>
        public string LastError = String.Empty;

        public TelerikExcelCalc()
        {

        }

        ~TelerikExcelCalc()
        {

        }

        /// <summary>
        /// This only drops the workbook reference, and the class does not implement IDisposable, so
        /// a using statement will not call it.
        /// </summary>
        public void Dispose()
        {
            m_book = null;
        }

        public bool OpenWorkbook(string sPath)
        {
            try
            {
                LastError = String.Empty;

                using (FileStream inputStream = File.OpenRead(sPath))
                {
                    IWorkbookFormatProvider formatProvider = new XlsxFormatProvider();
                    // Import gets a 30-second time limit, and the using block closes the file once
                    // the model is built.
                    m_book = formatProvider.Import(inputStream, TimeSpan.FromSeconds(30));
                }
                return true;
            }
            catch (Exception e)
            {
                LastError = e.Message;
            }

            return false;
        }

        /// <summary>
        /// A blank address is skipped, and any error while converting the address or writing the
        /// cell is swallowed, so one bad cell does not stop the remaining writes or set LastError.
        /// </summary>
        private void SetVal(Worksheet sheet, string cellAddress, double value)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(cellAddress))
                {
                    int row;
                    int column;
                    NameConverter.ConvertCellNameToIndex(cellAddress, out row, out column);
                    sheet.Cells[row, column].SetValue(value);
                }
            }
            catch (Exception)
            {
            }
        }

        public void SetValues(string sInputSheet,
                               string sSalesCell, string sBaseCell, string sGPCell,
                               string sSalesWithTaxCell,
                               double dSales, double dBase, double dGP, double dSalesWithTax)
        {
            try
            {
                LastError = String.Empty;
                // If OpenWorkbook has not succeeded, m_book is null, so this line throws and the
                // message ends up in LastError.
                Worksheet sheet = m_book.Worksheets.GetByName(sInputSheet);
                SetVal(sheet, sSalesCell, dSales);
                SetVal(sheet, sBaseCell, dBase);
                SetVal(sheet, sGPCell, dGP);
                SetVal(sheet, sSalesWithTaxCell, dSalesWithTax);
            }
            catch (Exception e)
            {
                LastError = e.Message;
                return;
            }
        }

        public double GetExcelValue(string Sheet, string Cell)
        {
            // This returns 0 without touching LastError, so a result of 0 alone cannot tell a real
            // zero from an error.
            if (String.IsNullOrEmpty(Sheet) || String.IsNullOrEmpty(Cell))
                return 0;

            try
            {
                LastError = String.Empty;
                Worksheet sheet = m_book.Worksheets.GetByName(Sheet);
                int nRow = 0, nCol = 0;
                NameConverter.ConvertCellNameToIndex(Cell, out nRow, out nCol);
                // The cell's result is formatted as text with six decimals and then parsed, so
                // 1.23456789 becomes "1.234568" and then 1.234568. Text that cannot be parsed
                // becomes 0 through SafeTo instead of setting LastError.
                return sheet.Cells[nRow, nCol].GetValue().Value.GetResultValueAsString(new CellValueFormat("0.000000")).SafeTo<double>();
            }
            catch (Exception e)
            {
                LastError = e.Message;
                return 0;
            }
        }
    }
}
