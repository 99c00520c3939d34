/*
 * Names a worksheet and an output cell that a payment option reads one figure from. Each setter
 * raises PropertyChanged, so the handler of an attached PaymentOption is told of every change.
 */
using System.ComponentModel;

namespace Quoter.Calculation
{
    public class CalcExcelLink : INotifyPropertyChanged
    {
        private string m_ExcelOut;
        private string m_Sheet;
        public CalcExcelLink()
        {

        }

        /// <summary>
        /// Attach and Detach should be paired with the same option. Attaching twice subscribes the
        /// handler twice, so it would then run twice for each change.
        /// </summary>
        internal void AttachChangeEvent(PaymentOption paymentOption)
        {
            PropertyChanged += paymentOption.HandlePropertyChanged;
        }

        internal void DetachChangeEvent(PaymentOption paymentOption)
        {
            PropertyChanged -= paymentOption.HandlePropertyChanged;
        }

        public string ExcelOut
        {
            get
            {
                return m_ExcelOut;
            }

            set
            {
                m_ExcelOut = value;
                OnPropertyChanged("ExcelOut");
            }
        }

        public string Sheet
        {
            get
            {
                return m_Sheet;
            }

            set
            {
                m_Sheet = value;
                OnPropertyChanged("Sheet");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot make the invocation hit null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
