/*
 * Represents one price row of a price list, linking a product to its cost, sales, once-off,
 * monthly, source and retail figures, and each of these setters raises PropertyChanged only on a
 * real change. The product link works in both directions: setting AssociatedProduct copies its id
 * into fidProduct, and changing CostPrice writes the value into the product's BasePrice. Clone and
 * CloneForNewProduct copy the price figures but not the id or fidPriceList, leaving those to the
 * owning qtPriceList.
 */
using Newtonsoft.Json;
using NLog;
using Quoter.Integration.ServerSync;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Telerik.Windows.Controls;

namespace Quoter
{
	[DataContract]
	public class qtPriceListPrice : NotifyingSyncedRecord<qtPriceListPrice>, ICloneable
	{
		private int m_fidProduct;
		private int m_FidPriceList;
		private double m_CostPrice;
		private double m_SalesPrice;
		private double m_OnceOff;
		private double m_Monthly;
		private bool m_Disabled;
		private double m_SourceCost;
		private double m_RetailPrice;
		private double m_MonthlyCost;
		private double m_OnceOffCost;
		private double m_MonthlyRetail;
		private double m_OnceOffRetail;
		private qtProduct m_associatedProduct;

		public qtPriceListPrice() : base("price_list_prices") {
		}
		public override string ToString() {
			return $"{{PriceListPrice: pricelistid={fidPriceList}, product={AssociatedProduct}, price={CostPrice}}}";
		}
		[DataMember] public int idPriceListPrice { get { return ID; } set { if(ID != value) { ID = value; OnPropertyChanged("idPriceListPrice"); } } }
		/// <summary>
		/// A stored value of 0 falls back to the associated product's id: stored 0 with a product
		/// of id 42 reads 42. A non-zero stored value wins, even if the product has a different id.
		/// </summary>
		[DataMember] public int fidProduct { get { return m_fidProduct == 0 ? (m_associatedProduct == null ? 0 : m_associatedProduct.idProduct) : m_fidProduct; } set { if(m_fidProduct != value) { m_fidProduct = value; OnPropertyChanged("fidProduct"); } } }
		[DataMember] public int fidPriceList { get { return m_FidPriceList; } set { if(m_FidPriceList != value) { m_FidPriceList = value; OnPropertyChanged("fidPriceList"); } } }
		[DataMember]
		public double CostPrice {
			get { return m_CostPrice; }
			set {
				// The change is written through to the product's BasePrice, so editing a price
				// here also edits the product in memory.
				if(m_CostPrice != value) {
					m_CostPrice = value; OnPropertyChanged("CostPrice");
					if(AssociatedProduct != null) {
						AssociatedProduct.BasePrice = value;
					}
				}
			}
		}
		[DataMember] public double SalesPrice { get { return m_SalesPrice; } set { if(m_SalesPrice != value) { m_SalesPrice = value; OnPropertyChanged("SalesPrice"); } } }
		[DataMember] public double OnceOff { get { return m_OnceOff; } set { if(m_OnceOff != value) { m_OnceOff = value; OnPropertyChanged("OnceOff"); } } }
		[DataMember] public double Monthly { get { return m_Monthly; } set { if(m_Monthly != value) { m_Monthly = value; OnPropertyChanged("Monthly"); } } }
		[DataMember] public bool Disabled { get { return m_Disabled; } set { if(m_Disabled != value) { m_Disabled = value; OnPropertyChanged("Disabled"); } } }
		[DataMember] public double SourceCost { get { return m_SourceCost; } set { if(m_SourceCost != value) { m_SourceCost = value; OnPropertyChanged("SourceCost"); } } }
		[DataMember] public double RetailPrice { get { return m_RetailPrice; } set { if(m_RetailPrice != value) { m_RetailPrice = value; OnPropertyChanged("RetailPrice"); } } }
		[DataMember] public double MonthlyCost { get { return m_MonthlyCost; } set { if(m_MonthlyCost != value) { m_MonthlyCost = value; OnPropertyChanged("MonthlyCost"); } } }
		[DataMember] public double OnceOffCost { get { return m_OnceOffCost; } set { if(m_OnceOffCost != value) { m_OnceOffCost = value; OnPropertyChanged("OnceOffCost"); } } }
		[DataMember] public double MonthlyRetail { get { return m_MonthlyRetail; } set { if(m_MonthlyRetail != value) { m_MonthlyRetail = value; OnPropertyChanged("MonthlyRetail"); } } }
		[DataMember] public double OnceOffRetail { get { return m_OnceOffRetail; } set { if(m_OnceOffRetail != value) { m_OnceOffRetail = value; OnPropertyChanged("OnceOffRetail"); } } }

		public qtProduct AssociatedProduct {
			get { return m_associatedProduct; }
			set {
				// Raises no change notification; assigning null leaves fidProduct as it was.
				m_associatedProduct = value;
				if(m_associatedProduct != null) {
					fidProduct = m_associatedProduct.idProduct;
				}
			}
		}

		//try to find associated product in given list of products, using product_id.
		internal bool FindAssociatedProduct(qtProductList products) {
			// Searches by the stored m_fidProduct, not by the fidProduct getter; if nothing is
			// found, AssociatedProduct stays unchanged.
			var prod = products.GetByID(m_fidProduct);
			if(prod != null) {
				AssociatedProduct = prod;
				return true;
			} else {
				return false;
			}
		}
		
		DelegateCommand m_ToggleDisableCommand = null;
		/// <summary>
		/// Created on first access and reused after that.
		/// </summary>
		public DelegateCommand ToggleDisableCommand { get { if(m_ToggleDisableCommand == null) m_ToggleDisableCommand = new DelegateCommand(ToggleDisableCommand_Execute); return m_ToggleDisableCommand; } }
		void ToggleDisableCommand_Execute(object commandParameter) {
			Disabled = !Disabled;
		}

		//the clone gets no id and no price list id
		public object Clone() {
			// The product is shared, not copied. Because AssociatedProduct is set before
			// CostPrice, a non-zero cost passes the setter's change check against the new object's
			// 0 and is written into that product's BasePrice.
			return new qtPriceListPrice() {
				AssociatedProduct = m_associatedProduct, CostPrice = m_CostPrice,	Monthly = m_Monthly, OnceOff = m_OnceOff,
				Disabled = m_Disabled, SourceCost = m_SourceCost, RetailPrice = m_RetailPrice, MonthlyCost = m_MonthlyCost, OnceOffCost = m_OnceOffCost,
				MonthlyRetail = m_MonthlyRetail, OnceOffRetail = m_OnceOffRetail
			};
		}
		//copies the prices onto a new price associated with the given product
		public qtPriceListPrice CloneForNewProduct(qtProduct newProduct) {
			// The same ordering applies: unless the copied cost is 0, newProduct.BasePrice is
			// overwritten with this price's cost.
			return new qtPriceListPrice() {
				AssociatedProduct = newProduct, 
				CostPrice = m_CostPrice, Disabled = m_Disabled, Monthly = m_Monthly, OnceOff = m_OnceOff, SourceCost = m_SourceCost, RetailPrice = m_RetailPrice,
				MonthlyCost = m_MonthlyCost, OnceOffCost = m_OnceOffCost, MonthlyRetail = m_MonthlyRetail, OnceOffRetail = m_OnceOffRetail
			};
		}

		internal void ZeroPrices() {
			// Through the CostPrice setter this also sets the associated product's BasePrice to 0
			// when the cost was non-zero.
			CostPrice = 0;
			SalesPrice = 0;
			Monthly = 0;
			OnceOff = 0;
			SourceCost = 0;
			RetailPrice = 0;
			MonthlyCost = 0;
			OnceOffCost = 0;
			MonthlyRetail = 0;
			OnceOffRetail = 0;
		}
	}
}
