/*
 * Loads client logos in the background so that many clients can be requested in a few batched API
 * calls. AddClient queues each client ID only once, pushes a short wait deadline forward and
 * starts one shared processing task if none is running. That task waits, lets the queue settle
 * until no client has been added for the pushback time, then drains the queue in batches of up to
 * 50 and hands each decoded logo to its view model. The queue, the task reference and the set of
 * seen IDs are static and shared by all instances, while each instance has its own cancellation
 * source, which the task reads through the instance that started it. Clear cancels the task and
 * empties the queue, and logout does the same but keeps the seen IDs.
 */
using Quoter.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quoter.ClientView
{
    internal class ClientLogoResolver
    {
        // milliseconds to wait before beginning processing
        private const int _processingInterval = 1000;   // do not lower this value unless absolutely necessary
        private const int _batchSize = 50;
        // Time to wait before processing all items (in milliseconds)
        private const int _pushbackMilliseconds = 500;
        /// <summary>
        /// Read anew at each check, so the task always sees the source most recently created by
        /// AddClient.
        /// </summary>
        private CancellationToken? Token => _cancellationTokenSource?.Token;
        /// <summary>
        /// Deadline before which batch processing must not start; each new client moves it 500 ms
        /// past the time it was added.
        /// </summary>
        private DateTime _lastPushback = DateTime.MinValue;
        private static readonly ConcurrentQueue<ClientViewModel> _clientViewModels = new ConcurrentQueue<ClientViewModel>();
        private static Task _processingTask = null;
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// An ID stays in this set after its logo is fetched, or after the fetch fails, so the same
        /// client is not queued again until Clear is called with clearResolvedIds true.
        /// </summary>
        private static HashSet<int> _resolvedIds = new HashSet<int>();

        public ClientLogoResolver()
        {
            Global.EventAggregator.GetEvent<UserLogoutEvent>().Subscribe(OnLogout);
        }

        #region Event Handlers

        private void OnLogout()
        {
            Global.EventAggregator.GetEvent<UserLogoutEvent>().Unsubscribe(OnLogout);
            // Queued work is dropped, but the seen IDs are kept, so those clients are not queued
            // again after logout.
            this.Clear(clearResolvedIds: false);
        }

        #endregion

        #region Public Methods

        public void AddClient(ClientViewModel clientViewModel)
        {
            // Add returns false for an ID already in the set, so a repeated AddClient for the same
            // client does nothing.
            if (_resolvedIds.Add(clientViewModel.idClient))
            {
                _clientViewModels.Enqueue(clientViewModel);
                // Reset pushback timer
                _lastPushback = DateTime.Now.AddMilliseconds(_pushbackMilliseconds);

                // Start processing if not already running
                lock (_clientViewModels)
                {
                    // The lock keeps two callers from starting two tasks; the task sets this field
                    // back to null when it finishes.
                    if (_processingTask == null)
                    {
                        // A fresh source is needed because one cancelled by Clear would stop the
                        // new task at its first check.
                        _cancellationTokenSource = new CancellationTokenSource();
                        // StartNew with an async method returns a task that wraps a task; Unwrap
                        // gives the inner one, so IsCompleted tracks the real work and not just
                        // its start.
                        _processingTask = Task.Factory.StartNew(ProcessQueueAsync).Unwrap();
                    }
                }
            }
        }

        public void Clear(bool clearResolvedIds = true)
        {
            if (_processingTask != null && !_processingTask.IsCompleted)
            {
                _cancellationTokenSource?.Cancel();
            }
            // clear all pending items
            while (!_clientViewModels.IsEmpty)
            {
                _clientViewModels.TryDequeue(out _);
            }

            if (clearResolvedIds)
                _resolvedIds.Clear();
        }

        #endregion

        #region Private Methods
        private async Task ProcessQueueAsync()
        {
            try
            {
                // Wait a bit before starting to process
                await Task.Delay(_processingInterval);

                // Worked case: a client added at 0 ms sets the deadline to 500 ms, and the task
                // starts at 1000 ms; if another client arrives at 900 ms, the inner wait polls
                // every 100 ms until 1400 ms.
                while (!_clientViewModels.IsEmpty && Token?.IsCancellationRequested == false)
                {
                    // Check if we should process all at once (pushback from new items)
                    while (DateTime.Now < _lastPushback)
                    {
                        if (Token?.IsCancellationRequested == true)
                            return;

                        await Task.Delay(100); // Check more frequently for cancellation
                    }

                    while (!_clientViewModels.IsEmpty && Token?.IsCancellationRequested == false)
                    {
                        // Process in batches
                        var batch = new List<ClientViewModel>();
                        // Takes at most 50 items, so 120 queued clients are sent as 50, 50 and 20.
                        for (int i = 0; i < _batchSize && _clientViewModels.TryDequeue(out var item); i++)
                        {
                            batch.Add(item);
                        }

                        try
                        {
                            // If a batch throws, it is skipped and its IDs stay in the seen set,
                            // so those clients are not fetched again.
                            await ProcessBatch(batch);
                        }
                        catch // just eat it
                        {
                        }
                    }

                    // Small delay between batches to not overwhelm the API
                    if (Token?.IsCancellationRequested == false)
                    {
                        // After the queue is drained, this pause lets clients added in the
                        // meantime be picked up by another round of the outer loop.
                        await Task.Delay(_processingInterval);
                    }
                }

                // All items processed, clear the task reference
                _processingTask = null;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Also runs on the early return for cancellation, so a later AddClient can always
                // start a new task.
                _processingTask = null;
            }
        }

        private async Task ProcessBatch(List<ClientViewModel> clientViewModels)
        {
            if (clientViewModels == null || !clientViewModels.Any()) return;

            // Get the logo bytes for this batch
            var clientIds = clientViewModels.Select(c => c.idClient).ToArray();
            // One API call fetches all logos in the batch and shares the cancellation token.
            var clientLogos = await Global.APIClient.Clients.GetLogos(clientIds, Token ?? CancellationToken.None);

            foreach (var clientViewModel in clientViewModels)
            {
                if (Token?.IsCancellationRequested == true)
                {
                    return;
                }

                // Clients missing from the result, or returned with null bytes, keep their current
                // logo.
                if (clientLogos.TryGetValue(clientViewModel.idClient, out var logoBytes))
                {
                    if (logoBytes == null)
                    {
                        continue;
                    }
                    try
                    {
                        var bitmapImage = HelperFunctions.ImageFromBytes(logoBytes, 300);
                        if (bitmapImage != null)
                        {
                            // The changed state is read before the logo is set; if the model was
                            // unchanged, tracking is reset so that loading the logo does not leave
                            // it marked as changed.
                            bool isDirty = clientViewModel.IsChanged();
                            clientViewModel.LogoImage = bitmapImage;
                            if (!isDirty)
                                clientViewModel.ClearChangedTracking();
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion
    }
}
