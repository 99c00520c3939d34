/*
 * Keeps an observable list of top-level products together with a dictionary from idProduct to
 * product. The dictionary also indexes every descendant reached through Children. Each overridden
 * insert, remove, replace and clear updates the dictionary after the base collection changes.
 * GetByID answers from the dictionary and returns null for unknown ids.
 */
using System.Collections.Generic;
using System.Linq;

namespace Quoter
{
    public class qtProductList : System.Collections.ObjectModel.ObservableCollection<qtProduct>
    {
        private Dictionary<int, qtProduct> m_map = new Dictionary<int, qtProduct>();

        //---------------------------------------------------------------------------		
        protected override void ClearItems()
        {
            base.ClearItems();
            m_map.Clear();
        }

        //---------------------------------------------------------------------------		
        protected override void InsertItem(int index, qtProduct item)
        {
            base.InsertItem(index, item);
            // A later product with the same id overwrites the earlier map entry. Children are
            // indexed as they are at this moment, so children added to a product afterwards are
            // not found by GetByID.
            m_map[item.idProduct] = item;
            AddChildren(item);
        }

        //---------------------------------------------------------------------------		
        protected override void RemoveItem(int index)
        {
            // Read before base.RemoveItem so that its id and its descendants can still be removed
            // from the map.
            qtProduct removed = base[index];
            base.RemoveItem(index);
            m_map.Remove(removed.idProduct);
            RemoveChildren(removed);
        }

        //---------------------------------------------------------------------------		
        protected override void SetItem(int index, qtProduct item)
        {
            // The replaced product and its children are dropped from the map before the new item is indexed.
            qtProduct replaced = base[index];
            base.SetItem(index, item);
            m_map.Remove(replaced.idProduct);
            RemoveChildren(replaced);
            m_map[item.idProduct] = item;
            AddChildren(item);
        }

        //---------------------------------------------------------------------------
        internal qtProduct GetByID(int id)
        {
            qtProduct result = null;
            m_map.TryGetValue(id, out result);
            return result;
        }

        //---------------------------------------------------------------------------
        private void AddChildren(qtProduct item)
        {
            foreach (qtProduct child in item.Children)
            {
                m_map[child.idProduct] = child;
                AddChildren(child);
            }
        }

        //---------------------------------------------------------------------------
        private void RemoveChildren(qtProduct item)
        {
            foreach (qtProduct child in item.Children)
            {
                m_map.Remove(child.idProduct);
                RemoveChildren(child);
            }
        }

        /// <summary>
        /// Counts only items directly in the list, not the descendants held in the map.
        /// </summary>
        internal int CountDirtyProducts()
        {
            return this.Count(p => p.IsDirty);
        }
    }
}
