/*
 * Keeps one shared spreadsheet calculator for the whole process. OpenExcel creates and opens it on
 * the first call and returns that same instance on later calls, where the path is ignored, until
 * Reset disposes it and clears the slot.
 */
using System;

namespace Quoter.Calculation
{
    internal static class CalcEngineCache
    {
        internal static QuoterCalcExcel.TelerikExcelCalc m_calcexcel = null;
        internal static string ErrorMsg = string.Empty;
        internal static QuoterCalcExcel.TelerikExcelCalc OpenExcel(string sFile)
        {
            if (m_calcexcel == null)
            {
                m_calcexcel = new QuoterCalcExcel.TelerikExcelCalc();
                // If the open fails, the error text is kept in ErrorMsg and the slot is cleared,
                // so null is returned and the next call tries to open the workbook again.
                if (!m_calcexcel.OpenWorkbook(sFile))
                {
                    ErrorMsg = m_calcexcel.LastError;
                    m_calcexcel = null;
                }
            }
            return m_calcexcel;
        }

        internal static void Reset()
        {
            try
            {
                if (m_calcexcel != null)
                {
                    m_calcexcel.Dispose();
                    m_calcexcel = null;
                }
            }
            catch (Exception)
            {
                
            }
        }
    }
}
