/*
 * A tree node view model with a name, a lazily created child list, a visibility and an expanded
 * flag. Setting IsExpanded to false collapses every direct child. Each child's own setter then
 * collapses its children, so the whole subtree folds. Setting it to true on a ProductTreeCategory
 * expands that category's direct leaf children. ExpandedProducts walks the subtree and yields the
 * product of each expanded leaf; the tree master uses this to restore expansion after a rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;

namespace Quoter
{
    public class ProductListTreeItemViewModel : ViewModel
    {
        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        private String m_Name;
        private List<ProductListTreeItemViewModel> m_Children;
        private Visibility m_VisSetting = Visibility.Visible;
        private bool _IsExpanded = false;

        internal ProductListTreeItemViewModel(String n)
		{
			Name = n;
		}
        
        public String Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// The list is created on first read, so callers can add children without a null check
        /// unless null is assigned through the setter.
        /// </summary>
        public List<ProductListTreeItemViewModel> Children
        {
            get
            {
                if (m_Children == null)
                    m_Children = new List<ProductListTreeItemViewModel>();
                return m_Children;
            }
            set
            {
                m_Children = value;
                OnPropertyChanged("Children");
            }
        }

        /// <summary>
        /// VisSetting is written by the tree master's Filter to hide nodes that don't match.
        /// </summary>
        public Visibility VisSetting { get => m_VisSetting; set => this.SetValue(ref m_VisSetting, value); }

        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set
            {
                this.SetValue(ref _IsExpanded, value);

                // Collapsing recurses through the child setters. Expanding only reaches leaves
                // directly under a category, not nested categories.
                if (!value) CollapseChildren();
                else if (this is ProductTreeCategory) ((ProductTreeCategory)this).MarkChildLeavesAsExpanded();
            }
        }

        /// <summary>
        /// True if any descendant at any depth is expanded, checked depth-first and stopping at the
        /// first hit.
        /// </summary>
        internal bool AnyExpandedChildren()
        {
            return Children.Any(c => c.IsExpanded || c.AnyExpandedChildren());
        }

        internal void CollapseChildren()
        {
            foreach (var child in Children)
            {
                child.IsExpanded = false;
            }
        }

        /// <summary>
        /// A lazy pre-order walk: this node's product comes first if it is an expanded leaf, then
        /// each child's results in list order.
        /// </summary>
        internal IEnumerable<qtProduct> ExpandedProducts()
        {
            if (IsExpanded && this is ProductTreeLeaf)
            {
                yield return ((ProductTreeLeaf)this).Product;
            }
            //then iterate our children
            foreach (var child in Children)
            {
                foreach (var p in child.ExpandedProducts())
                {
                    yield return p;
                }
            }
        }
    }
}
