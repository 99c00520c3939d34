// Stand-in for Microsoft.Xaml.Behaviors: Behavior, Behavior<T>, BehaviorCollection and
// Interaction.Behaviors (the attached collection that attaches behaviors to an element).
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// This Behavior derives from DependencyObject rather than Animatable, as it does in
    /// Microsoft.Xaml.Behaviors. It therefore gets no inheritance context, so a Binding on a
    /// behavior's own properties finds no DataContext or ElementName source here.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        private readonly Type associatedType;

        protected Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        protected DependencyObject AssociatedObjectBase { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == this.AssociatedObjectBase)
            {
                return;
            }
            if (this.AssociatedObjectBase != null)
            {
                throw new InvalidOperationException("A behavior can be attached to one object only.");
            }
            if (dependencyObject != null && !this.associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException($"This behavior can only be attached to a {this.associatedType.Name}.");
            }
            this.AssociatedObjectBase = dependencyObject;
            this.OnAttached();
        }

        public void Detach()
        {
            this.OnDetaching();
            this.AssociatedObjectBase = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected T AssociatedObject
        {
            get { return (T)this.AssociatedObjectBase; }
        }
    }

    /// <summary>The behaviors of one element; adding one attaches it, removing one detaches it.</summary>
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        internal BehaviorCollection(DependencyObject owner)
        {
            this.Owner = owner;
        }

        public DependencyObject Owner { get; }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(this.Owner);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, Behavior item)
        {
            this[index].Detach();
            base.SetItem(index, item);
            item.Attach(this.Owner);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.Detach();
            }
            base.ClearItems();
        }
    }

    /// <summary>
    /// Only GetBehaviors is offered. Interaction.GetTriggers and the trigger and action types of
    /// Microsoft.Xaml.Behaviors are absent from this stub.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
