/*
 * An ObservableCollection that can batch changes and raises its collection-changed notifications
 * on the application's dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Quoter.UtilityClasses
{
    public class BulkObservableCollection<T> : ObservableCollection<T>
    {
        private bool _suppressNotification = false;

        public void SuspendNotifications()
        {
            this._suppressNotification = true;
        }

        public void ResumeNotifications()
        {
            this._suppressNotification = false;
            // A single Reset tells listeners to reread the whole collection, since the changes
            // made while suppressed were never reported, and it is raised even if nothing changed.
            this.OnCollectionChanged(new
               System.Collections.Specialized.NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressNotification)
            {
                // Calls from other threads run again synchronously on the dispatcher thread, where
                // the suppression flag is checked again before raising.
                if (Thread.CurrentThread != Application.Current.Dispatcher.Thread)
                    Application.Current.Dispatcher.Invoke(() => OnCollectionChanged(e));
                else base.OnCollectionChanged(e);
            }
        }

        public void AddRangeBulk(IEnumerable<T> list)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            // Adding 100 items raises one Reset instead of 100 Add notifications, and an empty
            // list still raises one Reset.
            this.SuspendNotifications();

            foreach (var item in list)
            {
                this.Add(item);
            }

            this.ResumeNotifications();
        }
   }
}
