/*
 * Tracks integration settings and the progress of a per-table refresh. IntegrationManager holds an
 * integration style, which defaults to None, and a SQLite cache reference that stays null until
 * something assigns it; its Dispose does nothing. ResyncProgress keeps one ResyncProgressItem per
 * table in an observable collection, and each item's setters go through the ViewModel base's
 * SetValue. Callers add items, look them up by table name and pass them to FinishedWith.
 * FinishedWith raises a completed counter, and that counter drives the percentage, the completion
 * check and the status text.
 */
using SytaBex.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;

namespace Quoter.Integration
{
    public class IntegrationManager : IDisposable
    {
        public IntegrationType IntegrationStyle = IntegrationType.None;
        /// <summary>
        /// LocalSync's constructor reads this field through Global.IntegrationManager, so it must
        /// be set before any LocalSync is created.
        /// </summary>
        internal GenericSQLiteDBCache SQLiteDBCache = null;

        public IntegrationManager()
        {
        }

        public void Dispose()
        {
        }
    }

    public class ResyncProgressItem : ViewModel
    {
        public string TableName
        {
            get => _tableName;
            set => SetValue(ref _tableName, value);
        }

        public string Description
        {
            get => _description;
            set => SetValue(ref _description, value);
        }

        public bool IsCompleted
        {
            get => _isCompleted;
            set => SetValue(ref _isCompleted, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetValue(ref _isBusy, value);
        }

        public bool HasError
        {
            get => _hasError;
            set => SetValue(ref _hasError, value);
        }

        private string _tableName;
        private string _description;
        private bool _isCompleted;
        private bool _isBusy;
        private bool _hasError;
    }

    public class ResyncProgress
    {
        public ObservableCollection<ResyncProgressItem> Items { get; set; } = new ObservableCollection<ResyncProgressItem>();

        /// <summary>
        /// Only FinishedWith raises this counter, and it does not check IsCompleted first.
        /// Finishing the same item twice counts it twice, so the percentage can go past 100.
        /// </summary>
        public int CompletedItems { get; set; } = 0;

        public int TotalItems
        {
            get => Items.Count;
        }

        internal void AddItem(string tableName, string description)
        {
            Items.Add(new ResyncProgressItem { TableName = tableName, Description = description });
        }

        internal ResyncProgressItem ProgressForTable(string tableName)
        {
            // Table names are matched ignoring case. With no match this returns null, and with
            // duplicate names it returns the first one added.
            return Items.Where(i => i.TableName.Equals(tableName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        internal void FinishedWith(ResyncProgressItem item)
        {
            item.IsCompleted = true;
            item.IsBusy = false;
            CompletedItems++;
        }

        internal double GetProgressPercentage()
        {
            // An empty list reports 100 so that nothing pending reads as done, and this also
            // avoids dividing by zero.
            if (TotalItems == 0) return 100.0;
            // For example, 3 completed of 8 items gives 3 / 8 * 100 = 37.5.
            return (double)CompletedItems / (double)TotalItems * 100.0;
        }

        internal bool IsAllCompleted()
        {
            // Uses >= so that extra FinishedWith calls still report completion; with no items this
            // is true.
            return CompletedItems >= TotalItems;
        }

        IEnumerable<ResyncProgressItem> BusyItems
        {
            // These are items marked busy that are not yet completed; FinishedWith clears IsBusy,
            // so finished items drop out of this set.
            get => Items.Where(i => i.IsBusy && !i.IsCompleted);
        }

        internal int BusyItemCount
        {
            get => BusyItems.Count();
        }

        internal int ErrorItemCount
        {
            get => Items.Where(i => i.HasError).Count();
        }

        public override string ToString()
        {
            StringBuilder status = new StringBuilder();
            // The n0 format rounds to a whole number, so 3 of 7 (42.857...) shows as 43%.
            status.Append($"{CompletedItems} of {TotalItems} table refreshed ({GetProgressPercentage():n0}%) ");
            foreach (var item in BusyItems)
            {
                // Each busy segment is padded to at least 40 characters to keep the status width
                // steady; longer segments are not cut.
                status.Append((" | " + item.TableName + " " + item.Description).PadRight(40));
            }
            return status.ToString();
        }
    }
}
