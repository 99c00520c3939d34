/*
 * Represents one currency as a synced record whose inherited ID doubles as idCurrency, with a
 * code, a symbol and a rate. Convert multiplies a base amount by Rate and ReverseConvert divides
 * by it, while Format and Unformat add and strip the symbol prefix.
 */
using Quoter.Integration.ServerSync;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Quoter
{
    [DataContract]
    [XmlType("Currency")]

    public class qtCurrency : NotifyingSyncedRecord<qtCurrency>, System.ICloneable
    {
        /// <summary>
        /// The string passed to the base constructor is the same for every currency instance.
        /// </summary>
        public qtCurrency() : base("currencies") { }

        [DataMember]
        public int idCurrency
        {
            get
            {
                return this.ID;
            }
            set
            {
                // Unlike the other setters, this one raises a change notification only when the ID
                // really changes.
                if (this.ID != value)
                {
                    this.ID = value;
                    OnPropertyChanged("idCurrency");
                }
            }
        }

        private string m_Code;

        [DataMember]
        public string Code
        {
            get { return m_Code; }
            set
            {
                m_Code = value;
                OnPropertyChanged("Code");
            }
        }

        private string m_Symbol;

        [DataMember]
        public string Symbol
        {
            get { return m_Symbol; }
            set
            {
                m_Symbol = value;
                OnPropertyChanged("Symbol");
            }
        }

        /// <summary>
        /// Rate starts at 1, so an unconfigured currency converts amounts unchanged.
        /// </summary>
        private double m_Rate = 1;

        [DataMember]
        public double Rate
        {
            get { return m_Rate; }
            set
            {
                m_Rate = value;
                OnPropertyChanged("Rate");
            }
        }

        private bool m_IsBase = false;

        [DataMember]
        public bool IsBase
        {
            get { return m_IsBase; }
            set
            {
                m_IsBase = value;
                OnPropertyChanged("IsBase");
            }
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", m_Code, m_Symbol);
        }

        public string ToString(double dBase)
        {
            // With Symbol "R", Rate 2 and dBase 10 this gives "R 20.00" in a culture using a
            // period decimal point, since the n format adds group separators and two decimals.
            return Format(dBase * m_Rate);
        }

        public string Format(double dValue)
        {
            return string.Format("{0} {1:n}", m_Symbol, dValue);
        }

        public string Unformat(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            // Only the symbol followed by one space is removed, so "R 1,234.50" becomes "1,234.50"
            // with the group separator still present.
            return text.Replace(m_Symbol + " ", "");
        }

        public double Convert(double dBase)
        {
            return dBase * m_Rate;
        }

        public double ReverseConvert(double dBase)
        {
            // A Rate of zero makes this double division return infinity, or NaN for a zero amount,
            // instead of throwing.
            return dBase / m_Rate;
        }

        public object Clone()
        {
            // MemberwiseClone makes a shallow copy that includes the inherited ID; the fields
            // declared here are strings and value types, so the copy shares no mutable state
            // through them.
            return (qtCurrency)MemberwiseClone();
        }
    }
}
