/*
 * Keeps Global.LastUserActivity at the time of the latest mouse move or key press inside the
 * element this behaviour is attached to, starting from the moment it attaches.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Input;

namespace Quoter.UtilityClasses
{
    public class UserActivityTrackingBehavior : Behavior<UIElement>, IDisposable
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            Global.LastUserActivity = DateTime.Now;
            // Preview events tunnel down from the root, so these handlers run before the controls
            // inside the element see the input. The weak event manager keeps the element from
            // holding the behaviour alive.
            WeakEventManager<UIElement, MouseEventArgs>.AddHandler(this.AssociatedObject, "PreviewMouseMove", this.Window_PreviewMouseMove);
            WeakEventManager<UIElement, KeyEventArgs>.AddHandler(this.AssociatedObject, "PreviewKeyDown", this.Window_PreviewKeyDown);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            Cleanup();
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Global.LastUserActivity = DateTime.Now;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Global.LastUserActivity = DateTime.Now;
        }

        private void Cleanup()
        {
            WeakEventManager<UIElement, MouseEventArgs>.RemoveHandler(this.AssociatedObject, "PreviewMouseMove", this.Window_PreviewMouseMove);
            WeakEventManager<UIElement, KeyEventArgs>.RemoveHandler(this.AssociatedObject, "PreviewKeyDown", this.Window_PreviewKeyDown);
        }

        /// <summary>
        /// Removes the same handlers as OnDetaching, so tracking can also be stopped without
        /// detaching the behaviour.
        /// </summary>
        public void Dispose()
        {
            Cleanup();
        }
    }
}
