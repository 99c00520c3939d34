/*
 * Holds the nodes and the parent-to-child links that the diagram draws; roots are the nodes that
 * no link targets. Adding nodes or clearing raises DataChanged unless SuppressLayoutUpdate is on.
 * Turning suppression off raises it once, so a batch of adds needs only one layout. Adding or
 * removing a single link raises nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Diagrams.Core;

namespace Quoter.CompanyAdmin.OrgChart
{
    public class OrgChartGraphSource : IGraphSource
    {
        /// <summary>
        /// Raised with null arguments after adds and clears, and when suppression is lifted.
        /// </summary>
        internal System.EventHandler DataChanged;
        internal ObservableCollection<OrgChartNodeBase> InternalNodes { get; set; }
        internal ObservableCollection<OrgChartLink> InternalLinks { get; set; }

        public OrgChartGraphSource()
        {
            InternalLinks = new ObservableCollection<OrgChartLink>();
            InternalNodes = new ObservableCollection<OrgChartNodeBase>();
        }


        public IEnumerable Items
        {
            get { return InternalNodes; }
        }


        public IEnumerable<ILink> Links
        {
            get { return InternalLinks; }
        }


        /// <summary>
        /// Recomputed on every enumeration by scanning all links for each node. With links A→B and
        /// B→C, only A is yielded. A node added without any link also counts as a root.
        /// </summary>
        public IEnumerable<OrgChartNodeBase> Roots
        {
            get
            {
                foreach (var n in InternalNodes)
                {
                    if (InternalLinks.Count(o => o.Target == n) == 0)
                    {
                        yield return n;
                    }
                }
            }
        }


        private bool m_bSuppressLayoutUpdate;
        internal bool SuppressLayoutUpdate
        {
            get { return m_bSuppressLayoutUpdate; }
            set
            {
                // Setting the same value does nothing; only a change from true to false fires
                // DataChanged.
                if (m_bSuppressLayoutUpdate == value) return;
                m_bSuppressLayoutUpdate = value;
                if (DataChanged != null && !m_bSuppressLayoutUpdate)
                {
                    DataChanged(this, null);
                }
            }
        }


        internal void Clear()
        {
            InternalNodes.Clear();
            InternalLinks.Clear();
            if (DataChanged != null && !SuppressLayoutUpdate)
                DataChanged(this, null);
        }


        /// <summary>
        /// Adds the node and then, depth first, every descendant found through Children, with one
        /// link for each parent-child pair. Each recursive call raises DataChanged on its own
        /// unless suppressed, so a tree of five nodes fires it five times.
        /// </summary>
        internal void AddItem(OrgChartNodeBase item)
        {
            InternalNodes.Add(item);

            // Add any children
            foreach (var i in item.Children)
            {
                InternalLinks.Add(
                    new OrgChartLink()
                    {
                        Source = item,
                        Target = i
                    }
                );

                AddItem(i);
            }

            if (DataChanged != null && !SuppressLayoutUpdate)
                DataChanged(this, null);
        }


        internal void AddItemWithParent(OrgChartNodeBase item, OrgChartNodeBase parent)
        {
            InternalNodes.Add(item);

            InternalLinks.Add(
                new OrgChartLink()
                {
                    Source = parent,
                    Target = item
                }
            );

            // AddChild skips a child that is already listed, so the parent keeps a single entry
            // for the item.
            parent.AddChild(item);

            if (DataChanged != null && !SuppressLayoutUpdate)
                DataChanged(this, null);
        }


        internal void AddLink(OrgChartLink link)
        {
            // OrgChartLink does not override equality, so this check catches only the same link
            // instance, not a different link with the same ends.
            if (!InternalLinks.Contains(link))
                InternalLinks.Add(link);
        }


        internal void RemoveLink(OrgChartLink link)
        {
            InternalLinks.Remove(link);
        }


    }
}
