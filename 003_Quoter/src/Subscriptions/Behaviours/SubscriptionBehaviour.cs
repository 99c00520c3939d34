/*
 * Attached boolean property that locks a bound control when its data belongs to a subscription.
 * Setting the property hooks the control's DataContextChanged event, and each data context change
 * resolves the bound object to a qtProduct, then applies or clears the lock. Locking makes text
 * boxes, the grid and price editors read-only and disables the other listed control types. The
 * lock state is only applied when the data context changes, so assigning the property alone does
 * not alter the control.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Quoter.Subscriptions.Behaviours
{
    /// <summary>
    /// Behaviour attached to controls that are disabled based on subscription ownership.
    /// </summary>
    public static class SubscriptionBehaviour
    {
        /// <summary>
        /// The default is false, and the change callback is what hooks the control up, so a control
        /// where the property is never assigned gets no handler.
        /// </summary>
        public static readonly DependencyProperty DisabledForSubscriptionProperty =
            DependencyProperty.RegisterAttached("DisabledForSubscription", typeof(bool), typeof(SubscriptionBehaviour), new UIPropertyMetadata(false,
                new System.Windows.PropertyChangedCallback(OnDisabledForSubscriptionChanged)));

        /// <summary>
        /// Read again at every data context change, so the flag's value at that moment, not at
        /// attach time, decides the lock.
        /// </summary>
        public static bool GetDisabledForSubscription(DependencyObject obj)
        {
            return (bool)obj.GetValue(DisabledForSubscriptionProperty);
        }

        public static void SetDisabledForSubscription(DependencyObject obj, bool value)
        {
            obj.SetValue(DisabledForSubscriptionProperty, value);
        }

        private static void OnDisabledForSubscriptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        { 
            // Only a FrameworkElement exposes DataContextChanged; any other dependency object is
            // ignored.
            if (d is FrameworkElement)
            {
                FrameworkElement fe = (FrameworkElement)d;
                
                // The handler is added whenever the value changes, true or false, so a false value
                // still hooks the control and leads to explicit unlocking.
                fe.DataContextChanged += OnDataContextChanged;
            }
        }

        private static void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        { 
            FrameworkElement senderObject = sender as FrameworkElement;
            if( senderObject == null) return;

            //Toggle the enabled state of the control
            qtProduct modelObject = null;
            // Resolution order is product, then price-list entry, then custom property, and the
            // first non-null result wins. For example, a qtPriceListPrice context fails this cast
            // and resolves through AssociatedProduct instead.
            modelObject = senderObject.DataContext as qtProduct;
            if (modelObject == null)
            {
                qtPriceListPrice priceListItem = senderObject.DataContext as qtPriceListPrice;
                modelObject = priceListItem?.AssociatedProduct;
            }

            if (modelObject == null)
            {
                qtCustomProductProperty customProp = senderObject.DataContext as qtCustomProductProperty;
                modelObject = customProp?.Parent;
            }

            // All three conditions must hold to lock the control. An unresolved context, or a null
            // or empty FromSubscription, falls through to the else branch and unlocks it.
            if (GetDisabledForSubscription(senderObject) && modelObject != null && !string.IsNullOrEmpty(modelObject.FromSubscription))
            {
                // The type checks stop at the first match, and a control matching none of them is
                // left unchanged.
                if (sender is TextBox)
                    ((TextBox)sender).IsReadOnly = true;
                else if (sender is Button)
                    ((Button)sender).IsEnabled = false;
                else if (sender is RadioButton)
                    ((RadioButton)sender).IsEnabled = false;
                else if (sender is ComboBox)
                    ((ComboBox)sender).IsEnabled = false;
                else if (sender is CheckBox)
                    ((CheckBox)sender).IsEnabled = false;
                else if (sender is RadGridView)
                    ((RadGridView)sender).IsReadOnly = true;
                else if (sender is RadComboBox)
                    ((RadComboBox)sender).IsEnabled = false;
                else if (sender is RadSQLiteAutoCompleteDropdownBox)
                    ((RadSQLiteAutoCompleteDropdownBox)sender).IsEnabled = false;
                else if( sender is RadSQLiteAutoCompleteBox)
                    ((RadSQLiteAutoCompleteBox)sender).IsEnabled = false;
                else if (sender is PriceListUI.PriceEditControl)
                    ((PriceListUI.PriceEditControl)sender).IsReadOnly = true;
                else if (sender is PriceListUI.ScrollerAwarePriceEdit)
                    ((PriceListUI.PriceEditControl)sender).IsReadOnly = true;
            }
            else
            {
                // Mirrors the locking branch, restoring editability or enabled state for the same
                // control types.
                if (sender is TextBox)
                    ((TextBox)sender).IsReadOnly = false;
                else if (sender is Button)
                    ((Button)sender).IsEnabled = true;
                else if (sender is RadioButton)
                    ((RadioButton)sender).IsEnabled = true;
                else if (sender is ComboBox)
                    ((ComboBox)sender).IsEnabled = true;
                else if (sender is CheckBox)
                    ((CheckBox)sender).IsEnabled = true;
                else if (sender is RadGridView)
                    ((RadGridView)sender).IsReadOnly = false;
                else if (sender is RadComboBox)
                    ((RadComboBox)sender).IsEnabled = true;
                else if (sender is RadSQLiteAutoCompleteDropdownBox)
                    ((RadSQLiteAutoCompleteDropdownBox)sender).IsEnabled = true;
                else if (sender is RadSQLiteAutoCompleteBox)
                    ((RadSQLiteAutoCompleteBox)sender).IsEnabled = true;
                else if (sender is PriceListUI.PriceEditControl)
                    ((PriceListUI.PriceEditControl)sender).IsReadOnly = false;
                else if (sender is PriceListUI.ScrollerAwarePriceEdit)
                    ((PriceListUI.PriceEditControl)sender).IsReadOnly = false;
            }
        }
    }
}
