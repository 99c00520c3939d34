// Stand-in for Prism (Prism.Events): EventAggregator, PubSubEvent / PubSubEvent<T>,
// SubscriptionToken and ThreadOption, written from the program's calls. Subscribers are held
// weakly unless keepSubscriberReferenceAlive is true, and are called on the publisher's thread,
// the UI thread (the synchronization context the aggregator was created on; the publisher's
// thread when it had none) or the thread pool.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread,
    }

    public sealed class SubscriptionToken : IEquatable<SubscriptionToken>, IDisposable
    {
        private readonly Guid token = Guid.NewGuid();
        private Action<SubscriptionToken> unsubscribeAction;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribeAction)
        {
            this.unsubscribeAction = unsubscribeAction;
        }

        public bool Equals(SubscriptionToken other)
        {
            return other != null && this.token == other.token;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as SubscriptionToken);
        }

        public override int GetHashCode()
        {
            return this.token.GetHashCode();
        }

        /// <summary>Unsubscribes the subscription this token stands for.</summary>
        public void Dispose()
        {
            this.unsubscribeAction?.Invoke(this);
            this.unsubscribeAction = null;
        }
    }

    /// <summary>A delegate held strongly, or weakly through its target.</summary>
    internal sealed class DelegateReference
    {
        private readonly Delegate strong;
        private readonly WeakReference weakTarget;
        private readonly MethodInfo method;
        private readonly Type delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (keepReferenceAlive || @delegate.Target == null)
            {
                this.strong = @delegate;
            }
            else
            {
                this.weakTarget = new WeakReference(@delegate.Target);
                this.method = @delegate.GetMethodInfo();
                this.delegateType = @delegate.GetType();
            }
        }

        /// <summary>The delegate, or null once a weakly held target has been collected.</summary>
        public Delegate Target
        {
            get
            {
                if (this.strong != null)
                {
                    return this.strong;
                }
                object target = this.weakTarget.Target;
                return target == null ? null : this.method.CreateDelegate(this.delegateType, target);
            }
        }

        public bool Matches(Delegate @delegate)
        {
            if (this.strong != null)
            {
                return this.strong.Equals(@delegate);
            }
            return this.weakTarget.Target == @delegate.Target && this.method.Equals(@delegate.GetMethodInfo());
        }
    }

    internal sealed class Subscription
    {
        public Subscription(DelegateReference action, DelegateReference filter, ThreadOption threadOption, SubscriptionToken token)
        {
            this.Action = action;
            this.Filter = filter;
            this.ThreadOption = threadOption;
            this.Token = token;
        }

        public DelegateReference Action { get; }
        public DelegateReference Filter { get; }
        public ThreadOption ThreadOption { get; }
        public SubscriptionToken Token { get; }
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        /// <summary>The context UIThread subscribers are called on; set by the aggregator.</summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        internal SubscriptionToken InternalSubscribe(Delegate action, Delegate filter, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var token = new SubscriptionToken(this.Unsubscribe);
            var subscription = new Subscription(
                new DelegateReference(action, keepSubscriberReferenceAlive),
                filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive),
                threadOption,
                token);
            lock (this.subscriptions)
            {
                this.subscriptions.Add(subscription);
            }
            return token;
        }

        /// <summary>Calls each live subscriber whose filter accepts the payload; dead ones are dropped.</summary>
        internal void InternalPublish(Action<Delegate> invoke, Func<Delegate, bool> accepts)
        {
            List<(Subscription, Delegate, Delegate)> live = new List<(Subscription, Delegate, Delegate)>();
            lock (this.subscriptions)
            {
                for (int i = this.subscriptions.Count - 1; i >= 0; i--)
                {
                    var subscription = this.subscriptions[i];
                    var action = subscription.Action.Target;
                    Delegate filter = null;
                    if (subscription.Filter != null)
                    {
                        filter = subscription.Filter.Target;
                        if (filter == null)
                        {
                            action = null;
                        }
                    }
                    if (action == null)
                    {
                        this.subscriptions.RemoveAt(i);
                        continue;
                    }
                    live.Insert(0, (subscription, action, filter));
                }
            }

            foreach (var (subscription, action, filter) in live)
            {
                if (filter != null && !accepts(filter))
                {
                    continue;
                }
                switch (subscription.ThreadOption)
                {
                    // When the event has no synchronization context, a UIThread subscriber falls
                    // through to the default case and is called on the publisher's thread in this
                    // stub; Prism instead throws InvalidOperationException when a UIThread
                    // subscription is made on an aggregator that was not created on a UI thread.
                    case ThreadOption.UIThread when this.SynchronizationContext != null:
                        this.SynchronizationContext.Post(_ => invoke(action), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => invoke(action));
                        break;
                    default:
                        invoke(action);
                        break;
                }
            }
        }

        internal void InternalUnsubscribe(Delegate action)
        {
            lock (this.subscriptions)
            {
                var subscription = this.subscriptions.FirstOrDefault(s => s.Action.Matches(action));
                if (subscription != null)
                {
                    this.subscriptions.Remove(subscription);
                }
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (this.subscriptions)
            {
                this.subscriptions.RemoveAll(s => s.Token.Equals(token));
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (this.subscriptions)
            {
                return this.subscriptions.Any(s => s.Token.Equals(token));
            }
        }
    }

    /// <summary>An event with no payload.</summary>
    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread, false);
        }

        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption)
        {
            return this.Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(Action action, bool keepSubscriberReferenceAlive)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        public virtual SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return this.InternalSubscribe(action, null, threadOption, keepSubscriberReferenceAlive);
        }

        public virtual void Publish()
        {
            this.InternalPublish(a => ((Action)a)(), null);
        }

        public virtual void Unsubscribe(Action subscriber)
        {
            this.InternalUnsubscribe(subscriber);
        }
    }

    /// <summary>An event carrying a payload of type TPayload.</summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread, false, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, Predicate<TPayload> filter)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread, false, filter);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return this.Subscribe(action, threadOption, false, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return this.Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            return this.InternalSubscribe(action, filter, threadOption, keepSubscriberReferenceAlive);
        }

        public virtual void Publish(TPayload payload)
        {
            this.InternalPublish(a => ((Action<TPayload>)a)(payload), f => ((Predicate<TPayload>)f)(payload));
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            this.InternalUnsubscribe(subscriber);
        }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>Hands out one instance of each event type; events get the synchronization context
    /// of the thread the aggregator was created on, for UIThread subscribers.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (this.events)
            {
                if (!this.events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = this.synchronizationContext };
                    this.events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }
}
