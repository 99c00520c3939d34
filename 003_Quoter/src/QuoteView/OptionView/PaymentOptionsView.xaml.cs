/*
 * Code-behind for the payment options list of the quote option in DataContext. The add menu is
 * rebuilt each time it is opened. It offers package payment options the current team may use and
 * that the quote option does not already hold (matched by category and name), nesting them under
 * one parent item per category. Picking one adds a clone to the quote option and recalculates its
 * summary. Each row can be removed, toggled as the single selected option, or opened in the
 * override window, after which the summary is recalculated.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Quoter.Extensions;

namespace Quoter.QuoteView.OptionView
{
    public partial class PaymentOptionsView : UserControl
    {
        public PaymentOptionsView()
        {
            InitializeComponent();
            // Groups menu entries by their Category property and shows their Name.
            paymentOptionsMenu.Items.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
            paymentOptionsMenu.DisplayMemberPath = "Name";
        }

        private void btnAddPaymentOption_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BuildAndShowMenu();
                paymentOptionsMenu.IsOpen = true;
            }
            catch (Exception e2)
            {
            }
        }

        private void BuildAndShowMenu()
        {
            qtOption editOption = DataContext as qtOption;

            if (editOption != null)
            {
                List<RadMenuItem> newMenuItems = new List<RadMenuItem>();

                // Skips options whose category and name both match one already on the quote
                // option.
                foreach (PaymentOption po in Global.Package.PaymentOptions.Where(p => AllowedForTeam(p)
                 && !editOption.PaymentOptions.Any(eo => eo.Category == p.Category && eo.Name == p.Name)))
                {
                    string category = po.Category?.Trim();
                    if (String.IsNullOrWhiteSpace(category))
                    {
                        newMenuItems.Add(new RadMenuItem { Header = po.Name, DataContext = po });
                    }
                    else
                    {
                        // Finds the parent by header text, so every option with the same trimmed
                        // category lands under one parent.
                        var parent = newMenuItems.FirstOrDefault(m => m.Header.ToString() == category);
                        if (parent == null)
                        {
                            parent = new RadMenuItem { Header = category };
                            newMenuItems.Add(parent);
                        }
                        parent.Items.Add(new RadMenuItem { Header = po.Name, DataContext = po });
                    }
                }

                paymentOptionsMenu.ItemsSource = newMenuItems;
            }
        }

        private bool AllowedForTeam(PaymentOption po)
        {
            try
            {
                // No team list, or an empty JSON-style list, means the option is open to every
                // team.
                if (String.IsNullOrWhiteSpace(po.Teams) || po.Teams == "[]") return true;
                // With no current team, -1 is looked up instead.
                return po.TeamIdList.Contains(Global.TeamID ?? -1);
            }
            catch (Exception e)
            {
                // Any failure while reading the team list hides the option.
                return false;
            }
        }

        private void btnRemovePaymentOption_Click(object sender, RoutedEventArgs e)
        {
            var paymentOption = HelperFunctions.ObjectFromSource<PaymentOption, Button>(sender);

            if (paymentOption != null)
            {
                qtOption editOption = DataContext as qtOption;
                if (editOption != null)
                {
                    editOption.PaymentOptions.Remove(paymentOption);
                }
            }
        }

        private void paymentOption_Select(object sender, MouseButtonEventArgs e)
        {
            var paymentOption = HelperFunctions.ObjectFromSource<PaymentOption, TextBlock>(sender);

            if (paymentOption != null)
            {
                qtOption editOption = DataContext as qtOption;
                if (editOption != null)
                {
                    // A clone is added so edits on the quote do not change the package's own
                    // option.
                    editOption.PaymentOptions.Add((PaymentOption)paymentOption.Clone());
                    editOption.CalcSummary(false);
                }
            }

            paymentOptionsMenu.IsOpen = false;
        }

        private void OnPaymentOptionSelected_Click(object sender, RoutedEventArgs e)
        {
            var paymentOption = sender.GetDataContextObject<PaymentOption>();
            var editOption = DataContext as qtOption;

            if (editOption != null && paymentOption != null)
            {
                // Toggles this row and clears every other row on the same quote option, so at most
                // one stays selected.
                paymentOption.Selected = !paymentOption.Selected;
                foreach (var po in editOption.PaymentOptions)
                {
                    if (po != paymentOption) po.Selected = false;
                }
            }
        }

        /// <summary>
        /// Menu-item form of the handler above; the option is read from the clicked item's source.
        /// </summary>
        private void paymentOption_Select(object sender, RadRoutedEventArgs e)
        {
            var paymentOption = HelperFunctions.ObjectFromSource<PaymentOption, RadMenuItem>(e.OriginalSource);

            if (paymentOption != null)
            {
                qtOption editOption = DataContext as qtOption;
                if (editOption != null)
                {
                    editOption.PaymentOptions.Add((PaymentOption)paymentOption.Clone());
                    editOption.CalcSummary(false);
                }
            }

            paymentOptionsMenu.IsOpen = false;
        }

        private void paymentOptionsMenu_ContextMenuOpening(object sender, RadRoutedEventArgs e)
        {
            try
            {
                BuildAndShowMenu();
            }
            catch (Exception e2)
            {
            }
        }

        private void OnPaymentOptionEdit_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as RadButton;
            // A disabled edit button does nothing.
            if (button?.IsEnabled == false) return;

            if (DataContext is not qtOption editOption)
                return;
            var paymentOption = sender.GetDataContextObject<PaymentOption>();
            if (paymentOption == null) return;

            // Summary price converted by the currency rate, e.g. 1000 at rate 1.5 gives 1500.
            decimal salesPriceExTax = (decimal)editOption.Summary.SalesPrice * (decimal)editOption.Currency.Rate;

            var overrideWindow = new PaymentOptionOverrideWindow(paymentOption, salesPriceExTax)
            {
                Owner = Global.TheMainWindow
            };
            // Modal; the summary is recalculated after it closes, whether the user confirmed,
            // reverted or cancelled.
            overrideWindow.ShowDialog();

            (DataContext as qtOption)?.CalcSummary(false);
        }
    }
}
