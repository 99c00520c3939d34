/*
 * Refreshes the stats panel after each successful stage-board drag and drop by rebinding its data
 * context on the UI thread.
 */
using SytaBex.Models;
using Prism.Events;
using Quoter.Events;
using System;
using System.Windows;
using System.Windows.Controls;
using Unity;

namespace Quoter.DashBoard.Widgets.StageBoard
{
    /// <summary>
    /// Interaction logic for StatsPanel.xaml
    /// </summary>
    public partial class StatsPanel : UserControl
    {
        public StatsPanel()
        {
            InitializeComponent();

            Global.EventAggregator.GetEvent<StageBoardDragDropSuccess>().Subscribe(() => Rebind(), ThreadOption.UIThread);
        }

        void Rebind()
        {

            var dataObject = this.DataContext;


            // Clearing the context first forces the bindings to re-evaluate; assigning the same
            // object again on its own would not register as a change.
            this.DataContext = null;

            this.DataContext= dataObject;  
        }
    }
}
