/*
 * Holds a set of pricing figures as plain values with change notification for data binding: base
 * price, volume and matrix discounts as percent and amount, tax, sales price, total quantity and
 * warehouse. No property is derived from another here. Each setter stores its value and raises
 * PropertyChanged with its own name, so whoever sets them must keep the figures consistent. Every
 * setter except WarehouseId raises the event even when the value is unchanged.
 */
using Quoter.Extensions;
using System.ComponentModel;
using Telerik.Windows.Controls;

namespace Quoter.Integration.Pastel
{
    public class LineItemDetails : INotifyPropertyChanged
    {

        #region ENTITY_PROPERTIES

        /// <summary>
        /// None of the backing fields are validated, so negative or out-of-range values are stored
        /// as given.
        /// </summary>
        private double m_BasePrice;

        private double m_VolumeDiscountPercent;

        private double m_VolumeDiscountAmount;

        private double m_MatrixDiscountPercent;

        private double m_MatrixDiscountAmount;

        private double m_TaxPercent;

        private double m_TaxAmount;

        private double m_SalesPrice;

        private double m_TotalQuantity;

        private int m_WarehouseId;
        #endregion ENTITY_PROPERTIES



        #region Public_Properties

        /// <summary>
        /// Setters pass the property name as a string literal, so renaming a property requires
        /// changing its matching literal too.
        /// </summary>
        public double BasePrice
        {
            get { return m_BasePrice; }
            set
            {
                m_BasePrice = value;
                OnPropertyChanged("BasePrice");
            }
        }

        public double VolumeDiscountPercent
        {
            get { return m_VolumeDiscountPercent; }
            set
            {
                m_VolumeDiscountPercent = value;
                OnPropertyChanged("VolumeDiscountPercent");
            }
        }

        public double VolumeDiscountAmount
        {
            get { return m_VolumeDiscountAmount; }
            set
            {
                m_VolumeDiscountAmount = value;
                OnPropertyChanged("VolumeDiscountAmount");
            }
        }

        public double MatrixDiscountPercent
        {
            get { return m_MatrixDiscountPercent; }
            set
            {
                m_MatrixDiscountPercent = value;
                OnPropertyChanged("MatrixDiscountPercent");
            }
        }

        public double MatrixDiscountAmount
        {
            get { return m_MatrixDiscountAmount; }
            set
            {
                m_MatrixDiscountAmount = value;
                OnPropertyChanged("MatrixDiscountAmount");
            }
        }

        public double TaxPercent
        {
            get { return m_TaxPercent; }
            set
            {
                m_TaxPercent = value;
                OnPropertyChanged("TaxPercent");
            }
        }

        public double TaxAmount
        {
            get { return m_TaxAmount; }
            set
            {
                m_TaxAmount = value;
                OnPropertyChanged("TaxAmount");
            }
        }

        public double SalesPrice
        {
            get { return m_SalesPrice; }
            set
            {
                m_SalesPrice = value;
                OnPropertyChanged("SalesPrice");
            }
        }

        public double TotalQuantity
        {
            get { return m_TotalQuantity; }
            set
            {
                m_TotalQuantity = value;
                OnPropertyChanged("TotalQuantity");
            }
        }

        /// <summary>
        /// Only this setter compares before storing, so assigning the same warehouse ID raises no
        /// event.
        /// </summary>
        public int WarehouseId
        {
            get { return m_WarehouseId; }
            set
            {
                if (m_WarehouseId != value)
                {
                    m_WarehouseId = value;
                    OnPropertyChanged("WarehouseId");
                }
            }
        }



        #endregion Public_Properties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local before the null check, so a subscriber removed on
        /// another thread between the check and the call cannot cause a NullReferenceException.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
