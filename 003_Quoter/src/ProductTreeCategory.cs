/*
 * A category node. Expanding it marks its direct leaf children expanded but leaves nested
 * categories alone.
 */
using System;
using System.Linq;
using System.Windows;

namespace Quoter
{
    public class ProductTreeCategory : ProductListTreeItemViewModel
    {
        internal ProductTreeCategory(String s) : base(s) {}

        internal void MarkChildLeavesAsExpanded()
        {
            foreach (var item in Children.Where(c => c is ProductTreeLeaf))
            {
				item.IsExpanded = true;		
            }
        }

    }
}
