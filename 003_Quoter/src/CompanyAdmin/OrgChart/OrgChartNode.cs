/*
 * Defines the node types shown in the org chart: a base class with a child list, plus division and
 * user nodes. Their properties raise change notifications only when the value actually changes.
 * The base class checks whether a node lies in a subtree, numbers the tree with nested Left and
 * Right intervals, and makes a shallow clone that starts with no children. User nodes fetch their
 * profile picture lazily through ProfileImageCache when it is read.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Quoter.Extensions;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace Quoter.CompanyAdmin.OrgChart
{
    /// <summary>
    /// Base class for all node types in the OrgChart.
    /// </summary>
    public class OrgChartNodeBase : ViewModelBase, ICloneable
    {
        /// <summary>
        /// AddChild keeps this list free of duplicates; the graph source builds its links from it.
        /// </summary>
        internal ObservableCollection<OrgChartNodeBase> Children { get; set; }

        /// <summary>
        /// Filled by CalculateRange. A descendant's interval always lies strictly inside its
        /// ancestor's.
        /// </summary>
        internal int Left { get; set; }
        internal int Right { get; set; }

        public OrgChartNodeBase()
        {
            this.Children = new ObservableCollection<OrgChartNodeBase>();
        }

        internal void AddChild(OrgChartNodeBase child)
        {
            if (!Children.Contains(child))
                Children.Add(child);
        }

        /// <summary>
        /// True when c is this node or any node below it, searched depth first.
        /// </summary>
        internal bool ContainsChild(OrgChartNodeBase c)
        {
            return ContainsChild(c, this);
        }

        private bool ContainsChild(OrgChartNodeBase searchNode, OrgChartNodeBase child)
        {
            if (child == searchNode)
                return true;

            foreach (var c in child.Children)
            {
                if (ContainsChild(searchNode, c))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Numbers the subtree starting from iLeft and returns this node's Right. Each child starts
        /// one past the previous value, and this node's Right is one past the last child's.
        /// Example: a root with two leaf children, called with 0, gets 0 and 5, and the children
        /// get 1–2 and 3–4.
        /// </summary>
        internal int CalculateRange(int iLeft)
        {
            this.Left = iLeft;

            int iCount = iLeft;
            foreach (var c in this.Children)
            {
                iCount = c.CalculateRange(iCount + 1);
            }

            this.Right = iCount + 1;
            return this.Right;
        }

        public object Clone()
        {
            // MemberwiseClone is shallow, so other fields such as strings and images are shared
            // with the original. The clone gets its own empty Children, so it is not tied to the
            // original's subtree.
            object c = this.MemberwiseClone();
            (c as OrgChartNodeBase).Children = new ObservableCollection<OrgChartNodeBase>();

            return c;
        }
    }


    internal class OrgChartNodeDivision : OrgChartNodeBase
    {
        private bool m_IsReportingNode;
        private string m_Label;
        private string m_Description;

        public bool IsReportingNode
        {
            get { return m_IsReportingNode; }
            set
            {
                if (m_IsReportingNode == value)
                    return;

                m_IsReportingNode = value;
                this.OnPropertyChanged(nameof(IsReportingNode));
            }
        }

        public string Label
        {
            get { return m_Label; }
            set
            {
                if (m_Label != value)
                {
                    m_Label = value;
                    this.OnPropertyChanged(nameof(Label));
                }
            }
        }

        public string Description
        {
            get { return m_Description; }
            set
            {
                if (m_Description != value)
                {
                    m_Description = value;
                    this.OnPropertyChanged(nameof(Description));
                }
            }
        }


        public override string ToString()
        {
            return string.Format("Division node: {0}", Label);
        }

    }


    internal class OrgChartNodeUser : OrgChartNodeBase
    {
        /// <summary>
        /// Internal, so XAML bindings cannot reach them. UserID and Email identify the picture to
        /// load.
        /// </summary>
        internal int UserID { get; set; }
        internal int CompanyID { get; set; }

        private String m_FirstName;
        private String m_Surname;
        private BitmapImage m_ProfilePic;
        private string m_Cellphone;
        private string m_Email;

        public String FirstName
        {
            get { return m_FirstName; }
            set
            {
                if (m_FirstName != value)
                {
                    m_FirstName = value;
                    OnPropertyChanged("FirstName");
                }
            }
        }


        public String Surname
        {
            get { return m_Surname; }
            set
            {
                if (m_Surname != value)
                {
                    m_Surname = value;
                    OnPropertyChanged("Surname");
                }
            }
        }


        public BitmapImage ProfilePic
        {
            get 
            {
                // Every read while the picture is null or the shared default image asks
                // ProfileImageCache to load this user's image, passing this node and the property
                // name. The getter returns the current value, which may still be null.
                if (m_ProfilePic == null || m_ProfilePic == ProfileImageCache.DefaultUserImage)
                    ProfileImageCache.LoadUserImage(this.UserID, this.Email, this, nameof(this.ProfilePic));

                return m_ProfilePic; 
            }
            set
            {
                // Reference comparison: assigning the same image object raises no notification.
                if (m_ProfilePic == value) return;
                m_ProfilePic = value;
                OnPropertyChanged("ProfilePic");
            }
        }


        public String Cellphone
        {
            get { return m_Cellphone; }
            set
            {
                if (m_Cellphone != value)
                {
                    m_Cellphone = value;
                    OnPropertyChanged("Cellphone");
                }
            }
        }


        public string Email
        {
            get { return m_Email; }
            set
            {
                if (m_Email != value)
                {
                    m_Email = value;
                    OnPropertyChanged("Email");
                }
            }
        }

        public override string ToString()
        {
            return $"User Node: {this.FirstName} {this.Surname} (id={this.UserID})";
        }

    }
}
