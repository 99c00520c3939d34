/*
 * Builds and maintains the product category tree from Global.ProductList. Each product's category
 * path is split on '/', and one node is created per path prefix. A dictionary keyed by the
 * cumulative path reuses nodes, and the product becomes a leaf under the deepest node. A rebuild
 * first records which products were expanded, then clears everything and re-expands those leaves
 * and their ancestors. Children are then sorted recursively by SortMode, and the roots are sorted
 * by name. Filter walks the same tree bottom-up, setting VisSetting on each node. A category stays
 * visible only when some leaf beneath it matches and is not hidden as discontinued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quoter.Extensions;
using System.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;

using LazyCache;

namespace Quoter
{
    public class ProductListTreeMaster : ViewModel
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
        /// Keys are full paths such as "A/B", so a segment name reused under different parents gets
        /// separate nodes. The empty key holds the node for products with no category.
        /// </summary>
        Dictionary<String, ProductListTreeItemViewModel> _dictCategories = new Dictionary<String, ProductListTreeItemViewModel>();

        ObservableCollection<ProductListTreeItemViewModel> m_Children = new ObservableCollection<ProductListTreeItemViewModel>();

        internal ProductTreeSortMode SortMode { get; set; }

        public ObservableCollection<ProductListTreeItemViewModel> Children
        {
            get { return m_Children; }
            set
            {
                m_Children = value;
                OnPropertyChanged("Children");
            }
        }

        /// <summary>
        /// Set during LoadCategoryTree to the leaf built for the product passed as ensureVisible.
        /// </summary>
        public ProductTreeLeaf EnsureVisible { get; set; }

        /// <summary>
        /// The tree is built immediately, so a new instance already reflects Global.ProductList
        /// sorted by the given mode.
        /// </summary>
        internal ProductListTreeMaster(ProductTreeSortMode sortMode = ProductTreeSortMode.PriceAscending)
        {
            SortMode = sortMode;
            LoadCategoryTree();
        }

		/// <summary>
		/// Flattens ExpandedProducts over every root node in order.
		/// </summary>
		private IEnumerable<qtProduct> AllExpandedProducts()
		{
			foreach (var item in Children) {
				foreach( var p in item.ExpandedProducts()){
					yield return p;
				}
			}
		}
        
        /// <summary>
        /// Rebuilds the whole tree. Existing nodes are discarded and replaced, and only product
        /// expansion state carries over.
        /// </summary>
        internal void LoadCategoryTree(qtProduct ensureVisible = null)
        {
            // preserve the expanded products if any so we can restore that state later
            var expandedProducts = AllExpandedProducts().ToList();

            // Expansion must be captured before this point, since clearing drops the old nodes
            // that hold it.
            Children.Clear();
            _dictCategories.Clear();
            var separator = new Char[] { '/' };
            foreach (var product in Global.ProductList)
            {
                //Note :- Product.TreeCategory holds the category which is assigned inside product form.
                // We are using the 'product.TreeCategory' instead of 'product.Category' for creating the node in treeview.
                string category = string.IsNullOrEmpty(product.TreeCategory) ? product.Category : product.TreeCategory;
                // TreeCategory takes precedence when non-empty, otherwise Category is used. A null
                // result becomes an empty string so the Split below never sees null.
                category = (category ?? string.Empty).Trim();

				//if it comes from another category, make that the outermost category
				if (!string.IsNullOrEmpty(product.FromSubscription)) category = category.Insert(0, product.FromSubscription + "/");

                // Empty segments are dropped. For example, category "A//B/" with FromSubscription
                // "S" becomes "S/A//B/" and splits to S, A, B.
                var categorySegments = category.Split(separator, StringSplitOptions.RemoveEmptyEntries);

                var categoryName = string.Empty;
                var categories = new List<ProductListTreeItemViewModel>();
                ProductListTreeItemViewModel treeItem = null;
                foreach (var segment in categorySegments)
                {
                    // categoryName grows as the loop goes: "S", then "S/A", then "S/A/B", and each
                    // value is a dictionary key.
                    categoryName += segment;
                    if (_dictCategories.ContainsKey(categoryName))
                    {
                        treeItem = _dictCategories[categoryName];
                        categories.Add(treeItem);
                    }
					else if (!string.IsNullOrEmpty(product.FromSubscription) && product.FromSubscription == segment)
					{
						//load a whole subscription in and don't expand it
						var subscriptionItem = new ProductTreeSubscription(segment);
						// The first time the segment equals the product's subscription, a
						// subscription node is created, registered under its path and added at the
						// root. Later products from the same subscription find it in the
						// dictionary.
						treeItem = subscriptionItem;
						categories.Add(treeItem);
						_dictCategories[categoryName] = subscriptionItem;
						Children.Add(subscriptionItem);
					}
                    else
                    {
                        // A new category is attached under the previous segment's node, or at the
                        // root when this is the first segment.
                        var productTreeCategory = new ProductTreeCategory(segment);
                        categories.Add(productTreeCategory);
                        _dictCategories[categoryName] = productTreeCategory;
                        if (treeItem != null)
                        {
                            treeItem.Children.Add(productTreeCategory);
                        }
                        else{
                           Children.Add(productTreeCategory);
                        }
                        treeItem = productTreeCategory;                        
                    }
                    // The separator is appended after each segment so the next key is qualified by
                    // its parent path.
                    categoryName += "/";
                }
                // No segments at all (empty category, or only slashes) puts the product under a
                // shared root category named "".
                if (treeItem == null)
                {
                    if (!_dictCategories.ContainsKey(""))
                    {
                        treeItem = new ProductTreeCategory("");
                        _dictCategories[""] = treeItem;
                        Children.Add(treeItem);
                    }
                    else
                    {
                        treeItem = _dictCategories[""];
                    }
                }

                var productLeaf = new ProductTreeLeaf(product.ProductName) { Product = product };
                // The leaf goes under the deepest node of its path, or under the "" category.
                treeItem.Children.Add(productLeaf);

                if (product == ensureVisible)
                    EnsureVisible = productLeaf;

                // if this was expanded before, mark it and the parent as expanded
                if (expandedProducts.Contains(product))
                {
                    // Restores expansion for the leaf, its category and every node on its path.
                    // Expanding a category also expands the leaves already added to it at that
                    // moment.
                    productLeaf.IsExpanded = true;
                    treeItem.IsExpanded = true;
                    foreach (var parent in categories)
                        parent.IsExpanded = true;
                }
                
            }

            // Sorting waits until every product is placed, so each list is sorted once with all
            // its members.
            foreach (var item in Children)
            {
                SortChildren(item);
            }

            // Root nodes are ordered only by name, ascending; SortMode does not apply to them.
            Children.Sort(item => item.Name, MyExtensions.OrderByDirection.Ascending);
        }

      
		/// <summary>
		/// Sorts depth-first: each child's subtree is sorted, then this node's own child list.
		/// </summary>
		void SortChildren(ProductListTreeItemViewModel item)
        {
            foreach (var child in item.Children)
            {
                SortChildren(child);
            }
            item.Children.Sort(CompareTreeItems);
        }

        /// <summary>
        /// Only a pair of leaves uses the SortMode rules. Two categories, or a category and a leaf,
        /// compare by name with a culture-aware, case-sensitive String.Compare.
        /// </summary>
        internal int CompareTreeItems(ProductListTreeItemViewModel item1, ProductListTreeItemViewModel item2)
        {
            var leafItem1 = item1 as ProductTreeLeaf;
            ProductTreeLeaf leafItem2;
            if (leafItem1 != null && (leafItem2 = item2 as ProductTreeLeaf) != null)
            {
                return CompareTreeLeafItems(leafItem1, leafItem2);
            }

            return String.Compare(item1.Name, item2.Name);
        }

        /// <summary>
        /// The mode gives the primary order, with name as tie-break for price and custom modes;
        /// ties then fall to PartNumber and then ItemCode. In PriceAscending, prices 10 and 12
        /// order 10 first; equal prices compare names ignoring case.
        /// </summary>
        internal int CompareTreeLeafItems(ProductTreeLeaf item1, ProductTreeLeaf item2)
        {
            int retVal;
            switch (SortMode)
            {
                case ProductTreeSortMode.PriceDescending:
                    // The operands are swapped to reverse the price order; the name tie-break
                    // stays ascending.
                    retVal = item2.Product.BasePrice.CompareTo(item1.Product.BasePrice);
                    if (retVal == 0) retVal = CompareText(item1.Product.ProductName, item2.Product.ProductName);
                    break;
                case ProductTreeSortMode.AlphabeticallyAscending:
                    retVal = CompareText(item1.Product.ProductName, item2.Product.ProductName);
                    break;
                case ProductTreeSortMode.AlphabeticallyDescending:
                    retVal = CompareText(item2.Product.ProductName, item1.Product.ProductName);
                    break;
                case ProductTreeSortMode.CustomSortString:
                    retVal = CompareText(item1.Product.CustomSortString, item2.Product.CustomSortString);
                    if (retVal == 0) retVal = CompareText(item1.Product.ProductName, item2.Product.ProductName);
                    break;
                // Handles PriceAscending and any mode not listed above.
                default: // ascending as default                        
                    retVal = item1.Product.BasePrice.CompareTo(item2.Product.BasePrice);
                    if (retVal == 0) retVal = CompareText(item1.Product.ProductName, item2.Product.ProductName);
                    break;
            }
            if (retVal != 0) return retVal;

            // items with the same PartNumber and sort mode are products with multiple variations
            retVal = CompareText(item1.Product.PartNumber, item2.Product.PartNumber);
            if (retVal != 0) return retVal;

            return CompareText(item1.Product.ItemCode, item2.Product.ItemCode);
        }

        /// <summary>
        /// Null is compared as an empty string, so a null sorts with empty values, using current
        /// culture and ignoring case.
        /// </summary>
        private static int CompareText(string value1, string value2)
        {
            return String.Compare(value1 ?? string.Empty, value2 ?? string.Empty, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Called without an item, it filters each root, stores the result in that root's
        /// VisSetting and returns Visible. Called with an item, it returns whether that node should
        /// show; the caller stores the result.
        /// </summary>
        internal Visibility Filter(String sFilter, bool showDiscontinued, ProductListTreeItemViewModel item = null)
        {
            if (item == null)
            {
                foreach (var child in Children)
                {
                    child.VisSetting = Filter(sFilter, showDiscontinued, child);
                }
            }
            else
            {
                bool retval = false;
                foreach (var child in item.Children)
                {
                    var leaf = child as ProductTreeLeaf;
                    if (leaf != null)
                    {
                        bool oldRetVal = retval;
                        // bDiscontinued starts true and serves as the hide flag for this leaf; a
                        // match clears it.
                        bool bDiscontinued = true;
                        var product = leaf.Product;

						// Field values are lowercased before Contains but sFilter is not, so a
						// filter with capitals never matches here. A null or empty filter matches
						// every leaf.
						if ((string.IsNullOrEmpty(sFilter) || product.Category.SafeToString().ToLower().Contains(sFilter) || 
                            product.ProductName.SafeToString().ToLower().Contains(sFilter) || product.PartNumber.SafeToString().ToLower().Contains(sFilter) || product.ItemCode.SafeToString().ToLower().Contains(sFilter) || product.TreeCategory.SafeToString().ToLower().Contains(sFilter)) 
						                               || product.Description.SafeToString().ToLower().Contains(sFilter))
                        {
                            child.VisSetting = Visibility.Visible;
                            retval = true;
                            bDiscontinued = false;
                        }
						else if (product.Children != null)
						{
							// If the product itself doesn't match, the leaf still shows when any
							// of its child products matches; the search stops at the first.
							foreach(var featProd in product.Children)
							{
								if((string.IsNullOrEmpty(sFilter) || featProd.Category.SafeToString().ToLower().Contains(sFilter) || 
	                            featProd.ProductName.SafeToString().ToLower().Contains(sFilter) || featProd.PartNumber.SafeToString().ToLower().Contains(sFilter) || featProd.ItemCode.SafeToString().ToLower().Contains(sFilter) || featProd.TreeCategory.SafeToString().ToLower().Contains(sFilter)) 
								  || featProd.Description.SafeToString().ToLower().Contains(sFilter) )
								{
									child.VisSetting = Visibility.Visible;
		                            retval = true;
		                            bDiscontinued = false;
                                    break;
								}
							}
						}
						
                        // A product whose price-list price is disabled stays hidden unless
                        // showDiscontinued is set. retval is reset to its value before this leaf,
                        // so a hidden leaf can't make its parent visible.
                        if (product.PriceListPrice != null && product.PriceListPrice.Disabled && ! showDiscontinued)
                        {
                            bDiscontinued = true;
                            retval = oldRetVal;
                        }
                        // Only hidden leaves are written here; matched leaves were set to Visible
                        // above.
                        if (bDiscontinued == true)
                        {
                            child.VisSetting = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        // Non-leaf children are filtered recursively. A category with nothing
                        // visible beneath it, including an empty one, comes back Collapsed.
                        child.VisSetting = Filter(sFilter, showDiscontinued, child);
                        if (child.VisSetting == Visibility.Visible)
                        {
                            retval = true;
                        }
                    }
                }
                return (retval) ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

    }
}
