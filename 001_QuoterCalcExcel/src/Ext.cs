/*
 * Extension helpers that convert any object to a requested type with Convert.ChangeType, returning
 * a fallback value instead of throwing.
 */
using System;
using Telerik.Documents.Spreadsheet.FormatProviders;
using Telerik.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Documents.Spreadsheet.Model;
using Telerik.Documents.Spreadsheet.Utilities;

namespace QuoterCalcExcel
{
    static class Ext
    {
        public static T SafeTo<T>(this object o)
        {
            return o.SafeTo<T>(default);
        }

        public static T SafeTo<T>(this object o, T def)
        {
            try
            {
                // Null gives the fallback; a failed conversion, such as "abc" to double, throws
                // and is caught below, which also returns the fallback.
                return o != null ? (T)Convert.ChangeType(o, typeof(T)) : def;
            }
            catch
            {
                return def;
            }
        }
    }

}
