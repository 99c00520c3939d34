/*
 * Carries the newly and previously selected hierarchical points of a pie chart selection change;
 * either can be null when no point was added or removed.
 */
using System;

namespace Quoter.Report.RadReports
{
    public class ChartSelectionChangedEventArgs : EventArgs
    {
        internal HierarchicalDataPoint NewSelection;
        internal HierarchicalDataPoint OldSelection;

        internal ChartSelectionChangedEventArgs(HierarchicalDataPoint _newSelection, HierarchicalDataPoint _oldSelection)
        {
            NewSelection = _newSelection;
            OldSelection = _oldSelection;
        }
    }
}
