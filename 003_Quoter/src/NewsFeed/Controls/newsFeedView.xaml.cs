/*
 * A WPF control that shows a news feed held by a Manager, which it creates after construction at
 * idle priority and whose FeedList it binds to the list. It loads the first page, then fetches
 * updates once a minute and whenever a DashboardRefresh event for the feed arrives, and it loads
 * older items when the user scrolls near the bottom. Three flags stop loads of the same kind from
 * overlapping, and a running initial load also blocks refreshes and older-item loads. Item
 * handlers read the view model from the sender's data context, pass the work to the manager, and
 * send any exception to ExceptionViewManager instead of letting it escape. Unloading stops the
 * timer and detaches the scroll handler, the theme handler and the subscription.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Prism.Events;
using Quoter.Events;
using Quoter.ExceptionViewer;
using Quoter.Extensions;
using Quoter.UtilityClasses;
using Telerik.Windows.Controls;


namespace Quoter.NewsFeed.Controls
{
    public partial class NewsFeedView : UserControl, INotificationBadgeSource
    {
        /// <summary>
        /// Created in Init, so it is null until the deferred Init runs; CountBadges guards for
        /// that.
        /// </summary>
        private Manager m_NewsFeedManager;
        private System.Windows.Threading.DispatcherTimer _refreshTimer;
        private SubscriptionToken _dashboardRefreshToken;

        /// <summary>
        /// Busy flags read and written on the UI thread; a call that finds its flag set returns at
        /// once and is dropped, not queued.
        /// </summary>
        private bool _loadingInitial;
        private bool _refreshing;
        private bool _loadingOlder;
        private bool _unloaded;

        /// <summary>
        /// Refresh period in milliseconds: 60000 ms is one minute.
        /// </summary>
        private const int FeedInterval = 60000;

        public int NotificationBadgeCount
        {
            get { return CountBadges(); }
            // Assignments are ignored; the count is always read from the manager.
            set { }
        }

        /// <summary>
        /// Replaced by each successful LoadOlderAsync result; once false, scrolling never asks for
        /// older items again for this control.
        /// </summary>
        private bool _hasMoreOlder = true;

        /// <summary>
        /// InitializeComponent is not called here, so named elements stay null until Init runs at
        /// ApplicationIdle priority.
        /// </summary>
        public NewsFeedView()
        {
            //Get the feed once the constructor completes w/ the dispatcher
            _ = Application.Current.Dispatcher.BeginInvoke(new Action(Init), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        private async void Init()
        {
            InitializeComponent();

            // In the designer, Init stops after building the visual tree, so it creates no
            // manager, subscriptions or network calls.
            if (MyExtensions.InDesignMode(this)) return;

            Global.Package.PackageThemeChanged += OnThemeWaterMarkChanged;

            Unloaded += NewsFeedView_Unloaded;

            m_NewsFeedManager = new Manager();
            listFeedItems.ItemsSource = m_NewsFeedManager.FeedList;

            // Older items load on scroll-to-bottom. ScrollChanged bubbles
            // up from child ScrollViewers, so a single subscription
            // on the ListBox catches the inner scroll viewer's events too.
            listFeedItems.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(FeedScrollChanged));

            newsfeedFooterLeft.Source = HelperFunctions.TryGetBrandingImage("newsfeed_footer_left.png");
            newsfeedFooterCenter.Source = HelperFunctions.TryGetBrandingImage("newsfeed_footer_center.png");
            newsfeedFooterRight.Source = HelperFunctions.TryGetBrandingImage("newsfeed_footer_right.png");

            // Applies the current theme once at startup; the handler ignores its arguments, so
            // nulls are fine.
            OnThemeWaterMarkChanged(null, null);

            // Prism subscription on the UI thread with a weak subscriber reference, filtered to
            // All or NewsFeed; the token is kept so Unloaded can unsubscribe.
            _dashboardRefreshToken = Global.EventAggregator.GetEvent<DashboardRefresh>()
                .Subscribe(async (RefreshItem) =>
                {
                    if (Global.Session.OfflineMode) return;
                    await RefreshUpdatesAsync();
                }, ThreadOption.UIThread, false,
                item => item == DashboardRefresh.RefreshItem.All ||
                        item == DashboardRefresh.RefreshItem.NewsFeed);

            // In offline mode nothing is loaded and the timer is not started.
            if (!Global.Session.OfflineMode)
            {
                await LoadInitialAsync();
                // The timer starts only after the first load finishes, so the first tick comes one
                // minute after that.
                StartRefreshTimer();
            }
        }

        private void NewsFeedView_Unloaded(object sender, RoutedEventArgs e)
        {
            _unloaded = true;
            // The timer may not exist yet, because Unloaded is hooked before StartRefreshTimer
            // runs and offline mode never creates it.
            _refreshTimer?.Stop();

            // A new delegate instance still removes the handler, since delegates compare equal by
            // target and method.
            listFeedItems?.RemoveHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(FeedScrollChanged));

            Global.Package.PackageThemeChanged -= OnThemeWaterMarkChanged;

            if (_dashboardRefreshToken != null)
            {
                Global.EventAggregator.GetEvent<DashboardRefresh>().Unsubscribe(_dashboardRefreshToken);
                _dashboardRefreshToken = null;
            }
        }

        private async Task LoadInitialAsync()
        {
            if (_loadingInitial) return;
            _loadingInitial = true;

            try
            {
                await m_NewsFeedManager.LoadInitialAsync();
            }
            catch (Exception ex)
            {
                // Errors are reported, not rethrown; the finally block resets the flag so later
                // loads are not blocked.
                ExceptionViewManager.AddException(ex);
            }
            finally
            {
                _loadingInitial = false;
            }
        }

        private void StartRefreshTimer()
        {
            // Background priority lets ticks yield to input and rendering work on the dispatcher.
            _refreshTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Background)
            {
                Interval = TimeSpan.FromMilliseconds(FeedInterval)
            };
            // The timer keeps ticking while a refresh is running; RefreshUpdatesAsync drops ticks
            // that overlap it.
            _refreshTimer.Tick += async (object sender, EventArgs args) => await RefreshUpdatesAsync();
            _refreshTimer.Start();
        }

        private async Task RefreshUpdatesAsync()
        {
            // Skips after unload, during another refresh or an initial load, and while offline.
            if (_unloaded || _refreshing || _loadingInitial || Global.Session.OfflineMode) return;
            _refreshing = true;

            try
            {
                await m_NewsFeedManager.LoadUpdatesAsync();
            }
            catch (Exception ex)
            {
                ExceptionViewManager.AddException(ex);
            }
            finally
            {
                _refreshing = false;
            }
        }

        private async void FeedScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (!_hasMoreOlder || _loadingOlder || _loadingInitial || Global.Session.OfflineMode) return;
            // Loads only within 200 px of the bottom; for example, with ExtentHeight 1000 and
            // ViewportHeight 300, it loads once VerticalOffset reaches 500.
            if ((e.VerticalOffset + e.ViewportHeight) < (e.ExtentHeight - 200)) return;

            _loadingOlder = true;
            try
            {
                // If this throws, _hasMoreOlder keeps its value, so the next scroll event near the
                // bottom tries again.
                _hasMoreOlder = await m_NewsFeedManager.LoadOlderAsync();
            }
            catch (Exception ex)
            {
                ExceptionViewManager.AddException(ex);
            }
            finally
            {
                _loadingOlder = false;
            }
        }

        private void OnThemeWaterMarkChanged(object sender, EventArgs args)
        {
            // Clearing the source first makes the brush update even if the package returns the
            // same image object.
            this.tabcontrolImageBrush.ImageSource = null;  //Force refresh
            this.tabcontrolImageBrush.ImageSource = Global.Package.GetResourceImage("BackgroundImage",
                qtPackageResource.PackageResouceType.System); ;
            // 0.3 is passed as the fallback for the opacity text.
            this.tabcontrolImageBrush.Opacity = Global.Package.GetResourceText("BackgroundOpacity", qtPackageResource.PackageResouceType.System).SafeToDouble(0.3);
            var showOutline = Global.Package.GetResourceText("StretchBackground", qtPackageResource.PackageResouceType.System).SafeToBool();
            // Fill when the StretchBackground resource reads as true, otherwise the image keeps
            // its natural size.
            this.tabcontrolImageBrush.Stretch = showOutline ? Stretch.Fill : Stretch.None;
        }

        private async void Like_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var newsitem = MyExtensions.GetDataContextObject<NewsItemViewModel>(sender);
            if (newsitem == null) return;

            try
            {
                // Toggles the like, changing local state only if the manager reports success; for
                // example, Likes 4 and not liked becomes Likes 5 and liked.
                var like = !newsitem.Liked;
                if (await m_NewsFeedManager.LikeItemAsync(newsitem.ItemID, like))
                {
                    newsitem.Likes += like ? 1 : -1;
                    newsitem.Liked = like;
                }
            }
            catch (Exception ex)
            {
                ExceptionViewManager.AddException(ex);
            }
        }

        private int CountBadges()
        {
            // 0 until Init has created the manager.
            return m_NewsFeedManager?.BadgeCount ?? 0;
        }

        private void Comment_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var feedItem = MyExtensions.GetDataContextObject<NewsItemViewModel>(sender);
            if (feedItem != null)
            {
                // Each click toggles the item's comment box between visible and collapsed.
                feedItem.CommentBoxVisibility = feedItem.CommentBoxVisibility == Visibility.Visible
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
        }

        private async void RemoveComment_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var commentItem = MyExtensions.GetDataContextObject<CommentItemViewModel>(sender);
            if (commentItem == null) return;

            if (MessageBox.Show("Are you sure you want to remove your comment?",
                    "Remove Comment", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            // The comment's news item is taken from the nearest ItemsControl above the clicked
            // element; if that data context is not a NewsItemViewModel, nothing is removed.
            var parent = HelperFunctions.TryFindParent<System.Windows.Controls.ItemsControl>(sender as DependencyObject);
            if (!(parent?.DataContext is NewsItemViewModel newsItem))
            {
                return;
            }

            try
            {
                await m_NewsFeedManager.RemoveCommentAsync(commentItem, newsItem);
            }
            catch (Exception ex)
            {
                ExceptionViewManager.AddException(ex);
            }
        }

        private async void HideNewsItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var newsItem = MyExtensions.GetDataContextObject<NewsItemViewModel>(sender);
            if (newsItem == null) return;

            try
            {
                // Sends the opposite of the current Hidden state, so the same handler both hides
                // and unhides.
                await m_NewsFeedManager.HideNewsItemAsync(newsItem, !newsItem.Hidden);
            }
            catch (Exception ex)
            {
                ExceptionViewManager.AddException(ex);
            }
        }

        private async void CommentBox_KeyDown(object sender, KeyEventArgs e)
        {
            var box = sender as TextBox;
            if (box == null) return;

            // Enter with blank text matches neither branch and does nothing.
            if (e.Key == Key.Enter && !string.IsNullOrWhiteSpace(box.Text))
            {
                var newsitem = MyExtensions.GetDataContextObject<NewsItemViewModel>(sender);
                if (newsitem == null)
                {
                    return;
                }

                // Makes sure the item has its comments list before the item is passed to the
                // manager.
                newsitem.EnsureCommentsList();

                //Partial until we come from the server, need to populate date time from server for exact data
                var comment = new CommentItemViewModel
                {
                    UserID = Global.Session.UserID,
                    UserName = Global.User.FullName,
                    Created = DateTime.Now,
                    Comment = box.Text.Trim(),
                    ItemID = newsitem.ItemID,
                    FuzzyTime = DateTime.Now.FuzzyRelativeTime(),
                    Email = Global.User.Email
                };

                try
                {
                    var commentId = await m_NewsFeedManager.CommentOnItemAsync(comment, newsitem);
                    // The box closes only when the manager returns a positive comment id;
                    // otherwise it stays open with the typed text.
                    if (commentId > 0)
                    {
                        newsitem.CommentBoxVisibility = Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionViewManager.AddException(ex);
                }
            }
            else if (e.Key == Key.Escape)
            {
                var newsitem = MyExtensions.GetDataContextObject<NewsItemViewModel>(sender);
                if (newsitem != null)
                {
                    newsitem.CommentBoxVisibility = Visibility.Collapsed;
                }
            }
        }

        private async void ShoutBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (sender is RadWatermarkTextBox radBox && !string.IsNullOrWhiteSpace(radBox.Text))
                {
                    try
                    {
                        // The text is cleared only when the manager returns a positive id, so a
                        // failed shout can be sent again.
                        if (await m_NewsFeedManager.ShoutAsync(radBox.Text.Trim()) > 0)
                        {
                            radBox.Text = string.Empty;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionViewManager.AddException(ex);
                    }
                }
            }
            else if (e.Key == Key.Escape)
            {
                if (sender is RadWatermarkTextBox radBox)
                {
                    radBox.Text = string.Empty;
                }
            }
        }

        private void CommentBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var box = sender as TextBox;
            // A true NewValue means the box has just become visible, so text left from an earlier
            // comment is cleared.
            if (box != null && box.Visibility == Visibility.Visible && (bool) e.NewValue)
            {
                box.Text = string.Empty;
                // Focus is set later, at Render priority, after the visibility change has been
                // processed.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Keyboard.Focus(box);
                }), System.Windows.Threading.DispatcherPriority.Render);
            }
        }

        private async void UsersTooltip_Loaded(object sender, RoutedEventArgs e)
        {
            var textBlock = sender as TextBlock;
            var newsitem = (textBlock?.DataContext as NewsItemViewModel);
            if (textBlock == null || newsitem == null) return;

            try
            {
                // The list of users who liked the item is fetched each time the tooltip's
                // TextBlock loads; on failure the text is left empty.
                textBlock.Text = await m_NewsFeedManager.GetUsersWhoLikeAsync(newsitem.ItemID);
            }
            catch (Exception ex)
            {
                ExceptionViewManager.AddException(ex);
                textBlock.Text = string.Empty;
            }
        }
    }
}
