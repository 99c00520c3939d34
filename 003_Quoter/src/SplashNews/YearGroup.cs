/*
 * Holds the splash news items for one year, with an expanded flag that is raised through the base
 * ViewModel's SetValue when it changes. ToString gives the year as text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Quoter.SplashNews
{
    public class YearGroup : ViewModel
    {
        #region Public Properties

        public int Year { get; }
        public ObservableCollection<SplashNewsItem> Items { get; }
        #endregion

        #region Fields

        private bool _IsExpanded;
        #endregion

        #region Ctor
        public YearGroup(int year, IEnumerable<SplashNewsItem> items)
        {
            Year = year;
            // The items are copied into a new collection, so later changes to the source sequence
            // do not reach Items.
            Items = new ObservableCollection<SplashNewsItem>(items);
        }
        #endregion

        #region Properties

        public bool IsExpanded
        {
            get => _IsExpanded;
            set => SetValue(ref _IsExpanded, value, nameof(IsExpanded));
        }
        #endregion


        #region Method

        public override string ToString()
        {
            return Year.ToString();
        }
        #endregion
    }
}
