/*
 * Keeps a scroll position over the cached price lists for a view that shows several lists as
 * columns, centred on the list valid today. The list collection is loaded lazily and reloaded when
 * Global.PriceListChanged fires. Scroll commands shift an offset from the current list's index,
 * GetList resolves positions relative to that offset, and ScrollComplete plus a fresh Current
 * notification tell the view to redraw. SaveChanges writes the lists that have dirty prices to
 * every sync target.
 */
using Quoter.Extensions;
using System;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using System.Linq;
using Quoter.Integration.ServerSync;

namespace Quoter.PriceListUI
{
    public class PriceListScrollController : ViewModelBase
    {
        private ObservableCollection<qtPriceList>? m_priceLists = null;
        private qtPriceList? m_currentListBasedOnDate;
        /// <summary>
        /// Index of today's list in the collection, or -1 if no list covers today.
        /// </summary>
        private int m_indexOfCurrent;

        /// <summary>
        /// How many positions the view is shifted from today's list; negative means scrolled left.
        /// </summary>
        private int m_scrollOffset = 0;
        private int m_VisibleColumnCount;

        internal event EventHandler? ScrollComplete;

        /// <summary>
        /// Guards EnsureList so the collection and current index are worked out only once until the
        /// next PriceListChanged.
        /// </summary>
        private bool m_loaded = false;

        private Telerik.Windows.Controls.DelegateCommand m_ScrollLeftCommand=null;
        private Telerik.Windows.Controls.DelegateCommand m_ScrollRightCommand=null;

        public PriceListScrollController()
        {
            // Subscribes to the static event, so each instance reloads whenever the shared price
            // lists change.
            Global.PriceListChanged += Global_PriceListChanged;
        }

        private void Global_PriceListChanged(object? sender, EventArgs e)
        {
            // Reload the cache, next time we need it
            m_priceLists = null;
            // Clearing the flag makes the EnsureList call below reload at once; it also resets the
            // scroll offset.
            m_loaded = false;
            EnsureList();
        }

        private void EnsureList()
        {
            // Just exit if we've already loaded
            if (m_loaded) return;

            // Copy over the objects we'll be using
            if (!this.InDesignMode())
            {
                m_priceLists = Global.Package!.PriceLists;
            }
            else
            {
                m_priceLists = qtPriceList.LoadSample();
            }

            if (m_priceLists != null)
            {
                // Find the current list and index
                m_currentListBasedOnDate = m_priceLists.LastOrDefault(l => l.ValidFrom <= DateTime.Now.BeginningOfDay() && l.ValidTo >= DateTime.Now.EndOfDay());
                // When no list covers today the current list is null and IndexOf gives -1.
                m_indexOfCurrent = m_priceLists.IndexOf(m_currentListBasedOnDate!);

                // Mark as loaded
                m_scrollOffset = 0;
                m_loaded = true;
                RaiseScrollComplete();
            }
            else
            {
                // Exit
                m_priceLists = new();
            }
        }

        /// <summary>
        /// CURRENT PRICE LIST (Based on date)
        /// </summary>
        public qtPriceList Current
        {
            get
            {
                // Assigning any value only raises PropertyChanged so bindings read this getter
                // again; the value itself is ignored.
                return GetList();
            }
            set
            {
                // Raise event that a new "Current" was requested
                OnPropertyChanged("Current");
            }
        }

        public qtPriceList Next
        {
            get
            {
                // The list one to the right of the current scroll position, or null past the end.
                return GetList(1);
            }
        }

        public qtPriceList Previous
        {
            get
            {
                // The list one to the left of the current scroll position, or null before the
                // start.
                return GetList(-1);
            }
        }

        private int LeftEdgeIndex( bool ignoreVisColumns = false)
        {
            int retVal = m_indexOfCurrent + m_scrollOffset;
            if (!ignoreVisColumns)
            {
                // Half the columns beyond the centre one, by integer division. Example: 5 visible
                // columns give 4 halved to 2, and 4 columns give 3 halved to 1. With 2 columns the
                // value 1 stays whole, and with 1 column it is 0.
                int halfWay = (m_VisibleColumnCount-1);
                if (halfWay >= 2) halfWay /= 2;
                retVal -= halfWay;
            }

            return retVal;
        }

        private int RightEdgeIndex(bool ignoreVisColumns = false)
        {
            // Mirror of LeftEdgeIndex: the index of the rightmost visible column.
            int retVal = m_indexOfCurrent + m_scrollOffset;
            if (!ignoreVisColumns)
            {
                int halfWay = (m_VisibleColumnCount-1);
                if (halfWay >= 2) halfWay /= 2;
                retVal += halfWay;
            }

            return retVal;
        }

        /// <summary>
        /// VISIBLE COLUMN COUNT (from the PriceListView)
        /// </summary>
        public int VisibleColumnCount
        {
            get
            {
                return m_VisibleColumnCount;
            }
            set
            {
                if (m_VisibleColumnCount != value)
                {
                    m_VisibleColumnCount = value;
                    OnPropertyChanged("VisibleColumnCount");
                    // Column count changes alter the edges, so the commands are re-evaluated
                    // through RaiseScrollComplete.
                    RaiseScrollComplete();
                }
            }
        }

        #region ICommands
        public DelegateCommand ScrollLeftCommand
        {
            get
            {
                if (m_ScrollLeftCommand == null) m_ScrollLeftCommand = new DelegateCommand(ScrollLeftCommand_Execute, ScrollLeftCommand_CanExecute);
                return m_ScrollLeftCommand;
            }
        }

        private bool ScrollLeftCommand_CanExecute(object commandParameter)
        {
            EnsureList();
            // A parameter of "Force" ignores the visible columns, so the check is against the
            // centre position alone.
            return LeftEdgeIndex( Equals(commandParameter,"Force")) > 0;
        }

        private void ScrollLeftCommand_Execute(object commandParameter)
        {
            EnsureList();
            m_scrollOffset--;
            RaiseScrollComplete();
        }
        #endregion

        #region Scroll right command

        public DelegateCommand ScrollRightCommand
        {
            get
            {
                if (m_ScrollRightCommand == null) m_ScrollRightCommand = new DelegateCommand(ScrollRightCommand_Execute, ScrollRightCommand_CanExecute);
                return m_ScrollRightCommand;
            }
        }

        private bool ScrollRightCommand_CanExecute(object commandParameter)
        {
            EnsureList();
            // EnsureList leaves the collection non-null. Example: 10 lists, current index 7,
            // offset 0 and 3 columns give a right edge of 8 < 9, so scrolling is allowed. After
            // one scroll the edge is 9 and the command turns off.
            return RightEdgeIndex(Equals(commandParameter,"Force")) < m_priceLists!.Count - 1;
        }

        private void ScrollRightCommand_Execute(object commandParameter)
        {
            EnsureList();
            m_scrollOffset++;
            RaiseScrollComplete();
        }
        #endregion

        private void RaiseScrollComplete()
        {
            try
            {
                // Dispatcher.Invoke runs the notification on the UI thread whichever thread calls
                // this. A failure is logged remotely and not rethrown.
                System.Windows.Application.Current.Dispatcher.Invoke(RaiseScrollCompleteInternal);
            }
            catch (Exception ex)
            {
                Global.Session.RemoteLogTrace(ex);
            }

            // Reset the current list so that display binding change notifications are sent
            Current = null!;
        }

        private void RaiseScrollCompleteInternal()
        {
            if (!this.InDesignMode())
            {
                // Raise the event
                ScrollComplete?.Invoke(this, null!);

                // Update command statuses
                m_ScrollLeftCommand?.InvalidateCanExecute();
                m_ScrollRightCommand?.InvalidateCanExecute();

                // Clear current so it can be renotified
                Current = null!;
            }
        }

        public qtPriceList? GetList(int offset = 0)
        {
            EnsureList();

            // The target index is today's index plus scroll offset plus the requested offset.
            // Example: current 3, scroll -1, offset 1 gives index 3. Anything outside the
            // collection returns null.
            if (m_indexOfCurrent + offset + m_scrollOffset < 0 || m_indexOfCurrent + offset + m_scrollOffset >= m_priceLists!.Count)
            {
                return null;
            }
            else
            {
                // Return a specific list, by way of an offset
                return m_priceLists[m_indexOfCurrent + offset + m_scrollOffset];
            }
        }

        // Call before closing the form
        public void SaveChanges()
        {
            // Loop through each price list
            IServerSync[] syncs = ServerSyncFactory.GetSyncs();
            // This expects the lists to have been loaded already. It saves only lists with dirty
            // prices, to every target. A failure is logged remotely and passed to the caller.
            foreach (var list in m_priceLists!)
            {
                // Only process if there are changed prices
                if (list.Prices.Count(p => p.IsDirty) > 0)
                {
                    try
                    {
                        foreach (var sync in syncs)
                        {
                            list.Save(sync);
                        }
                    }
                    catch (Exception ex)
                    {
                        Global.Session.RemoteLogTrace(ex);
                        // Rethrowing stops the loop, so lists after the failing one are not saved.
                        // The bare throw keeps the original stack trace.
                        throw;
                    }
                }
            }
        }
    }
}
