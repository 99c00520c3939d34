/*
 * Code-behind for a filter panel whose DataContext is a StageBoardFilter. Mouse handlers remove
 * one filter item or clear all filters through that object, and two RadRating handlers mark
 * left-button presses and releases as handled.
 */
using Quoter.DashBoard.Widgets.StageBoard.Filters;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Quoter.Extensions;
using Telerik.Windows.Controls;

namespace Quoter.DashBoard.Widgets.StageBoard
{
    public partial class StageBoardFilterControl : UserControl
    {
        /// <summary>
        /// The DataContext is expected to be a StageBoardFilter: its Filters are listed and its add
        /// commands are bound.
        /// </summary>
        public StageBoardFilterControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The clicked element's DataContext supplies the item to remove. Nothing happens unless
        /// both that item and the control's DataContext have the expected types.
        /// </summary>
        private void OnFilterRemove_LeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender.GetDataContextObject<StageBoardFilterItem>() is StageBoardFilterItem filterItem  && base.DataContext is StageBoardFilter filter)
            {
                filter.Remove(filterItem);
            }
        }

        private void OnClearFilters_LeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (base.DataContext is StageBoardFilter filter)
            {
                filter.ClearFiltersCommand.Execute(null);
            }
            // Prevent double firing of LeftMouseDown
            e.Handled = true;
        }


        /// <summary>
        /// Marks the event handled so that clicks on the rating stop at the rating and do not
        /// trigger the parent element's handlers.
        /// </summary>
        private void RadRating_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void RadRating_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

    }

}
