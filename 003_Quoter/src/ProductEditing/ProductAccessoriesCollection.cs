using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace Quoter.ProductEditing
{
    /// <summary>
    /// Flat list of every descendant of Parent in depth-first order, so list position matches the
    /// hierarchy shown on screen; Parent itself is never in the list.
    /// </summary>
    public class ProductAccessoriesCollection : ObservableCollection<qtProduct>
    {
        private qtProduct _parent;
        public qtProduct Parent
        {
            get { return _parent; }
            set
            {
                // Setting Parent rebuilds the list from scratch; a null parent leaves it empty.
                _parent = value;
                InitialPopulateFromParent();
            }
        }

        private void InitialPopulateFromParent()
        {
            this.Clear();
            if (_parent != null)
            {
                foreach (qtProduct I in Traverse(Parent))
                    Add(I);
            }
        }

        /// <summary>
        /// Rearranges items to match the order of the product hierarchy
        /// </summary>
        internal void RearrangeItems()
        {
            //
            // ListView displays items based on the indexes in this observableCollection
            // Therefore we need to rearrange this collection to ensure it is setup correctly
            // for display in the listview
            //

            int visualOrder = 0;
            // Traverse is lazy, so each pass below walks the hierarchy again and sees its current
            // state.
            var traversedList = Traverse(_parent);

            // Items that left the hierarchy are removed first, and new ones appended, so the move
            // pass below finds every traversed item present.
            foreach (var item in this.Except(traversedList).ToList())
                Remove(item);

            foreach (var item in traversedList.Except(this).ToList())
                Add(item);

            foreach (var item in traversedList)
            {
                // no need to move if not required - prevents triggering collection changed event unnecessarily
                // but otherwise, move where needed
                if (IndexOf(item) != visualOrder)
                    Move(IndexOf(item), visualOrder);
                ++visualOrder;
            }

            // Also ensure that Children of parent are sorted in the correct display order
            Parent.SetChildSort();
        }

        //
        //  Depth-first traversal of the product hierarchy
        //

        private IEnumerable<qtProduct> Traverse(qtProduct root)
        {
            var stack = new Stack<qtProduct>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var current = stack.Pop();
                // The root is pushed only to seed the walk and is skipped, so the list holds
                // descendants only.
                if (current != root)
                    yield return current;
                // Children are pushed in reverse so the first child is popped first, keeping
                // siblings in their display order.
                foreach (var child in current.Children.Reverse())
                    stack.Push(child);
            }
        }

        //
        //  Code related to left, right, up, down buttons for
        //  reordering of system structures in list
        //

        /// <summary>
        /// Move item up
        /// </summary>
        public void MoveUp(qtProduct item, bool deferUpdate = false)
        {
            // Only reorders among siblings; the first child stays put, and the list is rebuilt
            // unless the caller defers it.
            int iIndex = item.Parent.Children.IndexOf(item);
            if (iIndex > 0)
                item.Parent.Children.Move(iIndex, iIndex - 1);

            if (!deferUpdate)
                RearrangeItems();
        }

        /// <summary>
        /// Move item down
        /// </summary>
        public void MoveDown(qtProduct item, bool deferUpdate = false)
        {
            int iIndex = item.Parent.Children.IndexOf(item);
            // The last child stays put.
            if (iIndex < item.Parent.Children.Count - 1)
                item.Parent.Children.Move(iIndex, iIndex + 1);

            if (!deferUpdate)
                RearrangeItems();
        }

        /// <summary>
        /// Move item to right (i.e. make it a child of first product above it)
        /// </summary>
        public void MoveRight(qtProduct item, bool deferUpdate = false)
        {
            // The first row has no product above it to become its new parent.
            if (IndexOf(item) == 0)
                return;

            int index = IndexOf(item);
            int newParent = item.ParentCount + 1;
            qtProduct newParentCandidate = this[index - 1];

            // traverse upwards through hierarchy, looking for acceptable parent
            while (newParentCandidate.ParentCount >= newParent)
                newParentCandidate = newParentCandidate.Parent;

            // A first child has no sibling above it to move under, so it stays where it is.
            if (newParentCandidate == item.Parent)
                return;

            // Detach before attach so the item never has two parents.
            item.Parent.RemoveChild(item);
            newParentCandidate.AddChild(item);

            if (!deferUpdate)
                RearrangeItems();
        }

        /// <summary>
        /// Move item to left (i.e. make child of a parent, grandparent above it)
        /// </summary>
        public void MoveLeft(qtProduct item, bool deferUpdate = false)
        {
            // implicit check ensures ok to move left
            if (IndexOf(item) == 0 || item.ParentCount == 1)
                return;

            int index = IndexOf(item);
            int newParentCount = item.ParentCount - 1;
            qtProduct newParent = this[index - 1];
            qtProduct topProduct = newParent;
            qtProduct currentTopProduct = topProduct;

            // we default to top item on this list unless we can find another item further up the hierarchy
            while (newParent.ParentCount >= newParentCount)
            {
                newParent = newParent.Parent;

                if (newParent.ParentCount == newParentCount)
                    currentTopProduct = newParent;
            }
            item.Parent.RemoveChild(item);
            newParent.AddChild(item);

            // reposition item to be immediately after old parent in the new parent
            // so that it feels like it just moved to the left
            newParent.Children.Move(newParent.Children.IndexOf(item), newParent.Children.IndexOf(currentTopProduct) + 1);

            if (!deferUpdate)
                RearrangeItems();
        }
    }
}
