/*
 * Holds one price list: its validity dates, its name and its per-product prices, with the prices
 * kept in a list and in two lookup dictionaries, one keyed by product id and one by product
 * object. Add and Remove are the only methods here that update both dictionaries along with
 * Prices, and CopyFrom and PriceForProduct add prices through Add. PriceForProduct looks a product
 * up by object, then optionally by id, and otherwise builds a new dirty price from the product's
 * own figures. After a save, PersistedWith pushes the new list id onto every price.
 */
using Newtonsoft.Json;
using NLog;
using Quoter.Extensions;
using Quoter.Integration.ServerSync;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Quoter
{
	[DataContract]
	public class qtPriceList : NotifyingSyncedRecord<qtPriceList>
	{
		private DateTime m_ValidFrom;
		private DateTime m_ValidTo;
		private string m_Name;
		private List<qtPriceListPrice> m_Prices;
		private bool m_IsCurrent;
		[DataMember]
		public int idPriceList { get { return ID; } set { if(ID != value) { ID = value; OnPropertyChanged("idPriceList"); } } }
		[DataMember]
		public DateTime ValidFrom { get { return m_ValidFrom; } set { if(m_ValidFrom != value) { m_ValidFrom = value; OnPropertyChanged("ValidFrom"); IsCurrent = false; } } }
		[DataMember]
		public DateTime ValidTo { get { return m_ValidTo; } set { if(m_ValidTo != value) { m_ValidTo = value; OnPropertyChanged("ValidTo"); IsCurrent = false; } } }
		[DataMember]
		public string Name { get { return m_Name; } set { if(m_Name != value) { m_Name = value; OnPropertyChanged("Name"); } } }
		public List<qtPriceListPrice> Prices { get { return m_Prices; } set { if(m_Prices != value) { m_Prices = value; OnPropertyChanged("Prices"); } } }
		/// <summary>
		/// Unlike the other setters this has no equality check, so every assignment raises
		/// PropertyChanged even when the value is unchanged.
		/// </summary>
		public bool IsCurrent { get { return m_IsCurrent; } set { m_IsCurrent = value; OnPropertyChanged("IsCurrent"); } }
		public bool IsPast { get { return DateTime.Now > m_ValidTo.EndOfDay(); } }
		public string ExpiryText {
			get {
				var txt = IsCurrent ? "(current) " : ""; 
				var now = DateTime.Now;
				// TimeSpan.Days truncates toward zero, so 20 hours left gives 0 ("expires today")
				// and 20 hours overdue also gives 0; 31 or more days left yields only the
				// "(current) " prefix or an empty string.
				var days = m_ValidTo.Subtract(now).Days;
				if(days > 0 && days < 31) txt = $"{txt}expires in {days} days";
				else if(days == 0) txt = $"{txt}expires today";
				else if(days < 0) txt = $"{txt}expired {Math.Abs(days)} days ago";
				return txt;
			}
		}

		/// <summary>
		/// Not written by JSON or XML serialisation; qtPriceLists filters on this flag for the
		/// user-facing lists.
		/// </summary>
		[JsonIgnore]
		[XmlIgnore]
		public bool AvailableToUser { get; set; }

		/// <summary>
		/// Lookup indexes over Prices, filled by Add and cleared by Remove; assigning Prices
		/// directly leaves them untouched.
		/// </summary>
		private Dictionary<int, qtPriceListPrice> m_dictByProductId = new Dictionary<int, qtPriceListPrice>();
		private Dictionary<qtProduct, qtPriceListPrice> m_dictByProductObject = new Dictionary<qtProduct, qtPriceListPrice>();

		public qtPriceList() : base("price_lists") {
			Prices = new List<qtPriceListPrice>();
		}
		public override string ToString() {
			return $"{m_Name}";
		}

		/// <summary>
		/// Each clone gets id 0 so it is saved as a new row, and points at this list's id; Add
		/// silently drops a clone whose product is already present here.
		/// </summary>
		internal void CopyFrom(qtPriceList source) {
			foreach(qtPriceListPrice pr in source.Prices) {
				var newPrice = pr.Clone() as qtPriceListPrice;
				newPrice.idPriceListPrice = 0;
				newPrice.fidPriceList = idPriceList;
				Add(newPrice);
			}
			IsDirty = true;
		}

		/// <summary>
		/// When syncing through LocalSync the base preparation is skipped entirely for price lists.
		/// </summary>
		internal override void PrepareForSave(IServerSync syncProvider, bool ignoreSavingItem = false) {
			if(!(syncProvider is LocalSync)) {
				base.PrepareForSave(syncProvider, ignoreSavingItem);
			}
		}

		/// <summary>
		/// Prices created before this list had an id still carry the old fidPriceList (for example
		/// 0), so every price is repointed to the id the save assigned.
		/// </summary>
		internal override void PersistedWith(int id, string hash) {
			base.PersistedWith(id, hash);
			foreach(var price in Prices) {
				price.fidPriceList = id;
			}
		}

		internal int CountDirtyPrices() {
			// Counts only dirty prices that have a product and whose product has
			// m_ProductOfPackage set.
			return Prices.Count(p => p.IsDirty && p.AssociatedProduct != null && p.AssociatedProduct.m_ProductOfPackage);
		}

		//delete invalid prices, i.e. prices without a product id
		internal void ClearInvalidPrices() {
			// The fidProduct getter falls back to the product's id, so only prices with neither a
			// stored id nor a product with a non-zero id are removed; ToList copies them first
			// because Remove changes Prices during the loop.
			var invalidPrices = Prices.Where(p => p.fidProduct == 0).ToList();
			foreach(var p in invalidPrices) {
				Remove(p);
			}
		}


		/// <summary>
		/// Three lists with fixed, consecutive date ranges and no prices, used as sample data.
		/// </summary>
		internal static ObservableCollection<qtPriceList> LoadSample() {
			var items = new ObservableCollection<qtPriceList>()
			{
				new qtPriceList()
				{
					idPriceList = 1, Name = "Test 1", ValidFrom = new DateTime(2014, 3, 22), ValidTo = new DateTime(2014, 3, 29),
				},
				new qtPriceList()
				{
					idPriceList = 2, Name = "Test 2", ValidFrom = new DateTime(2014, 3, 30), ValidTo = new DateTime(2014, 4, 30),
				},
				new qtPriceList()
				{
					idPriceList = 3, Name = "Test 3", ValidFrom = new DateTime(2014, 5, 1), ValidTo = new DateTime(2014, 6, 30),
				},
			};
			return items;
		}

		/// <summary>
		/// byObjectOnly skips the id fallback, and so does a product id of 0; when nothing is found
		/// a price is created and added, so the result is never null.
		/// </summary>
		internal qtPriceListPrice PriceForProduct(qtProduct product, bool byObjectOnly) {
			var pPrice = PriceForProductByProductObject(product);
			if(pPrice == null && !byObjectOnly && product.idProduct != 0) {
				//fall back to a lookup by product id when the product object itself is not known to this list
				pPrice = PriceForProductByProductId(product.idProduct);
			}
			if(pPrice == null) {
				// In this initializer fidProduct is set to DatabaseID first, then the
				// AssociatedProduct setter overwrites it with idProduct; CostPrice is set before
				// the product is attached, so it does not write back to BasePrice here.
				pPrice = new qtPriceListPrice() {
					fidProduct = product.DatabaseID, idPriceListPrice = 0,
					CostPrice = product.BasePrice,
					Monthly = product.Monthly,
					OnceOff = product.OnceOff,
					RetailPrice = product.RetailPrice,
					MonthlyRetail = product.MonthlyRetail,
					MonthlyCost = product.MonthlyCost,
					OnceOffRetail = product.OnceOffRetail,
					OnceOffCost = product.OnceOffCost,
					SourceCost = product.SourceCost,
					IsDirty = true, Disabled = product.PriceDisabled, AssociatedProduct = product
				};
				Add(pPrice);
				IsDirty = true;
			}
			return pPrice;
		}

		internal qtPriceListPrice PriceForProductByProductObject(qtProduct product) {
			qtPriceListPrice found = null;
			m_dictByProductObject.TryGetValue(product, out found);
			return found;
		}

		internal qtPriceListPrice PriceForProductByProductId(int id) {
			qtPriceListPrice found = null;
			m_dictByProductId.TryGetValue(id, out found);
			return found;
		}

		//add a price to the internally stored Prices list item
		internal void Add(qtPriceListPrice priceListPrice) {
			var doAdd = false;
			// A price is added if its product id is non-zero and not yet indexed, or if its
			// product object is not yet indexed; a price matching on both keys is ignored.
			// AssociatedProduct must not be null. On adding, both entries are overwritten, so a
			// different product object with the same id takes over the id entry.
			if(priceListPrice.fidProduct != 0 && !m_dictByProductId.ContainsKey(priceListPrice.AssociatedProduct.idProduct)) {
				doAdd = true;
			}
			if(!m_dictByProductObject.ContainsKey(priceListPrice.AssociatedProduct)) {
				doAdd = true;
			}
			if(doAdd) {
				m_dictByProductId[priceListPrice.AssociatedProduct.idProduct] = priceListPrice;
				m_dictByProductObject[priceListPrice.AssociatedProduct] = priceListPrice;
				Prices.Add(priceListPrice);
			}
		}

		//remove a price from the internally stored Prices list item
		internal void Remove(qtPriceListPrice priceListPrice) {
			// Both dictionary removals key on AssociatedProduct, so it must still be set when
			// Remove is called.
			Prices.Remove(priceListPrice);
			m_dictByProductId.Remove(priceListPrice.AssociatedProduct.idProduct);
			m_dictByProductObject.Remove(priceListPrice.AssociatedProduct);
		}

		internal void ZeroLabelPrices() {
			// Prices without a product are skipped by the null-conditional check.
			foreach(var pr in Prices.Where(pr => pr.AssociatedProduct?.Type == ProductType.Label)) {
				pr.ZeroPrices();
			}
		}

	}
}
