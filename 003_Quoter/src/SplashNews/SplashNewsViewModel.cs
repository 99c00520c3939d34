/*
 * Downloads a list of news articles with one article per line, groups them by publish year, and
 * shows them in a modal window bound to this view model. The latest-only entry point shows the
 * newest unseen articles after a stored marker. The show-all entry point shows every article.
 * Navigation tracks the highest DateAsLong viewed, and that value is written back to settings on
 * close or dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Quoter.Events;
using Quoter.Extensions;
using Quoter.Properties;
using Quoter.SplashNews;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;

namespace Quoter.SplashNews
{
    public class SplashNewsViewModel : ViewModel, IDisposable
    {
        internal const string ArticlesListUrl = "https://news.example/app-news/articles.txt";
        internal const string ArticlesBaseUrl = "https://news.example/app-news/";
        /// <summary>
        /// Cap on how many unseen articles the latest-only view shows; the newest ones are kept.
        /// </summary>
        private const int MissedArticleCount = 4;

        public ObservableCollection<YearGroup> ArticleGroups
        {
            get => _ArticleGroups;
            private set => SetValue(ref _ArticleGroups, value, nameof(ArticleGroups));
        }

        public bool ShowAll
        {
            get => _ShowAll;
            set => SetValue(ref _ShowAll, value, nameof(ShowAll));
        }

        public ObservableCollection<SplashNewsItem> AllArticles { get; private set; } = new();
        public ObservableCollection<SplashNewsItem> Items { get; private set; } = new();

        public SplashNewsItem CurrentItem
        {
            get => _CurrentItem;
            set => SetValue(ref _CurrentItem, value, nameof(CurrentItem));
        }

        public int CurrentIndex
        {
            get => _CurrentIndex;
            // Every assignment refreshes IndexPlusOne and the command states. Only an index inside
            // Items raises the viewed high-water mark, updates CurrentItem and raises
            // CurrentHtmlContent.
            private set
            {
                SetValue(ref _CurrentIndex, value, nameof(CurrentIndex));
                RaisePropertyChanged(nameof(IndexPlusOne));
                if (_CurrentIndex >= 0 && _CurrentIndex < Items.Count)
                {
                    _highestViewedArticle = Math.Max(_highestViewedArticle, Items[_CurrentIndex].DateAsLong);
                    CurrentItem = Items[_CurrentIndex];
                    RaisePropertyChanged(nameof(CurrentHtmlContent));
                }
                NextCommand?.InvalidateCanExecute();
                PreviousCommand?.InvalidateCanExecute();
            }
        }

        public int IndexPlusOne => _CurrentIndex + 1;

        public string CurrentHtmlContent => _CurrentItem?.HtmlContent;

        public DelegateCommand NextCommand { get; private set; }
        public DelegateCommand PreviousCommand { get; private set; }
        public DelegateCommand CloseCommand { get; private set; }
        public DelegateCommand ShowAllCommand { get; private set; }

        private long _highestViewedArticle;
        private bool _ShowAll;
        private SplashNewsItem _CurrentItem;
        private int _CurrentIndex;
        private ObservableCollection<YearGroup> _ArticleGroups = new();

        public SplashNewsViewModel()
        {
            // Next is enabled while the index is below the last item: with three items, at indexes
            // 0 and 1.
            NextCommand = new DelegateCommand(o => CurrentIndex += 1, o => _CurrentIndex < Items.Count - 1);
            PreviousCommand = new DelegateCommand(o => CurrentIndex -= 1, o => _CurrentIndex > 0);
            CloseCommand = new DelegateCommand(o => QuoterSettings.Settings.LastNewsArticle = _highestViewedArticle);
            ShowAllCommand = new DelegateCommand(o => ShowAll = !ShowAll);
        }

        public static async Task ShowMissedLatestArticles()
        {
            var splashNews = new SplashNewsViewModel { ShowAll = false };
            // download missed articles
            await splashNews.DownloadAndShowArticles(latestOnly: true);
        }

        public static async Task ShowAllArticles()
        {
            var splashNews = new SplashNewsViewModel { ShowAll = true };
            await splashNews.DownloadAndShowArticles(latestOnly: false);
        }

        /// <summary>
        /// Latest-only keeps articles newer than the marker, takes the newest four and shows them
        /// oldest first. For values 10 to 60 in steps of 10 and a marker of 15, it shows 30, 40, 50
        /// and 60, starting at 30. Show-all starts at the newest. Year groups always cover every
        /// downloaded article. If nothing qualifies, no window opens.
        /// </summary>
        private async Task DownloadAndShowArticles(bool latestOnly)
        {
            var lastArticle = QuoterSettings.Settings.LastNewsArticle;
            var articleList = await RetrieveArticleList();
            AllArticles.AddRange(articleList);
            BuildYearGroups(articleList);
            var articlesToShow = latestOnly
                ? articleList
                    .OrderByDescending(a => a.DateAsLong)
                    .Where(a => a.DateAsLong > lastArticle)
                    .Take(MissedArticleCount)
                : articleList;
            // articlesToShow is a deferred query, so the AddRange below evaluates it a second
            // time.
            if (articlesToShow.Any())
            {
                Items.AddRange(articlesToShow.OrderBy(a => a.DateAsLong));
                if (latestOnly)
                {
                    CurrentIndex = 0;
                    Global.EventAggregator.GetEvent<LatestNewsRefreshed>().Publish(Items.Count);
                }
                else
                {
                    CurrentIndex = Items.Count - 1;
                }

                ShowArticlesWindow();
            }
        }

        /// <summary>
        /// Years run newest first, and articles within each year run newest first; only the newest
        /// year starts expanded.
        /// </summary>
        private void BuildYearGroups(IEnumerable<SplashNewsItem> articleList)
        {
            var groups = articleList
                .GroupBy(a => a.PublishDate.Year)
                .OrderByDescending(g => g.Key)
                .Select(g => new YearGroup(g.Key, g.OrderByDescending(a => a.DateAsLong)))
                .ToList();
            if (groups.Any())
            {
                groups.First().IsExpanded = true;
            }
            ArticleGroups.Clear();
            foreach (var group in groups)
                ArticleGroups.Add(group);
        }

        /// <summary>
        /// Invoke and ShowDialog both block, so DownloadAndShowArticles finishes only after the
        /// window closes.
        /// </summary>
        private void ShowArticlesWindow()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var articlesWindow = new ArticlesWindow { DataContext = this };
                RadWindowInteropHelper.SetAllowTransparency(articlesWindow, false);
                RadWindowInteropHelper.SetShowInTaskbar(articlesWindow, true);
                articlesWindow.Owner = Global.TheMainWindow;
                articlesWindow.ShowDialog();
            });
        }

        /// <summary>
        /// Lines that parse to null are skipped. Any exception stops reading and returns what was
        /// parsed before it, possibly nothing, in which case no window opens.
        /// </summary>
        private async Task<SplashNewsItem[]> RetrieveArticleList()
        {
            var articleList = new List<SplashNewsItem>();
            try
            {
                using var client = new HttpClient();
                var articleContentStream = await client.GetStreamAsync(ArticlesListUrl);
                var reader = new System.IO.StreamReader(articleContentStream);
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    var item = SplashNewsItem.FromString(line);
                    if (item != null)
                        articleList.Add(item);
                }
            }
            catch (Exception)
            {
            }

            return articleList.ToArray();
        }

        /// <summary>
        /// Saves the high-water mark as CloseCommand does, then empties Items.
        /// </summary>
        public void Dispose()
        {
            QuoterSettings.Settings.LastNewsArticle = _highestViewedArticle;
            Items.Clear();
        }
    }
}
