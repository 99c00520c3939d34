/*
 * Shows quotes in a Telerik grid, makes each data column filter by "contains" at runtime, and
 * caches the view model when the data context changes.
 */
using System.Windows;
using System.Windows.Controls;
using Quoter.Extensions;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Quoter.ServerQuoteBrowser
{
    /// <summary>
    /// Interaction logic for ServerQuoteBrowserControl.xaml
    /// </summary>
    public partial class ServerQuoteBrowserControl : UserControl
    {
        private ServerQuoteBrowserViewModel _viewModel;

        public ServerQuoteBrowserControl()
        {
            InitializeComponent();

            // The design-mode check keeps the designer from touching the column filters.
            if (!this.IsInDesignMode())
            {
                //Gotta do this in code because binding this property doesn't seem to work...
                foreach (Telerik.Windows.Controls.GridViewColumn c in lstViewQuotes.Columns)
                {
                    if (c is GridViewDataColumn gvdc)
                    {
                        // Only the first field filter changes, and non-data columns keep their
                        // defaults.
                        gvdc.ColumnFilterDescriptor.FieldFilter.Filter1.Operator = FilterOperator.Contains;
                    }
                }
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Null when the new context is another type or is cleared.
            _viewModel = DataContext as ServerQuoteBrowserViewModel;
        }
    }
}
