/*
 * Disables controls, or makes them read-only, while their quote's revision is locked and the
 * current user cannot approve that quote. Setting DisabledWhenLocked hooks DataContextChanged and
 * Loaded, which call UpdateSubscription. That method finds the owning qtQuote through the
 * DataContext or ancestors, subscribes to its LockedChanged event and stores the subscription in a
 * per-element table. Every refresh goes through EnableOrDisable, which works out the lock state
 * and passes it to an action chosen from the control's type chain. Unloaded removes the
 * subscription and the table entry.
 */
using Quoter.Controls;
using Quoter.Extensions;
using Quoter.QuoteView.ClientView;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Quoter.QuoteView
{
    public static class QuoteLockedBehaviour
    {
        /// <summary>
        /// Defaults to false. EnableOrDisable reads the current value on each refresh, so false
        /// leaves the element enabled even on a locked quote.
        /// </summary>
        public static readonly DependencyProperty DisabledWhenLockedProperty = DependencyProperty.RegisterAttached(
            "DisabledWhenLocked", typeof(bool), typeof(QuoteLockedBehaviour), new UIPropertyMetadata(false, OnDisabledWhenLockedChanged));

        public static bool GetDisabledWhenLocked(DependencyObject obj)
        {
            return (bool)obj.GetValue(DisabledWhenLockedProperty);
        }

        public static void SetDisabledWhenLocked(DependencyObject obj, bool value)
        {
            obj.SetValue(DisabledWhenLockedProperty, value);
        }

        /// <summary>
        /// The table holds its keys weakly, so an entry does not keep its element alive.
        /// </summary>
        private static readonly ConditionalWeakTable<FrameworkElement, ElementContext> _contexts = new ConditionalWeakTable<FrameworkElement, ElementContext>();

        private static void OnDisabledWhenLockedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement fe)
            {
                fe.DataContextChanged += OnDataContextChanged;
                fe.Loaded += OnElementLoaded;
                fe.Unloaded += OnElementUnloaded;
            }
        }

        private static void OnElementUnloaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement element)) return;

            // remove subscription and stored context when control is unloaded
            if (_contexts.TryGetValue(element, out var ctx))
            {
                // The handler closure references the element, so detaching it stops the quote from
                // keeping the element reachable. Loaded subscribes again later.
                if (ctx.Quote != null) ctx.Quote.LockedChanged -= ctx.Handler;
                _contexts.Remove(element);
            }
        }

        private static void OnElementLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement element)) return;

            // attempt to subscribe when the visual tree is realized (DataContext might be ready by then)
            UpdateSubscription(element);
        }

        // map control types to an action that enables/disables them. Keys can be base types; lookup walks the runtime type chain.
        private static readonly Dictionary<Type, Action<object, bool>> QuoteLockedActions = new Dictionary<Type, Action<object, bool>>
        {
            { typeof(TextBox), (o, l) => { if ((o as TextBox).IsEnabled != !l) (o as TextBox).IsEnabled = !l; } },
            { typeof(CurrencyAwareTextBox), (o, l) => { if ((o as CurrencyAwareTextBox).IsReadOnly != l) (o as CurrencyAwareTextBox).IsReadOnly = l; } },
            { typeof(AutoSelectTextBox), (o, l) => { if ((o as AutoSelectTextBox).IsReadOnly != l) (o as AutoSelectTextBox).IsReadOnly = l; } },
            { typeof(Button), (o, l) => { if ((o as Button).IsEnabled != !l) (o as Button).IsEnabled = !l; } },
            { typeof(ImageButton), (o, l) => { if ((o as ImageButton).IsEnabled != !l) (o as ImageButton).IsEnabled = !l; } },
            { typeof(RadioButton), (o, l) => { if ((o as RadioButton).IsEnabled != !l) (o as RadioButton).IsEnabled = !l; } },
            { typeof(ComboBox), (o, l) => { if ((o as ComboBox).IsEnabled != !l) (o as ComboBox).IsEnabled = !l; } },
            { typeof(CheckBox), (o, l) => { if ((o as CheckBox).IsEnabled != !l) (o as CheckBox).IsEnabled = !l; } },
            { typeof(RadGridView), (o, l) => { if ((o as RadGridView).IsReadOnly != l) (o as RadGridView).IsReadOnly = l; if ((o as RadGridView).IsEnabled != !l) (o as RadGridView).IsEnabled = !l; } },
            { typeof(EllipsesMenuButton), (o, l) => { if ((o as EllipsesMenuButton).IsEnabled != !l) (o as EllipsesMenuButton).IsEnabled = !l; } },
            { typeof(RadComboBox), (o, l) => { if ((o as RadComboBox).IsEnabled != !l) (o as RadComboBox).IsEnabled = !l; } },
            { typeof(RadMultiColumnComboBox), (o, l) => { if ((o as RadMultiColumnComboBox).IsEnabled != !l) (o as RadMultiColumnComboBox).IsEnabled = !l; } },
            { typeof(RadSQLiteAutoCompleteDropdownBox), (o, l) => { if ((o as RadSQLiteAutoCompleteDropdownBox).IsEnabled != !l) (o as RadSQLiteAutoCompleteDropdownBox).IsEnabled = !l; } },
            { typeof(RadSQLiteAutoCompleteBox), (o, l) => { if ((o as RadSQLiteAutoCompleteBox).IsEnabled != !l) (o as RadSQLiteAutoCompleteBox).IsEnabled = !l; } },
            { typeof(RadWatermarkTextBox), (o, l) => { if ((o as RadWatermarkTextBox).IsEnabled != !l) (o as RadWatermarkTextBox).IsEnabled = !l; } },
            { typeof(RadMaskedInputBase), (o, l) => { if ((o as RadMaskedInputBase).IsEnabled != !l) (o as RadMaskedInputBase).IsEnabled = !l; } },
            { typeof(RadMaskedNumericInput), (o, l) => { if ((o as RadMaskedNumericInput).IsEnabled != !l) (o as RadMaskedNumericInput).IsEnabled = !l; } },
            { typeof(RadDateTimePicker), (o, l) => { if ((o as RadDateTimePicker).IsEnabled != !l) (o as RadDateTimePicker).IsEnabled = !l; } },
            { typeof(RadDatePicker), (o, l) => { if ((o as RadDatePicker).IsEnabled != !l) (o as RadDatePicker).IsEnabled = !l; } },
            { typeof(RadButton), (o, l) => { if ((o as RadButton).IsEnabled != !l) (o as RadButton).IsEnabled = !l; } },
            { typeof(RadExpander), (o, l) => { if ((o as RadExpander).IsEnabled != !l) (o as RadExpander).IsEnabled = !l; } },
            { typeof(QuoteView.CalcMessagesView.CalcMessagesControl), (o, l) => { if ((o as QuoteView.CalcMessagesView.CalcMessagesControl).IsEnabled != !l) (o as QuoteView.CalcMessagesView.CalcMessagesControl).IsEnabled = !l; } },
        };

        /// <summary>
        /// Starts at the element's own type and returns the first registered action up the
        /// base-type chain. A type with its own entry wins over any listed ancestor. Returns null
        /// when nothing in the chain is registered.
        /// </summary>
        private static Action<object, bool> GetActionForType(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                if (QuoteLockedActions.TryGetValue(t, out var a)) return a;
            }
            return null;
        }

        /// <summary>
        /// Reconciles the stored subscription with the quote the element now resolves to. The same
        /// quote only refreshes state, a different quote is unsubscribed first, and no quote leaves
        /// the element untracked.
        /// </summary>
        private static void UpdateSubscription(FrameworkElement el)
        {
            ElementContext ctx;
            var quote = GetQuoteDataContext(el);

            // Entries are stored only after the null-quote return below, so existing.Quote is
            // never null here.
            if (_contexts.TryGetValue(el, out var existing))
            {
                if (existing.Quote == quote)
                {
                    // same quote - just update state
                    EnableOrDisable(el, existing);
                    return;
                }

                // unsubscribe old
                existing.Quote.LockedChanged -= existing.Handler;
                _contexts.Remove(el);
            }

            // The old entry is already gone, so the element keeps its current enabled state and
            // gets no further lock updates.
            if (quote == null)
            {
                // nothing to subscribe to yet
                return;
            }

            // determine action for the most-derived type
            var act = GetActionForType(el.GetType());

            // create per-element context and subscribe
            ctx = new ElementContext
            {
                Quote = quote,
                Action = act
            };

            // Captures el and ctx so that each LockedChanged event re-evaluates just this element.
            // The same delegate is kept in ctx.Handler so that it can be removed later.
            ctx.Handler = (qo, ea) => EnableOrDisable(el, ctx);

            quote.LockedChanged += ctx.Handler;

            _contexts.AddOrUpdate(el, ctx);

            // initial state
            EnableOrDisable(el, ctx);
        }

        /// <summary>
        /// Holds the quote being watched, the delegate registered on it, and the control-specific
        /// action, which is null for unregistered types.
        /// </summary>
        private class ElementContext
        {
            public qtQuote Quote { get; set; }
            public EventHandler Handler { get; set; }
            public Action<object, bool> Action { get; set; }
        }

        /// <summary>
        /// Checks the element's own DataContext for qtQuote, qtProduct, ClientViewModel or
        /// qtOption, in that order, and otherwise recurses to the parent. The walk returns null at
        /// the root or at a RadGridView ancestor.
        /// </summary>
        private static qtQuote GetQuoteDataContext(DependencyObject e)
        {
            if (e is FrameworkElement f)
            {
                if (f.DataContext is qtQuote q) return q;
                // Whatever the branch, a product with ParentCount 0 yields its option's parent
                // (null without an Option), and any other count yields null. A product DataContext
                // never falls through to the parent walk.
                if (f.DataContext is qtProduct p) { if (HelperFunctions.TryFindParent<RadGridView>(e) != null && p.ParentCount == 0) return p.Option?.Parent; if (p.ParentCount != 0) return null; return p.Option?.Parent; }
                if (f.DataContext is ClientViewModel cvm) return cvm.Quote;
                if (f.DataContext is qtOption o) return o.Parent;
            }

            var parent = HelperFunctions.GetParentObject(e);
            if (parent == null) return null;
            if (parent is RadGridView) return null;
            return GetQuoteDataContext(parent);
        }

        private static void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is FrameworkElement f)
            {
                UpdateSubscription(f);
            }
        }

        private static void EnableOrDisable(FrameworkElement element, ElementContext context)
        {
            // With no quote, or no action for this control type, the element is left unchanged.
            if (element == null || context?.Quote == null) return;

            var lockApplies = true;

            var customFieldViewModel = element.GetDataContextObject<CustomFieldViewModel>();
            if (customFieldViewModel != null)
            {
                // A custom field marked EditableWhileLocked is exempt from locking.
                if (customFieldViewModel?.EditableWhileLocked ?? false) lockApplies = false;
            }

            // All four must hold. For example, a locked revision seen by a user with
            // CanApproveThisQuote true gives false, so the controls stay enabled. A missing
            // ApprovalInfo counts as unlocked.
            var disabled = lockApplies && GetDisabledWhenLocked(element) && (context.Quote.ApprovalInfo?.RevisionLocked ?? false) && !context.Quote.CanApproveThisQuote;

            try
            {
                if (context.Action != null)
                {
                    // defer to the control-specific action
                    context.Action(element, disabled);
                }

            }
            catch (Exception)
            {
                
            }

        }
    }
}
