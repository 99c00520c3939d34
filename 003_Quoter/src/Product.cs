/*
 * Two observable models. ProductStockNotificationModel carries a stock message, an optional
 * colour, an optional stock level and a detailed message. It is mapped for both XML and
 * data-contract serialization, and each setter goes through SetValueIfChanged.
 * ProductUnitContainer holds three dimensions, X, Y and Z, each starting at 1. It exposes their
 * product as a read-only Quantity that is recomputed on every read. Each dimension setter raises a
 * change for itself and for Quantity, so bindings on the total refresh without a stored value.
 * Clone builds a new container by copying the three dimensions only.
 */
using Quoter.Converters;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media;


namespace Quoter
{
    /// <summary>
    /// The XML type name is StockNotification rather than the class name, so serialized XML uses
    /// that element type.
    /// </summary>
    [XmlType("StockNotification")]
    [DataContract]
    public class ProductStockNotificationModel : ViewModel
    {
        private String m_Message;
        private Color? m_BaseColour;
        private int? m_StockLevel;
        private String m_DetailedMessage;

        public ProductStockNotificationModel()
        {
        }

        [DataMember]
        public String Message { get => m_Message; set => this.SetValueIfChanged(ref m_Message, value); }
        [DataMember]
        public Color? BaseColour { get => m_BaseColour; set => this.SetValueIfChanged(ref m_BaseColour, value); }
        [DataMember]
        public int? StockLevel { get => m_StockLevel; set => this.SetValueIfChanged(ref m_StockLevel, value); }
        [DataMember]
        public String DetailedMessage { get => m_DetailedMessage; set => this.SetValueIfChanged(ref m_DetailedMessage, value); }
    }

    [XmlType]
    public class  ProductUnitContainer : INotifyPropertyChanged
    {
        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
        
        /// <summary>
        /// Every dimension defaults to 1 so an unset one leaves the total unchanged: with X=2, Y=3
        /// and Z left alone, Quantity is 2*3*1 = 6.
        /// </summary>
        private double m_X = 1;
        private double m_Y = 1;
        private double m_Z = 1;
        private double m_Quantity;

        /// <summary>
        /// Quantity has no setter; it is recalculated from the three dimensions each time it is
        /// read.
        /// </summary>
        public double Quantity
        {
            get
            {                
                return m_X * m_Y * m_Z;
            }
        }

        public double X
        {
            get
            {
                return m_X;
            }
            set
            {
                m_X = value;
                OnPropertyChanged("X");
                // Quantity derives from X, so its change is raised too; otherwise anything bound
                // to the total would keep showing the old product.
                OnPropertyChanged("Quantity");
            }
        }

        public double Y
        {
            get
            {
                return m_Y;
            }
            set
            {
                m_Y = value;
                OnPropertyChanged("Y");
                OnPropertyChanged("Quantity");
            }
        }

        public double Z
        {
            get
            {
                return m_Z;
            }
            set
            {
                m_Z = value;
                OnPropertyChanged("Z");
                OnPropertyChanged("Quantity");
            }
        }
        
        /// <summary>
        /// The copy goes through the public setters, so the new instance raises change events, but
        /// it has no subscribers yet.
        /// </summary>
        internal ProductUnitContainer Clone()
        {
            var o = new ProductUnitContainer();
            o.X = X;
            o.Y = Y;
            o.Z = Z;
            return o;
        }
    }
}
