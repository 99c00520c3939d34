/*
 * Collects calculation messages and message clears for a quote, its options, payment options and
 * products during a calculation, and writes them into those objects' message collections only when
 * Finalise runs. Callers name their targets by option name, by option and payment option name
 * pair, or by product unique ID, and these names resolve through lookups built lazily over the
 * quote. Prepare must run before each calculation to drop the previous run's pending work and
 * force the lookups to be rebuilt. Finalise then applies the clear-all request, the queued group
 * clears and the pending messages, in that order.
 */
using System.Windows.Threading;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using SytaBex.Models.CalculationMessages;
using QuoteTemplateGenerator.Services;

namespace Quoter.Services
{
    public class CalcMessageService : ICalcMessageService
    {
        qtQuote quote;
        /// <summary>
        /// Optional gate that receives the apply step; when set, Finalise hands the work to it
        /// instead of running it directly, and the bool it returns is not used.
        /// </summary>
        private readonly Func<Action, bool>? tryFinalise;
        /// <summary>
        /// Pending messages per target container, keyed by the container object itself;
        /// MessagesForContainer creates a set on the first save to a container.
        /// </summary>
        private readonly Dictionary<ICalculationMessageContainer, PendingMessageSet> containerMessages = new();
        private readonly List<PendingMessageClear> pendingMessageClears = new();
        private readonly Dictionary<string, qtOption> optionsByName = new(StringComparer.Ordinal);
        /// <summary>
        /// Keyed by the owning option name and the payment option name together, so equal payment
        /// option names under different options stay distinct.
        /// </summary>
        private readonly Dictionary<(string OptionName, string PaymentOptionName), PaymentOption> paymentOptionsByName = new();
        private readonly Dictionary<string, qtProduct> productsByUniqueId = new(StringComparer.Ordinal);
        /// <summary>
        /// False until the first Find call after Prepare, so the lookups reflect the quote as it is
        /// at calculation time rather than at construction.
        /// </summary>
        private bool lookupsBuilt;
        /// <summary>
        /// Set by ClearAllMessages and reset only by Prepare; when set, messages on every reachable
        /// container are removed before the queued clears and saves are applied.
        /// </summary>
        private bool clearAllMessages;

        public CalcMessageService(qtQuote qt, Func<Action, bool>? tryFinalise = null)
        {
            quote = qt;
            this.tryFinalise = tryFinalise;
        }

        /// <summary>
        /// Call before each calculation run: discards a previous run's pending saves and clears,
        /// and invalidates the lookups so options or products added since then can be found.
        /// </summary>
        internal void Prepare()
        {
            containerMessages.Clear();
            pendingMessageClears.Clear();
            clearAllMessages = false;
            lookupsBuilt = false;
        }

        private void EnsureLookups()
        {
            if (lookupsBuilt)
                return;

            BuildLookups();
            lookupsBuilt = true;
        }

        /// <summary>
        /// Null options, payment options and products are skipped, as are options or payment
        /// options with blank names. For a duplicate name or ID the first one met wins. Products
        /// are indexed at top level and through FlattenedChildren, so a nested product is found by
        /// ID without walking the tree. A null quote or option list leaves every lookup empty, and
        /// then every Find returns null.
        /// </summary>
        private void BuildLookups()
        {
            optionsByName.Clear();
            paymentOptionsByName.Clear();
            productsByUniqueId.Clear();

            if (quote?.Options == null)
                return;

            foreach (var option in quote.Options)
            {
                if (option == null)
                    continue;

                if (!string.IsNullOrWhiteSpace(option.Name) && !optionsByName.ContainsKey(option.Name))
                {
                    optionsByName.Add(option.Name, option);
                }

                if (option.PaymentOptions != null)
                {
                    foreach (var paymentOption in option.PaymentOptions)
                    {
                        if (paymentOption == null || string.IsNullOrWhiteSpace(option.Name) || string.IsNullOrWhiteSpace(paymentOption.Name))
                            continue;

                        var key = (option.Name, paymentOption.Name);
                        if (!paymentOptionsByName.ContainsKey(key))
                        {
                            paymentOptionsByName.Add(key, paymentOption);
                        }
                    }
                }

                if (option.Products == null)
                    continue;

                foreach (var product in option.Products)
                {
                    IndexProduct(product);
                    if (product?.FlattenedChildren == null)
                        continue;

                    foreach (var child in product.FlattenedChildren)
                    {
                        IndexProduct(child);
                    }
                }
            }
        }

        private void IndexProduct(qtProduct product)
        {
            string? key = product?.UniqueID?.ToString();
            if (!string.IsNullOrWhiteSpace(key) && !productsByUniqueId.ContainsKey(key))
            {
                productsByUniqueId.Add(key, product!);
            }
        }

        /// <summary>
        /// When called off the dispatcher thread it re-enters itself synchronously through
        /// Dispatcher.Invoke, so the apply step starts on that thread. With no running Application
        /// it runs on the caller's thread.
        /// </summary>
        internal void Finalise()
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(Finalise);
                return;
            }

            // Try to get exclusive access to quote
            // There may be long-running bits in test quote generation where we need to do this
            if (tryFinalise != null)
            {
                tryFinalise(() => ApplyPendingChanges());
                return;
            }

            ApplyPendingChanges();
        }

        /// <summary>
        /// Order matters. A calculation that clears group X on a product and then saves a new X
        /// message leaves only the new message, because clears run before saves are applied.
        /// Pending state is not reset here; Prepare does that.
        /// </summary>
        private void ApplyPendingChanges()
        {
            if (clearAllMessages)
            {
                ApplyClearAllMessages();
            }

            foreach (var pendingClear in pendingMessageClears)
            {
                RemoveMessagesMatchingGroup(pendingClear.Container, pendingClear.GroupName);
            }

            foreach (var containerEntry in containerMessages)
            {
                ApplyMessages(containerEntry.Key, containerEntry.Value.Messages);
            }

        }

        private void QueueMessageClear(ICalculationMessageContainer container, string? groupName)
        {
            pendingMessageClears.Add(new PendingMessageClear
            {
                Container = container,
                GroupName = groupName
            });
        }

        /// <summary>
        /// Returns the container's existing pending set, or creates and registers an empty one, so
        /// all saves to one container in a run share one deduplicating set.
        /// </summary>
        private PendingMessageSet MessagesForContainer(ICalculationMessageContainer container)
        {
            if (containerMessages.TryGetValue(container, out var pendingSet))
            {
                return pendingSet;
            }

            var newSet = new PendingMessageSet();
            containerMessages[container] = newSet;
            return newSet;
        }

        /// <summary>
        /// A null or whitespace group removes every message on the container; otherwise only
        /// messages whose Group is exactly equal. Matches are copied to a list first so the live
        /// collection is not changed while being enumerated. Like Finalise, this marshals to the
        /// dispatcher thread when needed.
        /// </summary>
        private void RemoveMessagesMatchingGroup(ICalculationMessageContainer container, string? groupName)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(() => RemoveMessagesMatchingGroup(container, groupName));
                return;
            }

            var messages = container.CalculationMessages;
            if (messages == null)
                return;

            var toRemove = messages.Where(m => m.Group == groupName || string.IsNullOrWhiteSpace(groupName)).ToList();
            foreach (var message in toRemove)
            {
                messages.Remove(message);
            }
        }

        // Build lookup from ID to underlying objects e.g. a message links to an option, to save opening 
        // a test quote and delving into the structures to find the option by name.  Only thing is, it's hard to find the
        // "current option", as no link to the screen from this level.
        // In any case performance here isn't so critical, as it's only done at calculation phase, and after the grid
        // has been loaded with the existing order of items.

        private qtOption? FindOption(string? name)
        {
            // A null argument returns null without building the lookups; option names match
            // ordinally and are case-sensitive.
            if (name == null)
                return null;

            EnsureLookups();
            return optionsByName.TryGetValue(name, out var option) ? option : null;
        }

        private PaymentOption? FindPaymentOption(string? optionName, string? name)
        {
            if (optionName == null || name == null)
                return null;

            EnsureLookups();
            return paymentOptionsByName.TryGetValue((optionName, name), out var option) ? option : null;
        }

        private qtProduct? FindProduct(string? uniqueId)
        {
            if (uniqueId == null)
                return null;

            EnsureLookups();
            return productsByUniqueId.TryGetValue(uniqueId, out var product) ? product : null;
        }

        public void ClearAllMessages()
        {
            clearAllMessages = true;
        }

        /// <summary>
        /// Reaches the quote, options, payment options, each option's top-level products and their
        /// FlattenedChildren.
        /// </summary>
        private void ApplyClearAllMessages()
        {
            // A null group is passed throughout, so messages go regardless of group; the quote
            // itself is cleared even when Options is null.
            if (quote == null)
                return;

            // Clear quote messages
            RemoveMessagesMatchingGroup(quote, null);

            // Clear all option messages
            if (quote.Options == null)
                return;

            foreach (var option in quote.Options)
            {
                if (option == null)
                    continue;

                RemoveMessagesMatchingGroup(option, null);

                // Clear payment option messages
                if (option.PaymentOptions != null)
                {
                    foreach (var paymentOption in option.PaymentOptions)
                    {
                        if (paymentOption != null)
                            RemoveMessagesMatchingGroup(paymentOption, null);
                    }
                }

                // Clear product messages
                if (option.Products != null)
                {
                    foreach (var product in option.Products)
                    {
                        if (product != null)
                            RemoveMessagesMatchingGroup(product, null);

                        if (product?.FlattenedChildren == null)
                            continue;

                        foreach (var child in product.FlattenedChildren)
                        {
                            if (child != null)
                                RemoveMessagesMatchingGroup(child, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unknown names are ignored without error, and a blank group clears all of the payment
        /// option's messages when applied.
        /// </summary>
        public void ClearMessagesFromPaymentOption(string quoteOptionName, string paymentOptionName, string group)
        {
            var paymentOption = FindPaymentOption(quoteOptionName, paymentOptionName);
            if (paymentOption != null)
            {
                QueueMessageClear(paymentOption, group);
            }
        }

        public void ClearMessagesFromProduct(string productUniqueID, string group)
        {
            var product = FindProduct(productUniqueID);
            if (product != null)
            {
                QueueMessageClear(product, group);
            }
        }

        public void ClearMessagesFromQuote(string group)
        {
            QueueMessageClear(quote, group);
        }

        public void ClearMessagesFromQuoteOption(string quoteOptionName, string group)
        {
            var option = FindOption(quoteOptionName);
            if (option != null)
            {
                QueueMessageClear(option, group);
            }
        }

        /// <summary>
        /// Key is not copied: this runs only when target and source already share Key and Group,
        /// and updating the existing instance keeps its place in the collection.
        /// </summary>
        private static void CopyMessageValues(CalculationMessage target, CalculationMessage source)
        {
            target.Message = source.Message;
            target.MessageType = source.MessageType;
            target.Group = source.Group;
            target.Description = source.Description;
            target.TimeStamp = source.TimeStamp;
        }

        /// <summary>
        /// Existing messages with a non-blank Key are indexed by (Key, Group), and the first one
        /// wins. A pending keyed message that matches overwrites that instance's values instead of
        /// being added; otherwise it is appended and indexed. Messages with blank keys are always
        /// appended. For example, given an existing ("Price", "Totals") message, a pending
        /// ("Price", "Totals") updates it in place, while a pending ("Price", "Tax") is appended.
        /// </summary>
        private static void ApplyMessages(ICalculationMessageContainer messageContainer, IEnumerable<CalculationMessage> pendingMessages)
        {
            // no need for thread-safe collection here, as we're already encapsulated in a single thread
            var containerMessages = messageContainer.CalculationMessages;
            var messagesByKey = new Dictionary<(string Key, string? Group), CalculationMessage>();

            foreach (var existingMessage in containerMessages)
            {
                if (string.IsNullOrWhiteSpace(existingMessage.Key))
                    continue;

                var messageKey = (existingMessage.Key, existingMessage.Group);
                if (!messagesByKey.ContainsKey(messageKey))
                {
                    messagesByKey.Add(messageKey, existingMessage);
                }
            }

            foreach (var pendingMessage in pendingMessages)
            {
                if (!string.IsNullOrWhiteSpace(pendingMessage.Key))
                {
                    var messageKey = (pendingMessage.Key, pendingMessage.Group);
                    if (messagesByKey.TryGetValue(messageKey, out var existingMessage))
                    {
                        CopyMessageValues(existingMessage, pendingMessage);
                        continue;
                    }

                    messagesByKey.Add(messageKey, pendingMessage);
                }

                containerMessages.Add(pendingMessage);
            }
        }

        private void AddOrReplaceMessage(ICalculationMessageContainer messageContainer, CalculationMessage message)
        {
            MessagesForContainer(messageContainer).AddOrReplace(message);
        }

        /// <summary>
        /// A message for an option or payment option that cannot be found is dropped without error;
        /// the other Save methods behave the same way.
        /// </summary>
        public void SaveMessageToPaymentOption(CalculationMessage message, string quoteOptionName, string paymentOptionName)
        {
            var paymentOption = FindPaymentOption(quoteOptionName, paymentOptionName);
            if (paymentOption != null)
            {
                AddOrReplaceMessage(paymentOption, message);
            }
        }

        public void SaveMessageToProduct(CalculationMessage message, string productUniqueID)
        {
            var product = FindProduct(productUniqueID);
            if (product != null)
            {
                AddOrReplaceMessage(product, message);
            }
        }

        public void SaveMessageToQuote(CalculationMessage message)
        {
            AddOrReplaceMessage(quote, message);
        }

        public void SaveMessageToQuoteOption(CalculationMessage message, string quoteOptionName)
        {
            var option = FindOption(quoteOptionName);
            if (option != null)
            {
                AddOrReplaceMessage(option, message);
            }
        }

        /// <summary>
        /// A queued group clear; a null or whitespace GroupName means clear every message on
        /// Container.
        /// </summary>
        private sealed class PendingMessageClear
        {
            internal ICalculationMessageContainer Container { get; set; } = null!;
            internal string? GroupName { get; set; }
        }

        /// <summary>
        /// Keyed messages are deduplicated by (Key, Group). A later save with the same pair copies
        /// its values into the first instance, so Messages keeps one entry, at the first position,
        /// holding the latest values. Messages without a key are never deduplicated.
        /// </summary>
        private sealed class PendingMessageSet
        {
            private readonly Dictionary<(string Key, string? Group), CalculationMessage> keyedMessages = new();

            internal IList<CalculationMessage> Messages { get; } = new List<CalculationMessage>();

            internal void AddOrReplace(CalculationMessage message)
            {
                if (string.IsNullOrWhiteSpace(message.Key))
                {
                    Messages.Add(message);
                    return;
                }

                var messageKey = (message.Key, message.Group);
                if (keyedMessages.TryGetValue(messageKey, out var existingMessage))
                {
                    CopyMessageValues(existingMessage, message);
                    return;
                }

                keyedMessages.Add(messageKey, message);
                Messages.Add(message);
            }
        }
    }
}
