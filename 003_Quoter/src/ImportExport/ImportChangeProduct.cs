/*
 * Builds and applies a tree of pending product changes from an import. Each node holds its own
 * field changes plus child nodes. AddChild links each child and records a ParentChanged item when
 * an existing product sits under a different parent. MustInclude prunes branches with nothing to
 * apply, and ValidateType checks a Type change against tree depth. ChangeProduct writes the
 * changes onto a qtProduct, then walks the children, moving existing products or creating new ones
 * and recursing into each.
 */
using Quoter.Extensions;

using System.Reflection;

namespace Quoter.ImportExport;

public class ImportChangeProduct
{
	public int ItemID { get; set; }
	public string ProductName { get; set; }
	public int ChangeType { get; set; }
	public List<ImportChangeItem> ChangeItems { get; set; }
	public List<ImportChangeProduct> Children { get; set; }
	public qtProduct pMatchingProduct;
	public ImportChangeProduct icpParent = null;
	public int Level { get; set; }
	public int Sort { get; set; }
	private List<object> m_TreeItems; //extra hack added for treeview controls.
	/// <summary>
	/// Built once on first read from ChangeItems followed by Children and then cached, so items or
	/// children added after the first read do not appear here.
	/// </summary>
	public List<object> Items
	{
		get
		{
			if (this.m_TreeItems == null) this.m_TreeItems = new List<object>(ChangeItems.AsEnumerable<object>().Concat(Children));
			return this.m_TreeItems;
		}
	}
	public ImportChangeProduct()
	{
		ChangeItems = new List<ImportChangeItem>();
		Children = new List<ImportChangeProduct>();
	}

	public void AddChange(string sProp, string sField, string sVal, ImportChangeItem.ImportChangeType changeType = ImportChangeItem.ImportChangeType.Changed)
	{
		ImportChangeItem ici = new ImportChangeItem();
		ici.Property = sProp;
		ici.Value = sVal;
		ici.PropertyName = sField;
		ici.ChangeType = changeType;
		ChangeItems.Add(ici);
	}

	/// <summary>
	/// Blank or whitespace names return null, which leaves the style unchanged. Otherwise the
	/// trimmed name must match exactly one package style, ignoring case: " Gold " matches "gold".
	/// Zero or several matches throw, and so does a missing package, since it yields no styles.
	/// </summary>
	internal static qtProductStyle GetProductStyleByName(string styleName, string productName)
	{
		if (string.IsNullOrWhiteSpace(styleName)) return null;

		string normalizedStyleName = styleName.Trim();
		qtProductStyleCollection styles = Global.Package?.ProductStyles;
		List<qtProductStyle> matchingStyles = styles == null
			? new List<qtProductStyle>()
			: styles.Where(s => string.Equals(s.Name, normalizedStyleName, StringComparison.OrdinalIgnoreCase)).ToList();

		if (matchingStyles.Count == 0)
		{
			string subject = string.IsNullOrWhiteSpace(productName) ? "The import file" : $"Product \"{productName}\"";
			throw new Exception($"{subject} references style \"{normalizedStyleName}\" but that style does not exist in this package.");
		}

		if (matchingStyles.Count > 1)
		{
			string subject = string.IsNullOrWhiteSpace(productName) ? "The import file" : $"Product \"{productName}\"";
			throw new Exception($"{subject} references style \"{normalizedStyleName}\" but more than one package style has that name.");
		}

		return matchingStyles[0];
	}



	/// <summary>
	/// Sort is the child's zero-based position, so the third child gets 2. A child with a nonzero
	/// ID must already exist, otherwise this throws. Its current parent is compared with the
	/// product whose ID matches this node.
	/// </summary>
	public void AddChild(ImportChangeProduct child)
	{
		this.Children.Add(child);
		child.Sort = this.Children.Count - 1;
		child.icpParent = this;
		if (child.ItemID != 0)
		{
			qtProduct pOld = Global.ProductList.GetByID(child.ItemID);
			if(pOld == null)
				throw new Exception($"Product with ID {child.ItemID} was not found during import. Please check that this is a recent export.{Environment.NewLine}Change the ID column to 0 (zero) or blank to make a new product instead.");
			qtProduct pParent = Global.ProductList.GetByID(this.ItemID);
			if (pOld.Parent != pParent)
				child.AddChange("Parent", "Parent", this.ItemID.ToString(), ImportChangeItem.ImportChangeType.ParentChanged);

		}
	}

	/// <summary>
	/// Depth-first and destructive: it removes children that report false. It loops over a copy,
	/// because removing from Children while enumerating it directly would throw. A node survives if
	/// it has its own changes, is new (ID 0), or keeps at least one child.
	/// </summary>
	public bool MustInclude()
	{
		bool hasTrue = false;
		foreach (ImportChangeProduct icp in this.Children.ToArray())
		{
			if (icp.MustInclude()) hasTrue = true;
			else Children.Remove(icp);
		}
		return ((ChangeItems.Count > 0) || (ItemID == 0) || hasTrue); //prune obsolete branches
	}


	internal void ValidateType(int workingLevel)
	{
		ImportChangeItem ici;
		// SingleOrDefault throws if more than one Type change is present.
		if ((ici = ChangeItems.SingleOrDefault(ci => ci.PropertyName == nameof(qtProduct.Type))) != null)
		{
			// Level 1 may only be Product, and deeper levels may not be Product.
			if (ici.Value == nameof(ProductType.Product) && workingLevel > 1) throw new Exception(String.Format("Product \"{0}\" cannot have a 'Product' type as a child product (level greater than 1)", ProductName));
			if (ici.Value != nameof(ProductType.Product) && workingLevel == 1) throw new Exception(String.Format("Product \"{0}\" cannot have a '{1}' type as a main product (level equal to 1). Level 1 products can only have product type \"Product\"", ProductName, ici.Value));
		}
	}

	/// <summary>
	/// Only simple-valued properties (primitive, enum or string) are keyed here by exact name. A
	/// change whose PropertyName is missing from this map, other than ProductStyle, is skipped
	/// silently.
	/// </summary>
	static readonly Dictionary<string, PropertyInfo> _Properties = typeof(qtProduct).GetProperties()
		.Where(p => p.CanRead || p.CanWrite)
		.Where(p => p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(string))
		.ToArray()
		.ToDictionary((prop) => prop.Name);

	/// <summary>
	/// Reached only from the default branch below, so a name here takes effect only if it is also a
	/// key in _Properties. The Level entry deliberately does nothing.
	/// </summary>
	static readonly Dictionary<string, Action<qtProduct, object>> _PropertyHeaderRemapping = new()
	{
		{ nameof(ProductColumn.ProductNumber),  (p, v) => p.idProduct      = v.SafeTo<int>()},
		{ nameof(ProductColumn.Name),           (p, v) => p.ProductName    = v.SafeTo<string>()},
		{ nameof(ProductColumn.Level),          (p, v) => { }},
		{ nameof(ProductColumn.FixedUnitCount), (p, v) => p.NoModifyUnits  = v.SafeTo<bool>()}
	};

	/// <summary>
	/// pSource is passed by ref because a Type change swaps in a new instance, and the caller must
	/// see it. Changes are applied in list order, so any items after a Type change land on the new
	/// instance.
	/// </summary>
	internal bool ChangeProduct(ref qtProduct pSource, qtPriceList priceList)
	{
		foreach (ImportChangeItem ici in ChangeItems)
		{
			PropertyInfo pi;
			// The style is resolved through the package by name rather than converted from text
			// like the other values.
			if (ici.PropertyName == nameof(qtProduct.ProductStyle))
			{
				var style = GetProductStyleByName(ici.Value, pSource.ProductName);
				if (style != null)
					pSource.ProductStyle = style;
				continue;
			}
			else if (_Properties.TryGetValue(ici.PropertyName, out pi))
			{
				switch (pi.Name)
				{
					case nameof(qtProduct.Type):
						//this is the method we want to use here - it prodces an entirely new navigatable copy of the product, but preserving the ID. 
						pi.SetValue(pSource, ici.Value.ToEnum(ProductType.Product));
						// The clone replaces the old product in its parent. Reassigning pSource
						// makes the remaining items and the children loop work on the new object.
						var newSource = pSource.CloneAsNewType(pSource.Type);
						pSource.ReplaceInParentWith(newSource);
						pSource = newSource;
						break;

					// Each price case fetches this product's entry in the given price list (second
					// argument true). It then writes the same parsed number to both that entry and
					// the product's own field.
					case nameof(qtProduct.BasePrice):
						pSource.PriceListPrice = priceList.PriceForProduct(pSource, true); pSource.PriceListPrice.CostPrice = ici.Value.SafeToDouble(); pSource.BasePrice = ici.Value.SafeToDouble();
						break;
					case nameof(qtProduct.Monthly):
						pSource.PriceListPrice = priceList.PriceForProduct(pSource, true); pSource.PriceListPrice.Monthly = ici.Value.SafeToDouble(); pSource.Monthly = ici.Value.SafeToDouble();
						break;
					case nameof(qtProduct.OnceOff):
						pSource.PriceListPrice = priceList.PriceForProduct(pSource, true); pSource.PriceListPrice.OnceOff = ici.Value.SafeToDouble(); pSource.OnceOff = ici.Value.SafeToDouble();
						break;
					case nameof(qtProduct.SourceCost):
						pSource.PriceListPrice = priceList.PriceForProduct(pSource, true); pSource.PriceListPrice.SourceCost = ici.Value.SafeToDouble(); pSource.SourceCost = ici.Value.SafeToDouble();
						break;
					case nameof(qtProduct.OnceOffCost):
						pSource.PriceListPrice = priceList.PriceForProduct(pSource, true); pSource.PriceListPrice.OnceOffCost = ici.Value.SafeToDouble(); pSource.OnceOffCost = ici.Value.SafeToDouble();
						break;
					case nameof(qtProduct.MonthlyCost):
						pSource.PriceListPrice = priceList.PriceForProduct(pSource, true); pSource.PriceListPrice.MonthlyCost = ici.Value.SafeToDouble(); pSource.MonthlyCost = ici.Value.SafeToDouble();
						break;
					case nameof(qtProduct.RetailPrice):
						pSource.PriceListPrice = priceList.PriceForProduct(pSource, true); pSource.PriceListPrice.RetailPrice = ici.Value.SafeToDouble(); pSource.RetailPrice = ici.Value.SafeToDouble();
						break;
					case nameof(qtProduct.OnceOffRetail):
						pSource.PriceListPrice = priceList.PriceForProduct(pSource, true); pSource.PriceListPrice.OnceOffRetail = ici.Value.SafeToDouble(); pSource.OnceOffRetail = ici.Value.SafeToDouble();
						break;
					case nameof(qtProduct.MonthlyRetail):
						pSource.PriceListPrice = priceList.PriceForProduct(pSource, true); pSource.PriceListPrice.MonthlyRetail = ici.Value.SafeToDouble(); pSource.MonthlyRetail = ici.Value.SafeToDouble();
						break;
					case nameof(qtProduct.PriceDisabled):
						// Disabled is stored only on the price-list entry, not on the product.
						pSource.PriceListPrice = priceList.PriceForProduct(pSource, true); pSource.PriceListPrice.Disabled = ici.Value.SafeTo<bool>();
						break;
					default:
						if (_PropertyHeaderRemapping.ContainsKey(ici.PropertyName))
							_PropertyHeaderRemapping[ici.PropertyName](pSource, ici.Value);
						else
						{
							// Any other property is converted from text to its declared type and
							// set by reflection.
							var val = ici.Value.SafeCultureConvertToType(pi.PropertyType);
							pi.SetValue(pSource, val);
						}
						break;
				}
			}

		}
		bool bSuccess = true;
		foreach (ImportChangeProduct icp in this.Children)
		{
			// An ID of 0, or one not found in the product list, is treated as a new product.
			qtProduct pChild = icp.ItemID != 0 ? Global.ProductList.GetByID(icp.ItemID) : null;
			if (pChild != null)
			{
				//This product exists already, but might report to a new parentID
				if (pChild.ParentID != pSource.idProduct)
				{
					//It's moving parent!
					pChild.Parent.RemoveChild(pChild);
					pSource.AddChild(pChild);
				}
				//Start changing the existing product.
				bSuccess = icp.ChangeProduct(ref pChild, priceList);
			}
			else
			{
				//It's a new product so it must report directly to the parent.
				qtProduct pNew = new();

				//Setup the blank Product price (HomePrice) for the current pricelist before dealing with any global settings - otherwise things don't update for the
				//new HomePrice in the calculation
				pNew.EnsurePriceListPrice();
				// Marked as belonging to the package and pointed at the current price list before
				// its own changes are applied.
				pNew.m_ProductOfPackage = true;
				pNew.CurrentPriceListChanged(priceList);

				//Start changing the new product.
				bSuccess = icp.ChangeProduct(ref pNew, priceList);

				//As we're adding a new product, make sure its price is setup and the price for the globals also.
				pNew.CurrentPriceListChanged(priceList);
				pNew.EnsurePriceListPrice();
				// A new product joins the tree only if applying its subtree succeeded.
				if (bSuccess)
				{
					//Now add the new product to the existing tree.
					pSource.AddChild(pNew);
				}
			}
			// Stops at the first failing child, and later siblings are left unprocessed.
			if (!bSuccess) { break; }
		}
		return bSuccess;
	}
}
