/*
 * Describes one step of a calculation. Calculate applies Method with CalcValue to a starting
 * amount. The remaining properties are settings (what to start with, input and output cells, sheet
 * name and table lookup value), and each of them raises PropertyChanged when set. Clone gives a
 * shallow copy.
 */
using System;
using System.ComponentModel;
namespace Quoter.Calculation
{
    public class CalculationItem : INotifyPropertyChanged, ICloneable
    {
        CalcValueType m_StartWith;
        CalcMethod m_Method;
        double m_CalcValue;

        string m_InputCell;
        string m_OutputCell;
        CalcValueType m_ValueForTableLookup;
        string m_ExcelSheetName;
        public CalculationItem()
        {

        }

        /// <summary>
        /// The result comes from the incoming amount and CalcValue alone. For example, dStart 1000
        /// with Multiply and CalcValue 0.025 gives 25, and with Subtract it gives 999.975.
        /// </summary>
        internal double Calculate(double dStart)
        {
            switch (Method)
            {
                case CalcMethod.Multiply:
                    return dStart * CalcValue;

                case CalcMethod.Divide:
                    // This follows double rules, so a CalcValue of 0 gives positive or negative
                    // infinity, or NaN when dStart is also 0, and does not throw.
                    return dStart / CalcValue;

                case CalcMethod.Add:
                    return dStart + CalcValue;

                case CalcMethod.Subtract:
                    return dStart - CalcValue;

                default:
                    // Any Method value not listed above passes the amount through unchanged.
                    return dStart;
            }
        }

        public object Clone()
        {
            // MemberwiseClone copies every field, including the PropertyChanged delegate field, so
            // the copy starts with the same subscribers as the original.
            return this.MemberwiseClone();
        }

        public CalcValueType StartWith
        {
            get
            {
                return m_StartWith;
            }

            set
            {
                m_StartWith = value;
                OnPropertyChanged("StartWith");
            }
        }

        public CalcMethod Method
        {
            get
            {
                return m_Method;
            }

            set
            {
                m_Method = value;
                OnPropertyChanged("Method");
            }
        }



        public double CalcValue
        {
            get
            {
                return m_CalcValue;
            }

            set
            {
                m_CalcValue = value;
                OnPropertyChanged("CalcValue");
            }
        }

        public string InputCell
        {
            get
            {
                return m_InputCell;
            }

            set
            {
                m_InputCell = value;
                OnPropertyChanged("InputCell");
            }
        }

        public string OutputCell
        {
            get
            {
                return m_OutputCell;
            }

            set
            {
                m_OutputCell = value;
                OnPropertyChanged("OutputCell");
            }
        }

        public CalcValueType ValueForTableLookup
        {
            get
            {
                return m_ValueForTableLookup;
            }

            set
            {
                m_ValueForTableLookup = value;
                OnPropertyChanged("ValueForTableLookup");
            }
        }

        public string ExcelSheetName
        {
            get
            {
                return m_ExcelSheetName;
            }

            set
            {
                m_ExcelSheetName = value;
                OnPropertyChanged("ExcelSheetName");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every property setter calls this with its own property name, so listeners can tell which
        /// setting changed.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // Copying to a local keeps an unsubscribe made between the null check and the call
            // from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
