using NLog;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Telerik.Windows.Controls;

namespace Quoter.SplashNews
{
	public partial class ArticlesWindow : RadWindow
	{
		static private readonly Logger Logger = LogManager.GetCurrentClassLogger();

		#region Attached Properties (for binding to HTML content)

		public static readonly DependencyProperty HtmlPageContentProperty =
			DependencyProperty.RegisterAttached("HtmlPageContent", typeof(object), typeof(ArticlesWindow),
			new PropertyMetadata(null, HtmlPagePropertyChanged));

		public static object GetHtmlPageContent(DependencyObject obj)
		{
			return obj.GetValue(HtmlPageContentProperty);
		}

		public static void SetHtmlPageContent(DependencyObject obj, object value)
		{
			obj.SetValue(HtmlPageContentProperty, value);
		}

		/// <summary>
		/// A Uri is navigated to and a string is rendered as HTML. Anything else becomes a
		/// non-breaking space, so NavigateToString never gets null.
		/// </summary>
		public static void HtmlPagePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			if (source is WebBrowser wb)
			{
				try
				{
					// could be a uri loaded from say a site, or full html passed in
					if (e.NewValue is Uri uri)
						wb.Navigate(uri);
					else
						wb.NavigateToString(e.NewValue as string ?? "&nbsp;");
				}
				catch (Exception) { }
			}
		}

		#endregion

		public ArticlesWindow()
		{
			InitializeComponent();
		}

		private void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
		{
			if (sender is not WebBrowser browser)
				return;

			try
			{
				// Retargets _blank links to this frame so a click raises Navigating here, where it
				// can be handed to the default browser. If the script cannot run, this is only
				// logged.
				browser.InvokeScript("eval", @"
                    (function () {
                        var links = document.getElementsByTagName('a');
                        for (var i = 0; i < links.length; i++) {
                            if ((links[i].target || '').toLowerCase() === '_blank') {
                                links[i].target = '_self';
                            }
                        }
                    })();");
			}
			catch (Exception ex)
			{
				Logger.Warn(ex, "Unable to redirect News article links through the current browser frame");
			}
		}

		private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
		{
			// Sometimes this is called on initial page set-up, not because of user navigation, so be careful

			if (e.Uri != null && !IsCurrentArticle(e.Uri) && ShouldOpenExternally(e.Uri))
			{
				try
				{
					Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri)
					{
						UseShellExecute = true
					});
					// Cancelled only after the launch succeeds. If starting the browser fails, the
					// link opens inside this control.
					e.Cancel = true;
				}
				catch (Exception ex)
				{
					Logger.Error(ex, "Unable to open News article link in the default browser: {0}", e.Uri);
				}
			}
		}

		private bool IsCurrentArticle(Uri uri)
		{
			// With no view model or no current item, nothing counts as current, so every web link
			// opens outside.
			if (DataContext is SplashNewsViewModel viewModel && viewModel.CurrentItem?.SourceUri != null)
			{
				// Installed version has local html files where the url is different - so just do a quick check that it's not
				// a car quote address. Yes, this is infantile, but unlikely to be thwarted in the near future. Maybe.

				if (uri.ToString().Contains("app-news") && uri.ToString().Contains("sytabex"))
					return true;

				// Scheme and fragment are ignored, so the same article over https or with an added
				// #anchor still counts as current.
				return Uri.Compare(uri, viewModel.CurrentItem.SourceUri,
					UriComponents.Host | UriComponents.Path | UriComponents.Query,
					UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0;
			}

			return false;
		}

		private static bool ShouldOpenExternally(Uri uri)
		{
			return uri.Scheme == Uri.UriSchemeHttp ||
				uri.Scheme == Uri.UriSchemeHttps ||
				uri.Scheme == Uri.UriSchemeMailto;
		}

		/// <summary>
		/// CloseCommand saves the newest article read, so those articles do not open again.
		/// </summary>
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			(DataContext as SplashNewsViewModel)?.CloseCommand.Execute(null);
			Close();
		}

		private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			if (DataContext is SplashNewsViewModel viewModel && e.NewValue is SplashNewsItem newsItem)
			{
				viewModel.CurrentItem = newsItem;
			}

		}
	}
}
