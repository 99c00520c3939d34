/*
 * Hosts the editing view for one quote. The quote is taken lazily from the DataContext, and that
 * capture subscribes to the quote's option events and pushes the quote into the OptionsViewModel
 * resource that feeds the option tabs. A DataContext change drops the captured quote so the next
 * call captures the new one. Selecting an option tab makes it the quote's active option. The Save
 * command validates the quote before saving it to the server. Latitude and longitude are filled
 * either from a GPS dialog or from a geocode search of the client's physical address. The option
 * tab strip moves between the top and the left depending on whether the width is below 1200.
 */
using System.Windows.Controls;
using Quoter.Maps;
using Quoter.QuoteView.OptionView;
using Quoter.Extensions;

namespace Quoter.QuoteView
{
    /// <summary>
    /// Interaction logic for QuoteTab.xaml
    /// </summary>
    public partial class QuoteTab : UserControl
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private qtQuote quote;
        private string m_lastGoogleSearchAddress;

        public QuoteTab()
        {
            InitializeComponent();
            // AnimationSpeedFactor is set on the RadRadialMenu type, so it applies to every radial
            // menu, not only those in this tab.
            Telerik.Windows.Controls.RadRadialMenu.AnimationSpeedFactor = 1.2;

            if (this.InDesignMode())
            {
                // In the designer the view model is given a sample quote with one option named
                // "Option 1", so the tabs have content to render.
                OptionsViewModel vm = GetOptionsVM();
                vm.SetQuote(new qtQuote { Client = new qtClient(), Options = new qtOptions() });
                vm.AddOption(new qtOption { Name = "Option 1" });
            }
        }

        /// <summary>
        /// The quote is captured only while the field is null, so events are subscribed once per
        /// capture. A refreshOptions value of false lets a save skip rebuilding the option view
        /// model.
        /// </summary>
        private void EnsureQuoteContext(bool refreshOptions = true)
        {
            if (quote == null)
            {
                quote = this.DataContext as qtQuote;
                EnsureEventBinding();
            }

            if (quote != null && refreshOptions)
            {
                RefreshOptionsVM();
            }
        }

        private OptionsViewModel GetOptionsVM()
        {
            // Returns null if the resource is missing or is not an OptionsViewModel.
            return this.Resources["OptionsViewModel"] as OptionsViewModel;
        }

        private void EnsureEventBinding()
        {
            if (quote != null)
            {
                quote.ActiveOptionChanged += OnActiveOptionChanged;
                quote.OptionCountChanged += OnOptionCountChanged;
            }
        }

        private void RefreshOptionsVM()
        {
            OptionsViewModel vm = GetOptionsVM();
            vm.SetQuote(quote);
        }

        private void OnOptionCountChanged(object sender, EventArgs e)
        {
            // A change in the option count resets the view model's quote so the tab list reflects
            // the added or removed options.
            RefreshOptionsVM();
        }

        private void OnActiveOptionChanged(object sender, EventArgs e)
        {
        }

        private void tabOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs the capture first, so the quote is available even if no DataContext change has
            // been handled yet.
            EnsureQuoteContext(true);

            if (e.AddedItems.Count > 0)
            {
                // Only the first newly selected item is used, and items that are not qtOption are
                // ignored.
                qtOption option = e.AddedItems[0] as qtOption;
                if (option != null && quote != null)
                {
                    if (quote.ActiveOption != option)
                    {
                        quote.ActiveOption = option;
                    }
                }
            }
        }

        private void SaveQuote_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                EnsureQuoteContext(false);
                if (quote == null) return;
                // A positive result from FullValidation stops the save without contacting the
                // server.
                if (quote.FullValidation() > 0) return;

                Global.Session.SaveQuoteToServer(quote, null, true);
            }
            catch (Exception ex)
            {
                // Save failures are logged and not shown to the user.
                Logger.Error(ex, "Error saving quote via Ctrl+S");
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing the field forces EnsureQuoteContext to read the new DataContext rather than
            // keep the previous quote.
            quote = null;
            EnsureQuoteContext(true);
        }

        private void ValidationTextBoxLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void ValidationTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox textBox = sender as TextBox;
                BindingExpression binding = textBox.GetBindingExpression(TextBox.TextProperty);
                if (binding != null)
                {
                    // Clears any validation error on the text box and pushes its current text back
                    // to the source, which runs validation again on focus.
                    Validation.ClearInvalid(binding);
                    binding.UpdateSource();
                }
            }
        }

        private void OnGPSSearch_Click(object sender, RoutedEventArgs e)
        {
            GPSDialog dialog = new GPSDialog
            {
                Owner = Telerik.Windows.Controls.ParentOfTypeExtensions.ParentOfType<Window>(Global.TheMainWindow)
            };
            dialog.InitialSearch = quote.Client.PhysicalAddress;

            // A coordinate of zero is treated as unset, so the dialog is given a starting point
            // only when both values are nonzero.
            if (quote.Longitude != 0m && quote.Latitude != 0m)
            {
                // Latitude is carried in X and longitude in Y. The result is read back with the
                // same mapping.
                dialog.InitialCoordinates = new Point((double)quote.Latitude, (double)quote.Longitude);
            }

            if (dialog.ShowDialog() ?? false)
            {
                quote.Latitude = (decimal)dialog.SelectedCoordinates.X;
                quote.Longitude = (decimal)dialog.SelectedCoordinates.Y;
            }
        }

        private void OnGeoCodeSearchSuccess(object sender, GeoCodeSearch.GeoCodeSearchSuccessEventArgs args)
        {
            GoogleGeoCodeResponse response = args.Response;
            // Only an "OK" status with at least one result updates the quote, and only the first
            // result's location is used.
            if (response.status == "OK")
            {
                if (response.results != null && response.results.Length != 0)
                {
                    results result = response.results[0];
                    quote.Latitude = (decimal)result.geometry.location.lat;
                    quote.Longitude = (decimal)result.geometry.location.lng;
                }
            }
        }

        private void OnPhysicalAddress_LostFocus(object sender, RoutedEventArgs e)
        {
            // A search runs when either coordinate is zero and the address differs from the last
            // one searched. The address is recorded when the search starts, so leaving the field
            // again without editing the address does not repeat the search.
            if ((quote.Longitude == 0m || quote.Latitude == 0m) && quote.Client.PhysicalAddress != m_lastGoogleSearchAddress)
            {
                GeoCodeSearch search = new GeoCodeSearch();
                search.SearchComplete += OnGeoCodeSearchSuccess;
                search.Search(quote.Client.PhysicalAddress);
                m_lastGoogleSearchAddress = quote.Client.PhysicalAddress;
            }
        }

        private void OnQuoteTab_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Below 1200 the tabs sit horizontally across the top, aligned right. At 1200 or more
            // they sit vertically on the left, justified. Properties are reset only when the
            // placement actually changes.
            if (e.NewSize.Width < 1200d)
            {
                if (tabOptions.TabStripPlacement != Dock.Top)
                {
                    tabOptions.TabStripPlacement = Dock.Top;
                    tabOptions.Align = Telerik.Windows.Controls.TabControl.TabStripAlign.Right;
                    tabOptions.TabOrientation = Orientation.Horizontal;
                }
            }
            else
            {
                if (tabOptions.TabStripPlacement != Dock.Left)
                {
                    tabOptions.TabStripPlacement = Dock.Left;
                    tabOptions.Align = Telerik.Windows.Controls.TabControl.TabStripAlign.Justify;
                    tabOptions.TabOrientation = Orientation.Vertical;
                }
            }
        }

        private void tabOptions_SelectionChanged(object sender, Telerik.Windows.Controls.RadSelectionChangedEventArgs e)
        {
        }
    }
}
