/*
 * Lets the user override the factor of one payment option by editing either the factor or the
 * ex-tax installment, working on a cloned copy so the original is changed only when the user
 * confirms or reverts. The constructor clones the original, seeds the copy's override from the
 * existing override or else the bank factor, and then hooks a change handler that keeps factor and
 * installment in step in both directions. A shared flag stops an installment update made by that
 * handler from feeding back into the factor. Cancel leaves the original untouched.
 */
using System.Windows;
using System;
using Quoter.Extensions;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;

namespace Quoter.QuoteView.OptionView
{
    public partial class PaymentOptionOverrideWindow : RadWindow
    {
        /// <summary>
        /// Only written to by the revert and confirm handlers, never by live edits.
        /// </summary>
        private PaymentOption _originalPaymentOption;      // Original PaymentOption object from the main view model
        private PaymentOption _dataContextPaymentOption;   // View's Datacontext instance, cloned from the original
        private decimal _salesPriceExTax;
        /// <summary>
        /// True only while the handler itself writes InstallmentExTax.
        /// </summary>
        private bool _isSyncingInstallment;

        public PaymentOption PaymentOption => _dataContextPaymentOption;


        public PaymentOptionOverrideWindow()
        {
            InitializeComponent();
            RadWindowInteropHelper.SetShowInTaskbar(this, true);

            _dataContextPaymentOption = new PaymentOption();
            DataContext = _dataContextPaymentOption;
        }

        public PaymentOptionOverrideWindow(PaymentOption originalPaymentOption, decimal salesPriceExTax) : this()
        {
            _originalPaymentOption = originalPaymentOption;
            _dataContextPaymentOption = originalPaymentOption.CloneWithID();
            // Seeding with the bank factor means the factor field is never shown empty when no
            // override exists yet.
            _dataContextPaymentOption.FactorOverride = originalPaymentOption.FactorOverride ?? (decimal)originalPaymentOption.BankFactor;
            DataContext = _dataContextPaymentOption;

            _salesPriceExTax = salesPriceExTax;
            BindPropertyChanged();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OnRevertClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            // Clears the override on the original, so it falls back to its bank factor.
            _originalPaymentOption.FactorOverride = null;
            _originalPaymentOption.FactorOverrideBy = null;
            Close();
        }

        private void BindPropertyChanged()
        {
            _dataContextPaymentOption.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_dataContextPaymentOption.FactorOverride))
                {
                    // Installment is the price times the factor in force, rounded to 6 places;
                    // e.g. price 1000 and factor 0.025 give 25.
                    var installment = Math.Round((double)(_salesPriceExTax * (_dataContextPaymentOption.FactorOverride ?? (decimal)_dataContextPaymentOption.BankFactor)), 6);
                    // Skipping equal values avoids a needless change notification.
                    if (installment != _dataContextPaymentOption.InstallmentExTax)
                    {
                        // Without this flag, the rounded installment would be divided back into a
                        // factor and would overwrite the factor just typed.
                        _isSyncingInstallment = true;
                        try
                        {
                            _dataContextPaymentOption.InstallmentExTax = installment;
                        }
                        finally
                        {
                            _isSyncingInstallment = false;
                        }
                    }
                }
                else if (e.PropertyName == nameof(_dataContextPaymentOption.InstallmentExTax) && !_isSyncingInstallment)
                {
                    // Reverse of the step above, e.g. installment 30 over price 1000 gives a
                    // factor of 0.03.
                    var factor = (decimal?)((decimal)_dataContextPaymentOption.InstallmentExTax / _salesPriceExTax);
                    // Setting the factor re-enters the first branch, which rounds the installment;
                    // the equality checks end that round trip.
                    if (factor != _dataContextPaymentOption.FactorOverride)
                    {
                        _dataContextPaymentOption.FactorOverride = factor;
                    }
                }
            };
        }

        private void OnConfirmOverrideClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;

            // An override equal to the bank factor is stored as no override at all.
            if (_dataContextPaymentOption.FactorOverride != (decimal)_originalPaymentOption.BankFactor)
            {
                _originalPaymentOption.FactorOverride = _dataContextPaymentOption.FactorOverride;
                // Records which session user set the override.
                _originalPaymentOption.FactorOverrideBy = Global.Session.UserID;
            }
            else
            {
                _originalPaymentOption.FactorOverride = null;
                _originalPaymentOption.FactorOverrideBy = null;
            }

            Close();
        }
    }
}
