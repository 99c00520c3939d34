/*
 * Declares a disposable class whose constructor and Dispose method both do nothing.
 */
using System;
using System.Dynamic;
using System.Runtime.Versioning;

namespace QuoterCalcExcel
{
    public class ExcelCalc : IDisposable
    {
        public ExcelCalc()
        {
        }

        public void Dispose()
        {
        }
    }
}
