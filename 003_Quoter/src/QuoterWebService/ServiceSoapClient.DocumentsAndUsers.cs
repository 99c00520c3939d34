/*
 * Gives callers three ways to run each SOAP operation on one client, all of which reach the
 * service through ClientBase's Channel. A blocking method forwards straight to Channel. A
 * Begin/End pair forwards to the channel's own asynchronous pair. An XxxAsync method starts an
 * event-based call through ClientBase.InvokeAsync using private OnBeginXxx, OnEndXxx and
 * OnXxxCompleted adapters. In that path the argument travels packed in an object array, is
 * unpacked by OnBeginXxx, and comes back packed by OnEndXxx as the completion's Results, which
 * OnXxxCompleted turns into typed args for the XxxCompleted event. The adapter delegates are
 * created on first use and kept in instance fields, so repeat calls of an operation reuse them.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;

namespace Quoter.QuoterWebService
{
    public partial class ServiceSoapClient : ClientBase<ServiceSoap>, ServiceSoap
    {
        /// <summary>
        /// Completion callback that InvokeAsync posts once a DeleteLead call has finished. If no
        /// handler is subscribed to DeleteLeadCompleted, the outcome is dropped, including any
        /// exception it carries, and the caller never learns of it.
        /// </summary>
        private void OnDeleteLeadCompleted(object state)
        {
            if ((this.DeleteLeadCompleted != null))
            {
                // The cast holds because ClientBase posts its own InvokeAsyncCompletedEventArgs as
                // the state. Results is the array the end adapter returned, and Error holds any
                // exception caught while starting or finishing the call.
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                // Error, Cancelled and UserState are copied across unchanged, so a handler should
                // look at Error before it uses the result.
                this.DeleteLeadCompleted(this, new DeleteLeadCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// With a null user state, the completed handler has no value to tell apart two DeleteLead
        /// calls running at the same time.
        /// </summary>
        public void DeleteLeadAsync(SWWebParam param)
        {
            this.DeleteLeadAsync(param, null);
        }

        /// <summary>
        /// Returns without waiting. The service's reply, or its failure, arrives only through
        /// DeleteLeadCompleted, on the context that InvokeAsync captured when the call started.
        /// </summary>
        public void DeleteLeadAsync(SWWebParam param, object userState)
        {
            // Each adapter is wrapped in a delegate once and kept in a field, so later calls reuse
            // it. All three must exist before InvokeAsync runs, because it calls each of them in
            // turn.
            if ((this.onBeginDeleteLeadDelegate == null))
            {
                this.onBeginDeleteLeadDelegate = new BeginOperationDelegate(this.OnBeginDeleteLead);
            }
            if ((this.onEndDeleteLeadDelegate == null))
            {
                this.onEndDeleteLeadDelegate = new EndOperationDelegate(this.OnEndDeleteLead);
            }
            if ((this.onDeleteLeadCompletedDelegate == null))
            {
                this.onDeleteLeadCompletedDelegate = new SendOrPostCallback(this.OnDeleteLeadCompleted);
            }
            // InvokeAsync calls the begin adapter with this array, calls the end adapter when the
            // channel completes, and then posts the completed callback. A failure thrown by either
            // adapter is caught there and passed on as Error, not thrown from this method. The
            // single param sits at index 0, which is where the begin adapters in this class read
            // it.
            base.InvokeAsync(this.onBeginDeleteLeadDelegate, new object[] {
                        param}, this.onEndDeleteLeadDelegate, this.onDeleteLeadCompletedDelegate, userState);
        }

        /// <summary>
        /// Blocks the calling thread until the service replies. A SOAP fault, a timeout or a
        /// transport failure comes out of Channel as an exception, not as a return value.
        /// </summary>
        public SWWebParam AssignQuote(SWWebParam param)
        {
            return base.Channel.AssignQuote(param);
        }

        /// <summary>
        /// Advanced browsability hides this from IntelliSense by default, in favour of
        /// AssignQuoteAsync. The callback fires when the reply is in, and EndAssignQuote must then
        /// be given the returned IAsyncResult.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAssignQuote(SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginAssignQuote(param, callback, asyncState);
        }

        /// <summary>
        /// Blocks if the call has not finished yet, and rethrows any failure from the call. The
        /// IAsyncResult must come from BeginAssignQuote on this same client.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndAssignQuote(System.IAsyncResult result)
        {
            return base.Channel.EndAssignQuote(result);
        }

        /// <summary>
        /// Matches BeginOperationDelegate. inValues is the array built in AssignQuoteAsync, so
        /// index 0 is the caller's param. An empty array would throw IndexOutOfRangeException, and
        /// an element of another type would throw InvalidCastException.
        /// </summary>
        private System.IAsyncResult OnBeginAssignQuote(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginAssignQuote(param, callback, asyncState);
        }

        /// <summary>
        /// Matches EndOperationDelegate. It wraps the single reply in a one-element array, which
        /// ClientBase passes on as the completion's Results. If EndAssignQuote throws, InvokeAsync
        /// records the exception as Error instead.
        /// </summary>
        private object[] OnEndAssignQuote(System.IAsyncResult result)
        {
            SWWebParam retVal = this.EndAssignQuote(result);
            return new object[] {
                        retVal};
        }

        /// <summary>
        /// Example: AssignQuoteAsync(p, 7) has OnBeginAssignQuote read p, the service replies r,
        /// OnEndAssignQuote returns {r}, and here e.Results is {r} and e.UserState is 7. Both
        /// values are handed on to every AssignQuoteCompleted handler.
        /// </summary>
        private void OnAssignQuoteCompleted(object state)
        {
            if ((this.AssignQuoteCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.AssignQuoteCompleted(this, new AssignQuoteCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Forwards with a null user state, so handlers see UserState as null.
        /// </summary>
        public void AssignQuoteAsync(SWWebParam param)
        {
            this.AssignQuoteAsync(param, null);
        }

        /// <summary>
        /// Uses the same three steps as DeleteLeadAsync: cache the adapters, pack param, then call
        /// InvokeAsync. The difference is that these are wired to the AssignQuote adapters and the
        /// AssignQuoteCompleted event.
        /// </summary>
        public void AssignQuoteAsync(SWWebParam param, object userState)
        {
            if ((this.onBeginAssignQuoteDelegate == null))
            {
                this.onBeginAssignQuoteDelegate = new BeginOperationDelegate(this.OnBeginAssignQuote);
            }
            if ((this.onEndAssignQuoteDelegate == null))
            {
                this.onEndAssignQuoteDelegate = new EndOperationDelegate(this.OnEndAssignQuote);
            }
            if ((this.onAssignQuoteCompletedDelegate == null))
            {
                this.onAssignQuoteCompletedDelegate = new SendOrPostCallback(this.OnAssignQuoteCompleted);
            }
            // Passing the wrong end or completed delegate here would decode this reply with
            // another operation's adapter. Each operation must therefore keep its own three fields
            // together.
            base.InvokeAsync(this.onBeginAssignQuoteDelegate, new object[] {
                        param}, this.onEndAssignQuoteDelegate, this.onAssignQuoteCompletedDelegate, userState);
        }

        /// <summary>
        /// Synchronous form. It returns whatever SWWebParam the service sends back and holds the
        /// calling thread for the whole round trip.
        /// </summary>
        public SWWebParam InterestedInDocumentGeneration(SWWebParam param)
        {
            return base.Channel.InterestedInDocumentGeneration(param);
        }

        /// <summary>
        /// Starts the call on the channel and returns at once. The caller owns the rest of the
        /// protocol, which is to call EndInterestedInDocumentGeneration exactly once with the
        /// result.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginInterestedInDocumentGeneration(SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginInterestedInDocumentGeneration(param, callback, asyncState);
        }

        /// <summary>
        /// Collects the reply, waiting first if it has not arrived yet.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndInterestedInDocumentGeneration(System.IAsyncResult result)
        {
            return base.Channel.EndInterestedInDocumentGeneration(result);
        }

        /// <summary>
        /// Unpacks the argument array that InterestedInDocumentGenerationAsync built. The one slot
        /// holds param, and callback and asyncState come from InvokeAsync, so this adapter leaves
        /// them unchanged.
        /// </summary>
        private System.IAsyncResult OnBeginInterestedInDocumentGeneration(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginInterestedInDocumentGeneration(param, callback, asyncState);
        }

        /// <summary>
        /// Repackages the reply for ClientBase, which expects results as an object array even when
        /// an operation returns only one value.
        /// </summary>
        private object[] OnEndInterestedInDocumentGeneration(System.IAsyncResult result)
        {
            SWWebParam retVal = this.EndInterestedInDocumentGeneration(result);
            return new object[] {
                        retVal};
        }

        /// <summary>
        /// ClientBase posts this through the SynchronizationContext it captured when the call
        /// started. Where that context is a UI thread, handlers can update the UI directly.
        /// </summary>
        private void OnInterestedInDocumentGenerationCompleted(object state)
        {
            if ((this.InterestedInDocumentGenerationCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.InterestedInDocumentGenerationCompleted(this, new InterestedInDocumentGenerationCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Overload without user state.
        /// </summary>
        public void InterestedInDocumentGenerationAsync(SWWebParam param)
        {
            this.InterestedInDocumentGenerationAsync(param, null);
        }

        /// <summary>
        /// Fire-and-return entry point. The fields are filled only when null, so only the first
        /// call of this operation creates the delegates.
        /// </summary>
        public void InterestedInDocumentGenerationAsync(SWWebParam param, object userState)
        {
            if ((this.onBeginInterestedInDocumentGenerationDelegate == null))
            {
                this.onBeginInterestedInDocumentGenerationDelegate = new BeginOperationDelegate(this.OnBeginInterestedInDocumentGeneration);
            }
            if ((this.onEndInterestedInDocumentGenerationDelegate == null))
            {
                this.onEndInterestedInDocumentGenerationDelegate = new EndOperationDelegate(this.OnEndInterestedInDocumentGeneration);
            }
            if ((this.onInterestedInDocumentGenerationCompletedDelegate == null))
            {
                this.onInterestedInDocumentGenerationCompletedDelegate = new SendOrPostCallback(this.OnInterestedInDocumentGenerationCompleted);
            }
            // Hands off to ClientBase, which owns tracking the call from here until the completed
            // callback runs.
            base.InvokeAsync(this.onBeginInterestedInDocumentGenerationDelegate, new object[] {
                        param}, this.onEndInterestedInDocumentGenerationDelegate, this.onInterestedInDocumentGenerationCompletedDelegate, userState);
        }

        /// <summary>
        /// Blocking form of StoreGeneratedDocument. Any failure on the channel is thrown to the
        /// caller.
        /// </summary>
        public SWWebParam StoreGeneratedDocument(SWWebParam param)
        {
            return base.Channel.StoreGeneratedDocument(param);
        }

        /// <summary>
        /// Plain pass-through to the channel's Begin method. asyncState comes back unchanged on the
        /// IAsyncResult for the callback to use.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginStoreGeneratedDocument(SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginStoreGeneratedDocument(param, callback, asyncState);
        }

        /// <summary>
        /// Ends the pending call and returns its reply, or throws the failure it stored.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndStoreGeneratedDocument(System.IAsyncResult result)
        {
            return base.Channel.EndStoreGeneratedDocument(result);
        }

        /// <summary>
        /// Index 0 of inValues is the only argument, because StoreGeneratedDocumentAsync packs
        /// exactly one value.
        /// </summary>
        private System.IAsyncResult OnBeginStoreGeneratedDocument(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginStoreGeneratedDocument(param, callback, asyncState);
        }

        /// <summary>
        /// The single result goes in slot 0 of the returned array, and the completed handler's args
        /// are built from that array.
        /// </summary>
        private object[] OnEndStoreGeneratedDocument(System.IAsyncResult result)
        {
            SWWebParam retVal = this.EndStoreGeneratedDocument(result);
            return new object[] {
                        retVal};
        }

        /// <summary>
        /// Does nothing unless StoreGeneratedDocumentCompleted has a handler. Otherwise it wraps
        /// the posted completion in typed args and raises the event.
        /// </summary>
        private void OnStoreGeneratedDocumentCompleted(object state)
        {
            if ((this.StoreGeneratedDocumentCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.StoreGeneratedDocumentCompleted(this, new StoreGeneratedDocumentCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Starts the call with no user state.
        /// </summary>
        public void StoreGeneratedDocumentAsync(SWWebParam param)
        {
            this.StoreGeneratedDocumentAsync(param, null);
        }

        /// <summary>
        /// The user state passed here comes back as UserState in StoreGeneratedDocumentCompleted.
        /// It is the only way a handler can match a completion to the call that started it.
        /// </summary>
        public void StoreGeneratedDocumentAsync(SWWebParam param, object userState)
        {
            if ((this.onBeginStoreGeneratedDocumentDelegate == null))
            {
                this.onBeginStoreGeneratedDocumentDelegate = new BeginOperationDelegate(this.OnBeginStoreGeneratedDocument);
            }
            if ((this.onEndStoreGeneratedDocumentDelegate == null))
            {
                this.onEndStoreGeneratedDocumentDelegate = new EndOperationDelegate(this.OnEndStoreGeneratedDocument);
            }
            if ((this.onStoreGeneratedDocumentCompletedDelegate == null))
            {
                this.onStoreGeneratedDocumentCompletedDelegate = new SendOrPostCallback(this.OnStoreGeneratedDocumentCompleted);
            }
            base.InvokeAsync(this.onBeginStoreGeneratedDocumentDelegate, new object[] {
                        param}, this.onEndStoreGeneratedDocumentDelegate, this.onStoreGeneratedDocumentCompletedDelegate, userState);
        }

        /// <summary>
        /// Sends param and blocks until the reply arrives.
        /// </summary>
        public SWWebParam RoutingQuery(SWWebParam param)
        {
            return base.Channel.RoutingQuery(param);
        }

        /// <summary>
        /// Hidden from IntelliSense as Advanced. It is the raw asynchronous form and needs a
        /// matching EndRoutingQuery call.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRoutingQuery(SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginRoutingQuery(param, callback, asyncState);
        }

        /// <summary>
        /// Must receive the IAsyncResult from BeginRoutingQuery. It returns the reply or rethrows
        /// the call's failure.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndRoutingQuery(System.IAsyncResult result)
        {
            return base.Channel.EndRoutingQuery(result);
        }

        /// <summary>
        /// Adapter for InvokeAsync: it turns the boxed argument array back into the typed param.
        /// </summary>
        private System.IAsyncResult OnBeginRoutingQuery(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginRoutingQuery(param, callback, asyncState);
        }

        /// <summary>
        /// Adapter for InvokeAsync: it boxes the typed reply into the array form that InvokeAsync
        /// expects.
        /// </summary>
        private object[] OnEndRoutingQuery(System.IAsyncResult result)
        {
            SWWebParam retVal = this.EndRoutingQuery(result);
            return new object[] {
                        retVal};
        }

        /// <summary>
        /// Raises RoutingQueryCompleted with typed args built from the completion ClientBase
        /// posted. With no handler subscribed, the completion is discarded.
        /// </summary>
        private void OnRoutingQueryCompleted(object state)
        {
            if ((this.RoutingQueryCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RoutingQueryCompleted(this, new RoutingQueryCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Starts RoutingQuery with a null user state.
        /// </summary>
        public void RoutingQueryAsync(SWWebParam param)
        {
            this.RoutingQueryAsync(param, null);
        }

        /// <summary>
        /// Sets up the RoutingQuery adapters if this is the first call, then starts the call
        /// without blocking.
        /// </summary>
        public void RoutingQueryAsync(SWWebParam param, object userState)
        {
            if ((this.onBeginRoutingQueryDelegate == null))
            {
                this.onBeginRoutingQueryDelegate = new BeginOperationDelegate(this.OnBeginRoutingQuery);
            }
            if ((this.onEndRoutingQueryDelegate == null))
            {
                this.onEndRoutingQueryDelegate = new EndOperationDelegate(this.OnEndRoutingQuery);
            }
            if ((this.onRoutingQueryCompletedDelegate == null))
            {
                this.onRoutingQueryCompletedDelegate = new SendOrPostCallback(this.OnRoutingQueryCompleted);
            }
            base.InvokeAsync(this.onBeginRoutingQueryDelegate, new object[] {
                        param}, this.onEndRoutingQueryDelegate, this.onRoutingQueryCompletedDelegate, userState);
        }

        /// <summary>
        /// Takes no arguments and returns the service's string reply, blocking until it arrives.
        /// </summary>
        public string Echo()
        {
            return base.Channel.Echo();
        }

        /// <summary>
        /// Unlike the other Begin methods, this one has no param. Only the callback and the state
        /// are passed through.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginEcho(System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginEcho(callback, asyncState);
        }

        /// <summary>
        /// Returns the string reply of the pending Echo call, or rethrows its failure.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public string EndEcho(System.IAsyncResult result)
        {
            return base.Channel.EndEcho(result);
        }

        /// <summary>
        /// inValues is ignored here because EchoAsync passes null instead of an argument array.
        /// Reading inValues[0] would throw a NullReferenceException.
        /// </summary>
        private System.IAsyncResult OnBeginEcho(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginEcho(callback, asyncState);
        }

        /// <summary>
        /// Wraps even the single string reply in an array, so the completion code handles it the
        /// same way as every other operation.
        /// </summary>
        private object[] OnEndEcho(System.IAsyncResult result)
        {
            string retVal = this.EndEcho(result);
            return new object[] {
                        retVal};
        }

        /// <summary>
        /// Builds EchoCompletedEventArgs from the posted completion and raises EchoCompleted, if
        /// anyone is listening.
        /// </summary>
        private void OnEchoCompleted(object state)
        {
            if ((this.EchoCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.EchoCompleted(this, new EchoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Starts Echo with no user state.
        /// </summary>
        public void EchoAsync()
        {
            this.EchoAsync(null);
        }

        /// <summary>
        /// Caches the Echo adapters, then starts the call.
        /// </summary>
        public void EchoAsync(object userState)
        {
            if ((this.onBeginEchoDelegate == null))
            {
                this.onBeginEchoDelegate = new BeginOperationDelegate(this.OnBeginEcho);
            }
            if ((this.onEndEchoDelegate == null))
            {
                this.onEndEchoDelegate = new EndOperationDelegate(this.OnEndEcho);
            }
            if ((this.onEchoCompletedDelegate == null))
            {
                this.onEchoCompletedDelegate = new SendOrPostCallback(this.OnEchoCompleted);
            }
            // null takes the place of the argument array because Echo has no inputs. This pairs
            // with OnBeginEcho never reading inValues.
            base.InvokeAsync(this.onBeginEchoDelegate, null, this.onEndEchoDelegate, this.onEchoCompletedDelegate, userState);
        }

        /// <summary>
        /// Blocking call that sends param and returns the service's SWWebParam reply.
        /// </summary>
        public SWWebParam UpdateUserDetails(SWWebParam param)
        {
            return base.Channel.UpdateUserDetails(param);
        }

        /// <summary>
        /// Advanced-only raw start of UpdateUserDetails. Its IAsyncResult must later go to
        /// EndUpdateUserDetails.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginUpdateUserDetails(SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginUpdateUserDetails(param, callback, asyncState);
        }

        /// <summary>
        /// Completes UpdateUserDetails, rethrowing any failure the call recorded.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndUpdateUserDetails(System.IAsyncResult result)
        {
            return base.Channel.EndUpdateUserDetails(result);
        }

        /// <summary>
        /// Casts slot 0 back to SWWebParam. The slot holds exactly what UpdateUserDetailsAsync put
        /// there.
        /// </summary>
        private System.IAsyncResult OnBeginUpdateUserDetails(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginUpdateUserDetails(param, callback, asyncState);
        }

        /// <summary>
        /// Returns the reply as a one-item array for InvokeAsync.
        /// </summary>
        private object[] OnEndUpdateUserDetails(System.IAsyncResult result)
        {
            SWWebParam retVal = this.EndUpdateUserDetails(result);
            return new object[] {
                        retVal};
        }

        /// <summary>
        /// Forwards Results, Error, Cancelled and UserState into
        /// UpdateUserDetailsCompletedEventArgs for the event's handlers.
        /// </summary>
        private void OnUpdateUserDetailsCompleted(object state)
        {
            if ((this.UpdateUserDetailsCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UpdateUserDetailsCompleted(this, new UpdateUserDetailsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// No-state overload of UpdateUserDetailsAsync.
        /// </summary>
        public void UpdateUserDetailsAsync(SWWebParam param)
        {
            this.UpdateUserDetailsAsync(param, null);
        }

        /// <summary>
        /// Lazily builds the three UpdateUserDetails delegates and starts the call. It never blocks
        /// and never throws the service's errors.
        /// </summary>
        public void UpdateUserDetailsAsync(SWWebParam param, object userState)
        {
            if ((this.onBeginUpdateUserDetailsDelegate == null))
            {
                this.onBeginUpdateUserDetailsDelegate = new BeginOperationDelegate(this.OnBeginUpdateUserDetails);
            }
            if ((this.onEndUpdateUserDetailsDelegate == null))
            {
                this.onEndUpdateUserDetailsDelegate = new EndOperationDelegate(this.OnEndUpdateUserDetails);
            }
            if ((this.onUpdateUserDetailsCompletedDelegate == null))
            {
                this.onUpdateUserDetailsCompletedDelegate = new SendOrPostCallback(this.OnUpdateUserDetailsCompleted);
            }
            base.InvokeAsync(this.onBeginUpdateUserDetailsDelegate, new object[] {
                        param}, this.onEndUpdateUserDetailsDelegate, this.onUpdateUserDetailsCompletedDelegate, userState);
        }

        /// <summary>
        /// Synchronous AttachUserToCompany. It blocks until the reply comes and surfaces failures
        /// as exceptions.
        /// </summary>
        public SWWebParam AttachUserToCompany(SWWebParam param)
        {
            return base.Channel.AttachUserToCompany(param);
        }

        /// <summary>
        /// Begins AttachUserToCompany on the channel. The callback fires on an I/O thread, not on
        /// the caller's context.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAttachUserToCompany(SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginAttachUserToCompany(param, callback, asyncState);
        }

        /// <summary>
        /// Finishes AttachUserToCompany and returns its reply.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndAttachUserToCompany(System.IAsyncResult result)
        {
            return base.Channel.EndAttachUserToCompany(result);
        }

        /// <summary>
        /// Pulls the lone param out of the array that InvokeAsync passes through unchanged from
        /// AttachUserToCompanyAsync.
        /// </summary>
        private System.IAsyncResult OnBeginAttachUserToCompany(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginAttachUserToCompany(param, callback, asyncState);
        }

        /// <summary>
        /// The array returned here becomes e.Results in OnAttachUserToCompanyCompleted.
        /// </summary>
        private object[] OnEndAttachUserToCompany(System.IAsyncResult result)
        {
            SWWebParam retVal = this.EndAttachUserToCompany(result);
            return new object[] {
                        retVal};
        }

        /// <summary>
        /// Runs on the captured context. It raises AttachUserToCompanyCompleted only when a handler
        /// is attached.
        /// </summary>
        private void OnAttachUserToCompanyCompleted(object state)
        {
            if ((this.AttachUserToCompanyCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.AttachUserToCompanyCompleted(this, new AttachUserToCompanyCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Starts the call with a null user state.
        /// </summary>
        public void AttachUserToCompanyAsync(SWWebParam param)
        {
            this.AttachUserToCompanyAsync(param, null);
        }

        /// <summary>
        /// Same lazy setup and InvokeAsync hand-off as the other Async methods, bound to the
        /// AttachUserToCompany adapters.
        /// </summary>
        public void AttachUserToCompanyAsync(SWWebParam param, object userState)
        {
            if ((this.onBeginAttachUserToCompanyDelegate == null))
            {
                this.onBeginAttachUserToCompanyDelegate = new BeginOperationDelegate(this.OnBeginAttachUserToCompany);
            }
            if ((this.onEndAttachUserToCompanyDelegate == null))
            {
                this.onEndAttachUserToCompanyDelegate = new EndOperationDelegate(this.OnEndAttachUserToCompany);
            }
            if ((this.onAttachUserToCompanyCompletedDelegate == null))
            {
                this.onAttachUserToCompanyCompletedDelegate = new SendOrPostCallback(this.OnAttachUserToCompanyCompleted);
            }
            base.InvokeAsync(this.onBeginAttachUserToCompanyDelegate, new object[] {
                        param}, this.onEndAttachUserToCompanyDelegate, this.onAttachUserToCompanyCompletedDelegate, userState);
        }

        /// <summary>
        /// Blocking AttachUserByEmail call through the shared channel.
        /// </summary>
        public SWWebParam AttachUserByEmail(SWWebParam param)
        {
            return base.Channel.AttachUserByEmail(param);
        }

        /// <summary>
        /// Raw asynchronous start of the call. The callback and asyncState go to the channel as
        /// they are.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAttachUserByEmail(SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginAttachUserByEmail(param, callback, asyncState);
        }

        /// <summary>
        /// Waits for the call if needed, then returns its reply or throws its failure.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndAttachUserByEmail(System.IAsyncResult result)
        {
            return base.Channel.EndAttachUserByEmail(result);
        }

        /// <summary>
        /// Reads the only argument from slot 0. AttachUserByEmailAsync always builds a one-slot
        /// array.
        /// </summary>
        private System.IAsyncResult OnBeginAttachUserByEmail(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginAttachUserByEmail(param, callback, asyncState);
        }

        /// <summary>
        /// Boxes the reply into a one-element array.
        /// </summary>
        private object[] OnEndAttachUserByEmail(System.IAsyncResult result)
        {
            SWWebParam retVal = this.EndAttachUserByEmail(result);
            return new object[] {
                        retVal};
        }

        /// <summary>
        /// Turns the posted completion into AttachUserByEmailCompletedEventArgs and raises the
        /// event.
        /// </summary>
        private void OnAttachUserByEmailCompleted(object state)
        {
            if ((this.AttachUserByEmailCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.AttachUserByEmailCompleted(this, new AttachUserByEmailCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Overload with no user state.
        /// </summary>
        public void AttachUserByEmailAsync(SWWebParam param)
        {
            this.AttachUserByEmailAsync(param, null);
        }

        /// <summary>
        /// Creates the AttachUserByEmail delegates on first use, then starts the non-blocking call.
        /// </summary>
        public void AttachUserByEmailAsync(SWWebParam param, object userState)
        {
            if ((this.onBeginAttachUserByEmailDelegate == null))
            {
                this.onBeginAttachUserByEmailDelegate = new BeginOperationDelegate(this.OnBeginAttachUserByEmail);
            }
            if ((this.onEndAttachUserByEmailDelegate == null))
            {
                this.onEndAttachUserByEmailDelegate = new EndOperationDelegate(this.OnEndAttachUserByEmail);
            }
            if ((this.onAttachUserByEmailCompletedDelegate == null))
            {
                this.onAttachUserByEmailCompletedDelegate = new SendOrPostCallback(this.OnAttachUserByEmailCompleted);
            }
            base.InvokeAsync(this.onBeginAttachUserByEmailDelegate, new object[] {
                        param}, this.onEndAttachUserByEmailDelegate, this.onAttachUserByEmailCompletedDelegate, userState);
        }

        /// <summary>
        /// Blocking DetachUser call. It returns the service's SWWebParam reply.
        /// </summary>
        public SWWebParam DetachUser(SWWebParam param)
        {
            return base.Channel.DetachUser(param);
        }

        /// <summary>
        /// Starts DetachUser without waiting. It must be paired with EndDetachUser.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginDetachUser(SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginDetachUser(param, callback, asyncState);
        }

        /// <summary>
        /// Returns DetachUser's reply, or rethrows its failure.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndDetachUser(System.IAsyncResult result)
        {
            return base.Channel.EndDetachUser(result);
        }

        /// <summary>
        /// Recovers the typed param from the boxed argument array.
        /// </summary>
        private System.IAsyncResult OnBeginDetachUser(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginDetachUser(param, callback, asyncState);
        }

        /// <summary>
        /// Wraps the DetachUser reply for ClientBase.
        /// </summary>
        private object[] OnEndDetachUser(System.IAsyncResult result)
        {
            SWWebParam retVal = this.EndDetachUser(result);
            return new object[] {
                        retVal};
        }

        /// <summary>
        /// Raises DetachUserCompleted with the completion's result, error, cancel flag and user
        /// state.
        /// </summary>
        private void OnDetachUserCompleted(object state)
        {
            if ((this.DetachUserCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DetachUserCompleted(this, new DetachUserCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Starts DetachUser with no user state.
        /// </summary>
        public void DetachUserAsync(SWWebParam param)
        {
            this.DetachUserAsync(param, null);
        }

        /// <summary>
        /// Lazily wires the DetachUser adapters and starts the call. The outcome arrives in
        /// DetachUserCompleted.
        /// </summary>
        public void DetachUserAsync(SWWebParam param, object userState)
        {
            if ((this.onBeginDetachUserDelegate == null))
            {
                this.onBeginDetachUserDelegate = new BeginOperationDelegate(this.OnBeginDetachUser);
            }
            if ((this.onEndDetachUserDelegate == null))
            {
                this.onEndDetachUserDelegate = new EndOperationDelegate(this.OnEndDetachUser);
            }
            if ((this.onDetachUserCompletedDelegate == null))
            {
                this.onDetachUserCompletedDelegate = new SendOrPostCallback(this.OnDetachUserCompleted);
            }
            base.InvokeAsync(this.onBeginDetachUserDelegate, new object[] {
                        param}, this.onEndDetachUserDelegate, this.onDetachUserCompletedDelegate, userState);
        }

        /// <summary>
        /// Blocking SetUserImage call.
        /// </summary>
        public SWWebParam SetUserImage(SWWebParam param)
        {
            return base.Channel.SetUserImage(param);
        }

        /// <summary>
        /// Asynchronous start of SetUserImage. It returns the channel's IAsyncResult.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetUserImage(SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSetUserImage(param, callback, asyncState);
        }

        /// <summary>
        /// Completes SetUserImage with the matching IAsyncResult.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndSetUserImage(System.IAsyncResult result)
        {
            return base.Channel.EndSetUserImage(result);
        }

        /// <summary>
        /// Unpacks the single SWWebParam argument at index 0.
        /// </summary>
        private System.IAsyncResult OnBeginSetUserImage(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSetUserImage(param, callback, asyncState);
        }

        /// <summary>
        /// Packs the reply so that InvokeAsync can post it on.
        /// </summary>
        private object[] OnEndSetUserImage(System.IAsyncResult result)
        {
            SWWebParam retVal = this.EndSetUserImage(result);
            return new object[] {
                        retVal};
        }

        /// <summary>
        /// Raises SetUserImageCompleted when a handler is attached, and otherwise discards the
        /// completion.
        /// </summary>
        private void OnSetUserImageCompleted(object state)
        {
            if ((this.SetUserImageCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetUserImageCompleted(this, new SetUserImageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Forwards with a null user state.
        /// </summary>
        public void SetUserImageAsync(SWWebParam param)
        {
            this.SetUserImageAsync(param, null);
        }

        /// <summary>
        /// Caches the SetUserImage delegates on first use and starts the call.
        /// </summary>
        public void SetUserImageAsync(SWWebParam param, object userState)
        {
            if ((this.onBeginSetUserImageDelegate == null))
            {
                this.onBeginSetUserImageDelegate = new BeginOperationDelegate(this.OnBeginSetUserImage);
            }
            if ((this.onEndSetUserImageDelegate == null))
            {
                this.onEndSetUserImageDelegate = new EndOperationDelegate(this.OnEndSetUserImage);
            }
            if ((this.onSetUserImageCompletedDelegate == null))
            {
                this.onSetUserImageCompletedDelegate = new SendOrPostCallback(this.OnSetUserImageCompleted);
            }
            base.InvokeAsync(this.onBeginSetUserImageDelegate, new object[] {
                        param}, this.onEndSetUserImageDelegate, this.onSetUserImageCompletedDelegate, userState);
        }

        /// <summary>
        /// Blocking GetUserImage call. It returns the reply or throws.
        /// </summary>
        public SWWebParam GetUserImage(SWWebParam param)
        {
            return base.Channel.GetUserImage(param);
        }

        /// <summary>
        /// Raw start of GetUserImage. Callers must finish it with EndGetUserImage.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetUserImage(SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginGetUserImage(param, callback, asyncState);
        }

        /// <summary>
        /// Finishes GetUserImage and returns its reply.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndGetUserImage(System.IAsyncResult result)
        {
            return base.Channel.EndGetUserImage(result);
        }

        /// <summary>
        /// Takes the lone argument from slot 0 of inValues.
        /// </summary>
        private System.IAsyncResult OnBeginGetUserImage(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetUserImage(param, callback, asyncState);
        }

        /// <summary>
        /// Returns the reply in the one-element array that ClientBase expects.
        /// </summary>
        private object[] OnEndGetUserImage(System.IAsyncResult result)
        {
            SWWebParam retVal = this.EndGetUserImage(result);
            return new object[] {
                        retVal};
        }

        /// <summary>
        /// Last completion callback in this class. Like the others, it depends on the posted state
        /// being InvokeAsyncCompletedEventArgs.
        /// </summary>
        private void OnGetUserImageCompleted(object state)
        {
            if ((this.GetUserImageCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                // The typed args get the same four values as every other completed event here.
                // GetUserImage handlers read the reply from them once Error is null.
                this.GetUserImageCompleted(this, new GetUserImageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
    }
}
