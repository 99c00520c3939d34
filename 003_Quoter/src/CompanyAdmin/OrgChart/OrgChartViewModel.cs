/*
 * Drives the org chart diagram: it owns an OrgChartGraphSource, forwards its DataChanged as
 * GraphSourceChange, and sets a horizontal mind-map tree layout. DownloadOrgChart asks the session
 * for the full company structure. When the completion event arrives, every user of the session's
 * company not yet in the graph is added under a Disorganized division root. The company root and
 * the Disorganized root are found by their Left and Right values, or created on demand.
 * RemoveDivision detaches an empty division from its parent, and BuildWebDataNode and
 * RecursiveAddNode convert between graph nodes and OrgChartNode trees, using NodeType 0 for users
 * and 1 for divisions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using DataObjects.Web;
using static Quoter.QuoteSession;

namespace Quoter.CompanyAdmin.OrgChart
{
    public partial class OrgChartViewModel : ViewModelBase
    {
        private OrgChartGraphSource m_GraphSource;
        /// <summary>
        /// Raised with the graph source's own arguments each time its DataChanged fires.
        /// </summary>
        internal EventHandler GraphSourceChange;

        public OrgChartGraphSource GraphSource
        {
            get
            {
                return m_GraphSource;
            }
            set
            {
                if (m_GraphSource != value)
                {
                    m_GraphSource = value;
                    OnPropertyChanged("GraphSource");
                }
            }
        }

        public OrgChartViewModel()
        {
            GraphSource = new OrgChartGraphSource();
            // Only the instance created here is hooked; the GraphSource setter does not move the
            // handler.
            GraphSource.DataChanged += OnGraphSourceChange;
            // The session outlives this window, so the handler DownloadOrgChart adds goes at logout.
            Global.EventAggregator.GetEvent<Quoter.Events.UserLogoutEvent>().Subscribe(() => Global.Session.GetFullCompanyStructureComplete -= Session_GetFullCompanyStructureComplete);
            LayoutType = LayoutType.Tree;
            LayoutSettings = new TreeLayoutSettings()
                {
                    TreeLayoutType = TreeLayoutType.MindmapHorizontal,
                    VerticalDistance = 20,
                    AnimateTransitions = true
                };                
        }

        internal bool IsOrgChartDownloaded { get; set; }
        internal TreeLayoutSettings LayoutSettings { get; set; }
        internal LayoutType LayoutType { get; set; }

        DelegateCommand _SaveOrgChartCommand = null;
        public DelegateCommand SaveOrgChartCommand
        {
            get
            {
                if (_SaveOrgChartCommand == null)
                    _SaveOrgChartCommand = new DelegateCommand(SaveOrgChart_Execute, SaveOrgChart_CanExecute);
                return _SaveOrgChartCommand;
            }
        }

        private bool SaveOrgChart_CanExecute(object sender)
        {
            return true;
        }

        /// <summary>
        /// No operation of the server stores an org chart, so a chart can't be saved.
        /// </summary>
        private void SaveOrgChart_Execute(object sender)
        {
            throw new NotSupportedException("The server holds no operation that stores the org chart.");
        }

        /// <summary>
        /// Builds the chart from the company's structure. No operation of the server returns a saved chart, so
        /// every user the chart does not hold yet is placed under the Disorganized root.
        /// </summary>
        internal void DownloadOrgChart()
        {
            // Removing before adding keeps at most one subscription, so repeated downloads handle
            // each completion once.
            Global.Session.GetFullCompanyStructureComplete -= Session_GetFullCompanyStructureComplete;
            Global.Session.GetFullCompanyStructureComplete += Session_GetFullCompanyStructureComplete;
            // Set when the request is made, before any result arrives.
            IsOrgChartDownloaded = true;
            // The result is handled in Session_GetFullCompanyStructureComplete when the session
            // raises GetFullCompanyStructureComplete.
            Global.Session.GetFullCompanyStructure(true, true, false);
        }

        DelegateCommand _RemoveDivisionCommand = null;
        public DelegateCommand RemoveDivisionCommand
        {
            get
            {
                if (_RemoveDivisionCommand == null)
                    _RemoveDivisionCommand = new DelegateCommand(RemoveDivision_Execute, RemoveDivision_CanExecute);
                return _RemoveDivisionCommand;
            }
        }

        private void RemoveDivision_Execute(object sender)
        {
            OrgChartNodeDivision div = sender as OrgChartNodeDivision;
            // Only an empty division other than the two roots is removed; reading CompanyRoot and
            // DisorganizedRoot in this check can create either root if the graph lacks it.
            if (div != null && div != CompanyRoot && div!=DisorganizedRoot && div.Children.Count == 0)
            {
                GraphSource.SuppressLayoutUpdate = true;
                // SingleOrDefault throws if more than one link targets div; a division with no
                // incoming link is left untouched.
                OrgChartLink link = GraphSource.InternalLinks.SingleOrDefault(l => l.Target == div);
                if (link != null)
                {
                    GraphSource.RemoveLink(link);
                    GraphSource.InternalNodes.Remove(div);
                    // The division leaves both the graph's node list and its parent's Children, so
                    // BuildWebDataNode no longer reaches it.
                    link.Source.Children.Remove(div);
                }
                GraphSource.SuppressLayoutUpdate = false;
            }
            else if (div != null && div.Children.Count > 0)
            {
                MessageBox.Show("This division has children and thus cannot be removed. Move the children to a different division to enable removal of this division.", "Think of the Children", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private bool RemoveDivision_CanExecute(object sender)
        {
            return true;
        }

        private void OnGraphSourceChange(object sender, EventArgs args)
        {
            if (GraphSourceChange != null)
                GraphSourceChange(this, args);
        }

        internal OrgChartNodeDivision CompanyRoot
        {
            get
            {
                // The company root is the single root with Left 1; if none exists, one with Left 1
                // and Right 2 is created and added.
                OrgChartNodeBase root = GraphSource.Roots.SingleOrDefault(n => n.Left == 1);
                if (root == null)
                {
                    root = new OrgChartNodeDivision {Left = 1, Right = 2, Label = Global.Session.CompanyName, Description = "(this is the root node for the company)" };
                    GraphSource.AddItem(root);                
                }
                // If the root found is not a division, the cast yields null.
                return root as OrgChartNodeDivision;
            }
        }

        internal OrgChartNodeDivision DisorganizedRoot
        {
            get
            {
                // The Disorganized root is the single root with both Left and Right at -1, created
                // on first use.
                OrgChartNodeBase root = GraphSource.Roots.SingleOrDefault(n => n.Right == -1 && n.Left == -1);
                if (root == null)
                {
                    root = new OrgChartNodeDivision { Left = -1, Right = -1, Label = "Disorganized", Description = "(currently unassigned users)" };
                    GraphSource.AddItem(root);
                }
                return root as OrgChartNodeDivision;
            }
        }    

        private OrgChartNode BuildWebDataNode(OrgChartNodeBase nodeBase)
        {
            // Left and Right are copied for every kind; a node that is neither user nor division
            // keeps only these and its children.
            OrgChartNode node = new OrgChartNode { Left = nodeBase.Left, Right = nodeBase.Right };
            if (nodeBase is OrgChartNodeUser)
            {
                OrgChartNodeUser user = nodeBase as OrgChartNodeUser;
                node.NodeType = 0;
                node.User = new User
                    {
                        Name = user.FirstName,
                        Surname = user.Surname,
                        idUser = user.UserID,
                        Email = user.Email
                    };
            }
            else if (nodeBase is OrgChartNodeDivision)
            {
                OrgChartNodeDivision div = nodeBase as OrgChartNodeDivision;
                node.Description = div.Description;
                node.Label = div.Label;
                node.NodeType = 1;        
            }

            // Children stays unset when the graph node has none; otherwise each child is converted
            // recursively in the graph node's order.
            if (nodeBase.Children != null && nodeBase.Children.Count > 0)
            {            
                node.Children = new List<OrgChartNode>();
                foreach (OrgChartNodeBase childNode in nodeBase.Children)
                {
                    node.Children.Add(BuildWebDataNode(childNode));
                }                
            }   
           
            return node;
        }

        /// <summary>
        /// first adds the node as a root, and a parent attaches it under that parent; with neither,
        /// the node is built but not added to the graph.
        /// </summary>
        private OrgChartNodeBase RecursiveAddNode(OrgChartNode node, OrgChartNodeBase nodeParent=null, bool first=false)
        {
            OrgChartNodeBase graphNode = null;

            switch (node.NodeType)
            {
                case 0:
                    graphNode = 
                    new OrgChartNodeUser
                    { 
                        Email = node.User.Email,
                        FirstName= node.User.Name,
                        Surname = node.User.Surname,
                        UserID = node.User.idUser,
                        CompanyID = Global.Session.CompanyID
                    };                    
                    break;
                case 1:                        
                        graphNode = 
                            new OrgChartNodeDivision
                            {                               
                                Description=node.Description, Label=node.Label 
                            };
                        break;              
            }
            // An unknown NodeType returns null and drops that node with its whole subtree.
            if (graphNode == null) return null;

            graphNode.Left = node.Left;
            graphNode.Right = node.Right;            
            if (first)
                GraphSource.AddItem(graphNode);
            else if (nodeParent!=null)
                GraphSource.AddItemWithParent(graphNode, nodeParent);

            if (node.Children != null)
            {                
                foreach (OrgChartNode child in node.Children)
                {
                    // Children are always attached under graphNode, never added as roots.
                    RecursiveAddNode(child, graphNode);
                }
            }                       
            return graphNode;
        }

        private void Session_GetFullCompanyStructureComplete(object sender, SessionEventArgs e)
        {
            List<CompanyInfo> structure = e.Value as List<CompanyInfo>;
            GraphSource.SuppressLayoutUpdate = true;

            // Only the entry for the session's own company is used; others in the list are
            // ignored.
            CompanyInfo company = structure.SingleOrDefault(c => c.UniqueId == Global.Session.UniqueCompanyID);                
            if (company != null)
            {
                //NOTE: The following is hacky but fast. Select all users not in the graph source yet -- and put them in the disorganized folder. We
                //      could also insert the users in the appropriate divisions, but that would require the graph source has already been established
                //      to find the right places in the tree.
                IEnumerable<FullUser> disorgUsers = company.Users.Where(u => GraphSource.InternalNodes.Count(node => node is OrgChartNodeUser && ((OrgChartNodeUser)node).UserID == u.idUser) == 0);
                // Read once before the loop, which creates the Disorganized root if it is missing.
                OrgChartNodeDivision root = DisorganizedRoot;
                foreach (FullUser u in disorgUsers)
                {
                    OrgChartNodeUser user =
                            new OrgChartNodeUser
                            {
                                FirstName = u.Name,
                                Surname = u.Surname,
                                Email = u.Email,
                                Cellphone = u.Telephone,
                                UserID = u.idUser,
                                CompanyID = Global.Session.CompanyID
                            };
                    GraphSource.AddItemWithParent(user, root);
                }
            }           
            GraphSource.SuppressLayoutUpdate = false;
        }
    }
}
