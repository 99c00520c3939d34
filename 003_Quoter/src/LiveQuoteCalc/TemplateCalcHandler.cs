/*
 * Runs a debounced background pass, per quote, that feeds the quote's XML through each cached
 * live-message-calc template after a quote calculation completes. Template text comes from package
 * resources on save or on a completed load, and a template is kept only if its text contains the
 * live-message-calc flag set to true, yes or 1. Each quote has a state record with a cancellation
 * source, a generation number and commit timers. A new trigger cancels the waiting run and takes a
 * new generation, so only the newest generation can commit through the finalise callback handed to
 * QuoteFileCreator. During a run, calculation-message updates on the quote and its child objects
 * are suspended on the UI dispatcher and resumed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Quoter.Events;
using Quoter.Extensions;
using Quoter.LiveQuoteCalc;

namespace Quoter.LiveQuoteCalc
{
    /// <summary>
    /// Reference-counted suspension over an int the caller owns, so nested suspends stack and only
    /// the outermost transitions report true.
    /// </summary>
    public static class CalculationMessageSuspension
    {
        /// <summary>
        /// Returns true only for the 0 to 1 transition: two calls leave the count at 2, and only
        /// the first returns true.
        /// </summary>
        public static bool Suspend(ref int suspendCount)
        {
            return Interlocked.Increment(ref suspendCount) == 1;
        }

        /// <summary>
        /// Returns true only when this call takes the count from 1 to 0, and false when it is
        /// already zero or below, so extra resumes never push it negative.
        /// </summary>
        public static bool Resume(ref int suspendCount)
        {
            while (true)
            {
                var current = Volatile.Read(ref suspendCount);
                if (current <= 0)
                    return false;

                // If another thread changed the count between the read and the exchange, the
                // exchange fails and the loop reads again.
                if (Interlocked.CompareExchange(ref suspendCount, current - 1, current) == current)
                    return current == 1;
            }
        }

        public static bool IsSuspended(ref int suspendCount)
        {
            return Volatile.Read(ref suspendCount) > 0;
        }
    }


    /// <summary>
    /// Subscribes to <see cref="QuoteCalcCompleted"/> event, calculates quote content using all templates stored in <see cref="Global.Package.Resources"/> that are of type <see cref="qtPackageResource.PackageResouceType.QuoteTemplate"/>,
    /// putting the result into the quote (see <see cref="QuoteFileCreator.XSLTGenerateQuoteUsingContent(string, string, string?, int)"/> for where this takes place and the result is saved to file). Any copies of quote template are kept updated
    /// whenever <see cref="PackageSaved"/> is raised
    /// </summary>
    public class TemplateCalcHandler : IDisposable
    {

        /// <summary>
        /// The quiet period after the latest trigger before a run starts, and each new trigger
        /// inside it cancels the wait.
        /// </summary>
        const int DebounceDelayMS = 3000;
        /// <summary>
        /// Once a run's commit has been pending longer than this, new triggers stop cancelling it
        /// and set RerunRequested instead, so output still appears during continuous edits.
        /// </summary>
        const int MaxCommitDeferralMS = 15000;

        /// <summary>
        /// Shared across all quotes and incremented only under _calculationLock, so each started
        /// run gets a unique generation.
        /// </summary>
        long _nextCalculationGeneration = 0;

        readonly object _templateContentLock = new();
        /// <summary>
        /// The whole dictionary is replaced on save rather than changed in place, so the array
        /// copied under the lock stays consistent.
        /// </summary>
        Dictionary<string, string> _templateContent = new();
        readonly object _calculationLock = new();
        /// <summary>
        /// A quote has an entry while a run is waiting, running or pending commit; the run that
        /// finishes as the current generation removes it.
        /// </summary>
        readonly Dictionary<qtQuote, QuoteCalculationState> _calculationStates = new();

        public TemplateCalcHandler()
        {
            // Handled on a background thread, so the debounce delay and template runs stay off the
            // publishing thread.
            Global.EventAggregator.GetEvent<QuoteCalcCompleted>().Subscribe(async q => await OnQuoteCalculated(q), ThreadOption.BackgroundThread);
            Global.EventAggregator.GetEvent<PackageSaved>().Subscribe(OnPackageSaved);
            Global.EventAggregator.GetEvent<PackageLoadEvent>().Subscribe(OnPackageLoaded);
            Global.EventAggregator.GetEvent<UserLogoutEvent>().Subscribe(OnUserLogout);
        }

        private void OnUserLogout()
        {
            // After the clear, OnQuoteCalculated returns at once until a package save or load
            // fills the cache again.
            lock (_templateContentLock)
                _templateContent.Clear();

            lock (_calculationLock)
            {
                // Cancelling ends debounce waits with OperationCanceledException, and clearing the
                // map makes running passes fail the current-generation checks.
                foreach (var state in _calculationStates.Values)
                    state.Cancellation?.Cancel();
                _calculationStates.Clear();
            }
        }


        private async Task OnQuoteCalculated(qtQuote quote)
        {
            QuoteCalculationState state;
            long generation;
            KeyValuePair<string, string>[] templates;

            lock (_templateContentLock)
            {
                // With no live templates, the method returns before any state is created.
                if (_templateContent.Count == 0)
                    return;

                templates = _templateContent.ToArray();
            }

            // A quote that is already generating is skipped with no state or rerun recorded.
            if (quote.BusyGeneratingQuote)
                return;

            CancellationTokenSource cancellation;

            lock (_calculationLock)
            {
                if (!_calculationStates.TryGetValue(quote, out state))
                {
                    state = new QuoteCalculationState();
                    _calculationStates.Add(quote, state);
                }

                // The clock starts at the first trigger after a successful commit and keeps
                // running through cancelled attempts.
                state.AwaitingCommitSince ??= DateTime.UtcNow;

                // Example: triggers every 2 s keep cancelling runs, but once 15 s have passed
                // since AwaitingCommitSince, a trigger returns here and the last scheduled run
                // goes on to commit.
                if (state.CommitPending && DateTime.UtcNow - state.AwaitingCommitSince.Value > TimeSpan.FromMilliseconds(MaxCommitDeferralMS))
                {
                    // The pending run has been deferred too long: let it finish, then
                    // run again with the latest quote content.
                    state.RerunRequested = true;
                    return;
                }

                // Cancelling the old source stops its delay or semaphore wait, and the new
                // generation makes an already executing run fail its checks.
                state.Cancellation?.Cancel();
                cancellation = new CancellationTokenSource();
                state.Cancellation = cancellation;
                state.Generation = ++_nextCalculationGeneration;
                state.CommitPending = true;
                state.RerunRequested = false;
                generation = state.Generation;
            }

            try
            {
                await Task.Delay(DebounceDelayMS, cancellation.Token);

                // Only one run per quote executes at a time, and the token lets a superseded run
                // give up waiting.
                await state.ExecutionLock.WaitAsync(cancellation.Token);
                IReadOnlyList<SytaBex.Models.CalculationMessages.ICalculationMessageContainer>? suspendedContainers = null;
                try
                {
                    // Checked again after the wait, because a newer trigger or a logout may have
                    // arrived meanwhile.
                    if (!CanRunCalculation(quote, state, generation))
                        return;

                    suspendedContainers = SuspendCalculationMessageUpdates(quote);

                    QuoteFileCreator quoteCreator = new QuoteFileCreator();
                    quoteCreator.SetQuote(quote);

                    // QuoteFileCreator calls this before applying a result, and the closure binds
                    // this run's generation so stale output is refused.
                    quoteCreator.TryFinaliseCalculationMessages = applyChanges => TryFinaliseCalculationMessages(quote, state, generation, applyChanges);

                    var dispatcher = System.Windows.Application.Current?.Dispatcher;
                    // Serialises on the UI dispatcher when one exists and the caller is not
                    // already on it.
                    string quoteXML = dispatcher == null || dispatcher.CheckAccess()
                        ? quote.OutputToXMLString()
                        : await dispatcher.InvokeAsync(quote.OutputToXMLString);
                    quoteXML = quoteXML.RemoveInvalidXmlChars();

                    foreach (var template in templates)
                    {
                        // Checked before each template, so a superseded run stops between
                        // templates.
                        if (!CanRunCalculation(quote, state, generation))
                            return;

                        var templateName = template.Key;
                        var templateContent = template.Value;

                        await quoteCreator.XSLTGenerateQuoteUsingContent(quoteXML, templateContent, null, 0);
                    }
                }
                finally
                {
                    // The nested finally releases the semaphore even if resuming message updates
                    // throws.
                    try
                    {
                        ResumeCalculationMessageUpdates(suspendedContainers);
                    }
                    finally
                    {
                        state.ExecutionLock.Release();
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                bool rerunRequested = false;

                lock (_calculationLock)
                {
                    // Only a run that is still current clears the entry, so a superseded run
                    // leaves the newer run's state alone.
                    if (_calculationStates.TryGetValue(quote, out var currentState) &&
                        ReferenceEquals(currentState, state) &&
                        currentState.Generation == generation)
                    {
                        currentState.CommitPending = false;
                        rerunRequested = currentState.RerunRequested;
                        _calculationStates.Remove(quote);
                    }
                }

                cancellation.Dispose();

                if (rerunRequested)
                {
                    // The rerun goes through the debounce again and serialises fresh quote
                    // content.
                    _ = Task.Run(() => OnQuoteCalculated(quote));
                }
            }

        }

        /// <summary>
        /// Reads the map under the lock, since triggers and logout change it from other threads.
        /// </summary>
        private bool CanRunCalculation(qtQuote quote, QuoteCalculationState state, long generation)
        {
            lock (_calculationLock)
                return IsCurrentCalculationWithoutLock(quote, state, generation) && !quote.BusyGeneratingQuote;
        }

        private bool TryFinaliseCalculationMessages(qtQuote quote, QuoteCalculationState state, long generation, Action applyChanges)
        {
            // This is the commit-time gate used by QuoteFileCreator. If a newer recalc has
            // started, we intentionally skip applying this stale document. Do not reset the
            // pending clock from discarded attempts, otherwise rapid output-changing keystrokes
            // can keep every stale final step pending forever.
            lock (_calculationLock)
            {
                var current = IsCurrentCalculationWithoutLock(quote, state, generation);
                if (current)
                {
                    // CommitPending is cleared before the busy check, so a current run refused for
                    // BusyGeneratingQuote no longer defers later triggers.
                    state.CommitPending = false;
                }

                if (!current || quote.BusyGeneratingQuote)
                {
                    return false;
                }

                // applyChanges runs inside the lock, so the generation cannot change between the
                // check and the apply.
                applyChanges();
                //Success so clear the pending time, no more holds after this point
                state.AwaitingCommitSince = null;
                return true;
            }
        }

        /// <summary>
        /// Callers must already hold _calculationLock.
        /// </summary>
        private bool IsCurrentCalculationWithoutLock(qtQuote quote, QuoteCalculationState state, long generation)
        {
            return _calculationStates.TryGetValue(quote, out var current) &&
                   ReferenceEquals(current, state) &&
                   current.Generation == generation;
        }

        /// <summary>
        /// If suspension fails, for example when the dispatcher call throws, every collected
        /// container is resumed before the exception is rethrown.
        /// </summary>
        internal static IReadOnlyList<SytaBex.Models.CalculationMessages.ICalculationMessageContainer> SuspendCalculationMessageUpdates(qtQuote quote)
        {
            var containers = CollectMessageContainers(quote);
            try
            {
                ApplyMessageUpdateSuspension(containers, true);
            }
            catch
            {
                ResumeCalculationMessageUpdates(containers);
                throw;
            }
            return containers;
        }

        internal static void ResumeCalculationMessageUpdates(IReadOnlyList<SytaBex.Models.CalculationMessages.ICalculationMessageContainer>? containers)
        {
            // Null or empty input does nothing, so a run that returned before suspending can still
            // call this from its finally.
            ApplyMessageUpdateSuspension(containers, false);
        }

        /// <summary>
        /// Runs itself on the UI dispatcher when called off it, and copies each collection with
        /// ToList before enumerating. The order is the quote, then for each option the option, its
        /// payment options and its products.
        /// </summary>
        private static IReadOnlyList<SytaBex.Models.CalculationMessages.ICalculationMessageContainer> CollectMessageContainers(qtQuote quote)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
                return dispatcher.Invoke(() => CollectMessageContainers(quote));

            List<SytaBex.Models.CalculationMessages.ICalculationMessageContainer> result = new();

            if (quote is SytaBex.Models.CalculationMessages.ICalculationMessageContainer quoteContainer)
                result.Add(quoteContainer);

            foreach (var option in quote.Options.ToList())
            {
                if (option is SytaBex.Models.CalculationMessages.ICalculationMessageContainer optionContainer)
                    result.Add(optionContainer);

                result.AddRange(option.PaymentOptions.ToList().OfType<SytaBex.Models.CalculationMessages.ICalculationMessageContainer>());
                result.AddRange(option.Products.ToList().OfType<SytaBex.Models.CalculationMessages.ICalculationMessageContainer>());
            }

            return result;
        }

        private static void ApplyMessageUpdateSuspension(IReadOnlyList<SytaBex.Models.CalculationMessages.ICalculationMessageContainer>? containers, bool suspend)
        {
            if (containers == null || containers.Count == 0)
                return;

            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                // Marshals synchronously, so the suspension is in place before the caller
                // continues.
                dispatcher.Invoke(() => ApplyMessageUpdateSuspension(containers, suspend));
                return;
            }

            foreach (var container in containers)
            {
                try
                {
                    // Exceptions are swallowed per container, so one failure does not leave the
                    // remaining containers unchanged.
                    container.SuspendCalculationMessageUpdates(suspend);
                }
                catch (Exception)
                {
                }
            }
        }

        private void OnPackageLoaded(PackageLoadEvent ev)
        {
            // Only a Completed load refreshes the cache, and intermediate load states are ignored.
            switch (ev.State)
            {
                //When the package has been loaded fully, we should recalcualte it
                case PackageLoadEvent.PackageLoadState.Completed:
                    OnPackageSaved();
                    break;
            }
        }

        private void OnPackageSaved()
        {
            Dictionary<string, string> newContent = new();
            foreach (var t in Global.Package.Resources.Where(r => r.Type == qtPackageResource.PackageResouceType.QuoteTemplate))
            {
                string templateText = t.Text;

                // These are plain substring checks, so the flag is only recognised in exactly
                // these spellings, with no whitespace inside the element.
                if (!templateText.Contains("<cq:live-message-calc>true</cq:live-message-calc>") &&
                    !templateText.Contains("<cq:live-message-calc>yes</cq:live-message-calc>") &&
                    !templateText.Contains("<cq:live-message-calc>1</cq:live-message-calc>"))
                    continue;

                // A duplicate template name makes Add throw, and the old cache then stays in place
                // because the swap below is never reached.
                newContent.Add(t.Name, templateText);
            }

            lock (_templateContentLock)
                _templateContent = newContent;
        }

        public void Dispose()
        {
            // Releases the same cache and per-quote state that logout does.
            OnUserLogout();
        }

        /// <summary>
        /// Per-quote bookkeeping, read and written under _calculationLock except for ExecutionLock.
        /// </summary>
        private sealed class QuoteCalculationState
        {
            public CancellationTokenSource? Cancellation { get; set; }

            public long Generation { get; set; }

            public DateTime? AwaitingCommitSince { get; set; }

            public bool CommitPending { get; set; }

            public bool RerunRequested { get; set; }

            /// <summary>
            /// Allows one waiter in, so runs for the same quote state execute one after another.
            /// </summary>
            public SemaphoreSlim ExecutionLock { get; } = new(1, 1);
        }
    }
}
