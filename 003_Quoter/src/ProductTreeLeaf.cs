/*
 * A tree leaf wrapping one qtProduct. It exposes that product's dirty flag and raises the related
 * property changes when the product is replaced.
 */
using System;
using System.Windows;

namespace Quoter
{
    public class ProductTreeLeaf : ProductListTreeItemViewModel
    {
        private qtProduct m_Product;

        public bool IsDirty
        {
            // Reads the product's flag on each access and reports false when no product is set.
            get => m_Product?.IsDirty ?? false;
        }

        internal ProductTreeLeaf(String s) : base (s) {}

        public qtProduct Product
        {
            get { return m_Product; }
            set
            {
                m_Product = value;
                OnPropertyChanged("Product");
                // IsDirty depends on the product, so it is raised together with Product when a new
                // one is assigned.
                RaisePropertyChanged("IsDirty");
            }
        }
    }
}
