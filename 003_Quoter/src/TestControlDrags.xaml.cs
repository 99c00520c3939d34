/*
 * Builds a tree of product nodes (plain, radio, check and radio-panel) that raise property-change
 * notifications, and shows the top-level nodes in a ListView that accepts drops from a radio
 * button, a combo box and a check box. Each drag source records where the left button went down,
 * and a later mouse move starts a drag whose data format is "radio", "base" or "check". On drop,
 * that format picks the type of node to create. The node is added under the list item beneath the
 * cursor, or at top level if there is none. Every root is then re-sorted so radio nodes come
 * before their siblings, and the shared bDragging flag keeps a new drag from starting while one is
 * running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DataObjects;
using System.ComponentModel;

namespace Quoter
{
    /// <summary>
    /// Tree node with a name, an observable child list and a back link to its parent, so bindings
    /// refresh when any of these change.
    /// </summary>
    public class testProd : INotifyPropertyChanged
    {
        private string m_Name;
        private ObservableCollection<testProd> m_Children;
        private testProd m_Parent;

        #region construct_destruct

        public testProd()
        {
            Create();
        }

        public testProd(string sName)
        {
            Create();
            Name = sName;
        }

        /// <summary>
        /// Both constructors run this so that Add and Sort always find a child collection.
        /// </summary>
        private void Create()
        {
            m_Children = new ObservableCollection<testProd>();
        }

        #endregion
        #region methods
        /// <summary>
        /// Sets the parent link before inserting, so the child already knows its parent when the
        /// collection raises its change event.
        /// </summary>
        internal void Add(testProd p)
        {
            p.Parent = this;
            Children.Add(p);
        }

        /// <summary>
        /// The removed node keeps its Parent value.
        /// </summary>
        internal void Remove(testProd p)
        {
            Children.Remove(p);
        }

        /// <summary>
        /// Moves children of exact type testProdRadio ahead of all others, keeping the relative
        /// order within each group, then sorts every child's subtree. The type is matched by full
        /// name, so a testProdRadioPanel counts as non-radio. Example: [Base, Radio, Check, Radio2]
        /// first becomes [Radio, Base, Check, Radio2]. After i is reset, the scan finds Radio2 for
        /// index 1, giving [Radio, Radio2, Base, Check].
        /// </summary>
        internal void Sort()
        {
            testProd p = null;
            testProd pOther = null;
            
            for (int i = 0; i < m_Children.Count; i++)
            {
                p = m_Children[i];
                if (p.GetType().ToString() != "Quoter.testProdRadio")
                {
                    for (int j = i+1; j < m_Children.Count; j++)
                    {
                        pOther = m_Children[j];
                        if (pOther.GetType().ToString() == "Quoter.testProdRadio")
                        {
                            // Pulls the first later radio into slot i, then restarts the outer
                            // loop because the indices after i have shifted.
                            m_Children.Move(j, i);
                            i = 0;
                            break;
                        }
                    }
                }
            }
            for (int i = 0; i < m_Children.Count; i++)
                m_Children[i].Sort();
        }
        #endregion

        #region properties
        public String Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }

        public ObservableCollection<testProd> Children
        {
            get { return m_Children; }
            set
            {
                m_Children = value;
                OnPropertyChanged("Children");
            }
        }

        public testProd Parent
        {
            get { return m_Parent; }
            set
            {
                m_Parent = value;
                OnPropertyChanged("Parent");
            }
        }
        #endregion

        #region events
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copies the handler to a local first, so a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }

    public class testProdRadio : testProd
    {
        #region construct_destruct

        public testProdRadio() 
        {
        }

        public testProdRadio (string sName)
            : base(sName)
        {
        }

        #endregion

    }

    public class testProdCheck : testProd
    {
        private bool m_Checked;

        #region construct_destruct

        public testProdCheck()
        {
        }

        public testProdCheck(string sName)
            : base(sName)
        {
        }

        #endregion

        #region pRoperties

        public bool Checked
        {
            get { return m_Checked; }
            set
            {
                m_Checked = value;
                OnPropertyChanged("Checked");
            }
        }
        #endregion
    
    }

    public class testProdRadioPanel : testProd
    {
        #region construct_destruct

        public testProdRadioPanel()
        {
        }

        public testProdRadioPanel(string sName)
            : base(sName)
        {
        }
        #endregion

    }

    public partial class TestControlDrags : Window
    {
        /// <summary>
        /// Root nodes bound to listView1; only these are re-sorted by the drop handler.
        /// </summary>
        ObservableCollection<testProd> colProds = new ObservableCollection<testProd>();
        /// <summary>
        /// Window-relative position of the last left-button press, used to measure drag distance.
        /// </summary>
        private Point startPoint = new Point();
        private bool bDropped = false;
        /// <summary>
        /// True while DoDragDrop is running, so the PreviewMouseMove handlers do not start a nested
        /// drag.
        /// </summary>
        public bool bDragging = false;

        public TestControlDrags()
        {
            InitializeComponent();

            // Sample tree built through Add so that Parent links are set; root nodes keep a null
            // Parent. The tree is not sorted until the first drop.
            testProdRadio p4 = new testProdRadio("Gear Box");
            testProd p5 = new testProd("6 speed");
            testProd p6 = new testProd("7 speed");
            testProd p7 = new testProd("20 speed");
            p4.Add(p5);
            p4.Add(p6);
            p4.Add(p7);

            testProdCheck p8 = new testProdCheck("Other");
            p8.Add(new testProd("generic"));
            p8.Add(new testProdRadio("radio"));

            p5.Add(new testProdCheck("Manual"));
            p5.Add(new testProdCheck("Automatic"));
            p5.Add(p8);

            colProds.Add(new testProd("Base Class"));
            colProds.Add(new testProdRadio("Radio Class"));
            colProds.Add(p4);
            colProds.Add(new testProdCheck("MP3"));
            colProds.Add(new testProdCheck("Ceramic Discs"));

            listView1.ItemsSource = colProds;
        }

        /// <summary>
        /// True when the position that MouseUtilities reports for the element lies within the
        /// element's rendered descendant bounds.
        /// </summary>
        private bool IsMouseOver(UIElement element)
        {
            Rect bounds = VisualTreeHelper.GetDescendantBounds(element);
            Point mousePos = MouseUtilities.GetMousePosition(element);
            return bounds.Contains(mousePos);
        }

        /// <summary>
        /// Starts a move drag only while the left button is held and the pointer has moved past the
        /// system minimum distance on both axes. A purely horizontal or purely vertical move
        /// therefore never starts one. Both points are taken relative to the window
        /// (GetPosition(null)), so they share coordinates.
        /// </summary>
        private void DoDragging(string sType, DependencyObject sender, System.Windows.Input.MouseEventArgs e)
        {
                // Get the current mouse position
                Point mousePos = e.GetPosition(null);
                Vector diff = startPoint - mousePos;

                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed &&
                    Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance) 
                {
                    bDragging = true;
                    // The drop handler reads only which format is present, not the sender stored
                    // under it.
                    DataObject dragData = new DataObject(sType, sender);
                    // DoDragDrop blocks until the drop finishes or is cancelled, so the flag is
                    // cleared only after that.
                    DragDrop.DoDragDrop(sender, dragData, DragDropEffects.Move);
                    bDragging = false;
                }
        }

        #region radioTest
        private void radioButton1_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Every drag source records its start point on the preview press, before the control
            // handles the click.
            startPoint = e.GetPosition(null);
        }

        private void radioButton1_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!bDragging)
                DoDragging("radio",sender as DependencyObject, e);
        }
        #endregion

        #region comboBoxTest
        private void comboBox1_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!bDragging)
                DoDragging("base",sender as DependencyObject, e);
            
        }

        private void comboBox1_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
        }
        #endregion

        #region checkBoxTest
        private void checkBox1_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
        }

        private void checkBox1_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!bDragging)
                DoDragging("check",sender as DependencyObject, e);
        }

        #endregion

        /// <summary>
        /// Walks from current up the visual tree, including current itself, and returns the first
        /// element of type T. It returns null if the root is reached without a match.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

        #region listViewTest

        /// <summary>
        /// Refuses the drag when it originates from the list itself.
        /// </summary>
        private void listView1_DragEnter(object sender, DragEventArgs e)
        {
            if (sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Format precedence is radio, then check, then base. Data in any other format is marked
        /// handled and leaves the tree unchanged.
        /// </summary>
        private void listView1_Drop(object sender, DragEventArgs e)
        {
            testProd pNew = null;
            if (e.Data.GetDataPresent("radio"))
            {
                pNew = new testProdRadio("new radio drop");
            }
            else if (e.Data.GetDataPresent("check"))
            {
                pNew = new testProdCheck("new check drop");
            }
            else if (e.Data.GetDataPresent("base"))
            {
                // Each "base" drop gets a new GUID as its name, so repeated drops have distinct
                // names.
                pNew = new testProdRadioPanel(Guid.NewGuid().ToString());
            }

            if (pNew == null)
            {
                e.Handled = true;
                return;
            }
            
            // Find the visual that the mouse is over
            ListViewItem item = GetItemAt(ref listView1, e.GetPosition(listView1));
           
            // Test whether the item is valid. If it is null,  
            // there is no item at the current position.
            if (item != null)
            {
                // Get the data context of the destination item
               testProd p = item.Content as testProd;
               // If the item's content is not a testProd, the new node goes to top level instead.
               if (p != null)
               {
                   // Insert the dragged data at the drop target
                   p.Add(pNew);
               }
               else
               {
                   colProds.Add(pNew);
               }
            }
            else
            {
                colProds.Add(pNew);
            }
            // Resort containers
            for (int i = 0; i < colProds.Count; i++ )
            {
                colProds[i].Sort();
            }
            bDropped = true;
            bDragging = false;
            e.Handled = true;
        }

        /// <summary>
        /// Hit-tests at a point relative to the list, then climbs from the hit visual to the
        /// enclosing ListViewItem. It returns null when nothing is hit or no ListViewItem encloses
        /// the hit, such as empty space below the rows.
        /// </summary>
        public ListViewItem GetItemAt(ref ListView listView, Point clientRelativePosition)
        {
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(listView, clientRelativePosition);
            if (hitTestResult == null) return null;

            var depObject = hitTestResult.VisualHit;

            while (depObject != null)
            {
                if (depObject is ListViewItem)
                {
                    break;
                }

                depObject = VisualTreeHelper.GetParent(depObject);
            }

            return depObject != null ? (ListViewItem)depObject : null;
        }

        /// <summary>
        /// Clears the effect as the pointer leaves the list.
        /// </summary>
        private void listView1_DragLeave(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }


        /// <summary>
        /// Marks the event handled and leaves the effect unchanged.
        /// </summary>
        private void listView1_DragOver(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The button's DataContext is taken as the row's node. Only nodes with a parent are
        /// detached, so top-level nodes in colProds are not removed here.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            testProd p = button.DataContext as testProd;
            if ((p != null) && (p.Parent != null))
            {
                p.Parent.Children.Remove(p);
                // Clears only the local reference; the detached node keeps its own Parent value.
                p = null;
            }
        
        }
        #endregion
    }
}
