/*
 * Hosts the organisation-chart diagram and lets the user rearrange it by drag and drop. The
 * constructor takes the view model from the dock panel's resources. It lays out the diagram again
 * whenever the graph source changes, and once on the first size change. Dragging an existing shape
 * carries its node under "DragData", and dragging a toolbar item carries it under
 * "NewItemDragData". OnDrop tells the two apart: it either moves the existing node under the shape
 * it lands on, or adds a clone of the toolbar item there. Each layout first copies the graph
 * source's current roots into the layout settings, so the tree layout starts from the right
 * shapes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Diagrams;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls;
using System.Windows.Input;
using Quoter.Extensions;
using System.Linq;
using Telerik.Windows.Diagrams.Core;


namespace Quoter.CompanyAdmin.OrgChart
{
    public partial class OrgChartControl : UserControl
    {
        /// <summary>
        /// Stays null in design mode because the constructor returns before reading it; every
        /// handler below assumes it is set.
        /// </summary>
        private OrgChartViewModel _viewmodel;
        internal OrgChartViewModel ViewModel => _viewmodel;

        public OrgChartControl()
        {
            InitializeComponent();

            // Returning here skips the view model lookup and all handler wiring, so the designer
            // shows only the XAML.
            if (this.InDesignMode())
                return;
            // The 'as' cast yields null if the resource has another type, and the subscription on
            // the next line would then throw.
            _viewmodel = rootDockPanel.Resources["ViewModel"] as OrgChartViewModel;
            _viewmodel.GraphSourceChange += OnDiagramChange;

            this.SizeChanged += OnSizeChanged;
            AddDragDropStuff();
            AddDragDropStuffForToolbar();
        }

        /// <summary>
        /// Runs once, because the handler detaches itself after the first layout; later resizes do
        /// not re-layout or re-fit the diagram.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs args)
        {
            LayoutDiagram(true);
            this.SizeChanged -= OnSizeChanged;
        }

        private void OnDiagramChange(object sender, EventArgs args)
        {
            LayoutDiagram(true);
        }

        private void AddDragDropStuff()
        {
            DragDropManager.AddDragInitializeHandler(diagram, OnDragInitialize);
            DragDropManager.AddGiveFeedbackHandler(diagram, OnGiveFeedback);
            DragDropManager.AddDragDropCompletedHandler(diagram, OnDragCompleted);
            DragDropManager.AddDropHandler(diagram, OnDrop);
        }

        private void AddDragDropStuffForToolbar()
        {
            DragDropManager.AddDragInitializeHandler(shapeToolbar, OnShapeToolbarDragInitialize);
            DragDropManager.AddGiveFeedbackHandler(shapeToolbar, OnGiveFeedback);
        }

        /// <summary>
        /// Starts a drag from the shape toolbar list box. The payload carries the list's selected
        /// item itself, and OnDrop clones it, so the toolbar item stays unchanged.
        /// </summary>
        private void OnShapeToolbarDragInitialize(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
            ListBox listBox = args.OriginalSource as ListBox;
            object newNode = listBox.SelectedItem;
            payload.SetData("NewItemDragData", newNode);

            args.Data = payload;

            // The drag visual reuses the implicit DataTemplate for the item's runtime type, looked
            // up from the dock panel upward; FindResource throws if no such template exists.
            DataTemplate template = this.rootDockPanel.FindResource(new DataTemplateKey(newNode.GetType())) as DataTemplate;

            args.DragVisual = new ContentControl()
            {
                Content = newNode,
                ContentTemplate = template
            };
        }

        private void OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            var element = args.OriginalSource as FrameworkElement;
            var node = element.DataContext;

            // The two fixed roots cannot be dragged: returning before Data is set leaves the drag
            // without a payload, so there is nothing to drop.
            if (node == this._viewmodel.DisorganizedRoot || node == this._viewmodel.CompanyRoot)
                return;

            args.AllowedEffects = DragDropEffects.All;

            IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData("DragData", node); // store the DataContext of the dragged object
            args.Data = payload;

            DataTemplate template = this.rootDockPanel.FindResource(new DataTemplateKey(node.GetType())) as DataTemplate;

            args.DragVisual = new ContentControl()
            {
                Content = node,
                ContentTemplate = template
            };
        }

        /// <summary>
        /// Shared by the diagram and the toolbar. Marking the event handled keeps the arrow cursor
        /// for the whole drag instead of the usual drag-effect cursors.
        /// </summary>
        private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs args)
        {
            args.SetCursor(Cursors.Arrow);
            args.Handled = true;
        }

        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            // An existing node is looked for first. Only when "DragData" is absent is the toolbar
            // key tried, and a payload with neither key is ignored.
            bool isNew = false;
            OrgChartNodeBase oNode = ((System.Windows.DataObject)args.Data).GetData("DragData") as OrgChartNodeBase;
            if (oNode == null)
            {
                oNode = ((System.Windows.DataObject)args.Data).GetData("NewItemDragData") as OrgChartNodeBase;
                if (oNode != null)
                    isNew = true;
                else
                    return;
            }


            // The pointer position is turned into diagram coordinates so it can be compared with
            // each shape's ActualBounds, which are in diagram space.
            var p = args.GetPosition(diagram);
            p = diagram.GetTransformedPoint(p);
            foreach (Telerik.Windows.Diagrams.Core.IShape item in diagram.Shapes)
            {
                // Only the first shape whose bounds contain the point is used; the break below
                // ends the search there.
                if (item.ActualBounds.Contains(p))
                {
                    var graphSource = _viewmodel.GraphSource;
                    var nodeBase = item.Content as OrgChartNodeBase;
                    // Dropping node A on itself, or on any node below A, is skipped by
                    // ContainsChild, because placing A under its own descendant would form a
                    // cycle.
                    if (!isNew)
                    {
                        // Dropped on another node.

                        // Check it is not dropping over a child node
                        if (!oNode.ContainsChild(nodeBase))
                        {
                            // Get the node's parent. Remove it from parents children
                            var linkToRemove = graphSource.Links.SingleOrDefault(l => l.Target == oNode);
                            // The current parent is found through the single link that targets the
                            // node. SingleOrDefault throws if several links target it, and a root
                            // node has none.
                            if (linkToRemove != null)
                            {
                                (linkToRemove.Source as OrgChartNodeBase).Children.Remove(oNode);
                            }

                            // Add the node to the dropped calls children
                            nodeBase.AddChild(oNode);

                            // Add the link from the new parent node to the child
                            OrgChartLink link = new OrgChartLink()
                            {
                                Source = nodeBase,
                                Target = oNode
                            };
                            // The old link is removed after the child lists are updated. When the
                            // node had no parent, this removes null, which leaves the collection
                            // unchanged.
                            graphSource.RemoveLink(linkToRemove as OrgChartLink);
                            graphSource.AddLink(link);

                            // RemoveLink and AddLink raise no DataChanged, so after a move the
                            // layout has to be redone here.
                            LayoutDiagram(true);
                        }
                    }
                    else
                    {
                        // It is a new node being dropped, make a copy of it
                        OrgChartNodeBase newNodeCopy = oNode.Clone() as OrgChartNodeBase;

                        // Reset some properties that make sense
                        if (newNodeCopy is OrgChartNodeDivision)
                            (newNodeCopy as OrgChartNodeDivision).Description = String.Empty;

                        // AddItemWithParent records the node, its link and the parent's child
                        // entry, and raises DataChanged unless updates are suppressed.
                        graphSource.AddItemWithParent(newNodeCopy, nodeBase);
                    }

                    break;
                }
            }

            // Set even when no shape was hit, so a drop on empty canvas simply does nothing.
            args.Handled = true;
        }

        public void OnDragCompleted(object sender,
            DragDropCompletedEventArgs args)
        {
        }

        /// <summary>
        /// Positions the shapes using the view model's layout type and settings. When bMustAutoFit
        /// is set, the view is then fitted to the shapes with a 10-unit margin.
        /// </summary>
        private void LayoutDiagram(bool bMustAutoFit)
        {
            SetLayoutRoots();
            diagram.Layout(_viewmodel.LayoutType, _viewmodel.LayoutSettings);


            if (bMustAutoFit)
            {
                diagram.AutoFit(new Thickness(10), false);
            }
        }


        private void SetLayoutRoots()
        {
            // Updates the LayoutSettings Roots collection to contain the current Roots
            _viewmodel.LayoutSettings.Roots.Clear();
            // Roots are the nodes no link targets. Each root is mapped to its shape container, so
            // the layout starts a tree at every parentless node.
            foreach (var item in _viewmodel.GraphSource.Roots)
            {
                RadDiagramShapeBase shape = diagram.ContainerGenerator.ContainerFromItem(item) as RadDiagramShapeBase;
                _viewmodel.LayoutSettings.Roots.Add(shape);
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The chart is downloaded again every time the control becomes visible, not only the
            // first time.
            if ((bool)e.NewValue)
            {
                _viewmodel.DownloadOrgChart();
            }
        }

        /// <summary>
        /// Makes the clicked node the control's DataContext, so bindings on the control switch to
        /// that node. Clicks on elements that carry no node leave the DataContext unchanged.
        /// </summary>
        private void DataContext_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OrgChartNodeBase oNode = sender.GetDataContextObject<OrgChartNodeBase>();
            if (oNode != null)
            {
                DataContext = oNode;
            }
        }

    }

}
