/*
 * Wraps the remote quote and attachment operations of the ServiceSoap contract so callers can use
 * them through the shared ClientBase channel. Most operations come in three call styles: a
 * blocking call, a Begin/End pair on the IAsyncResult pattern, and an event-based XAsync method.
 * For the event style, XAsync hands a private OnBeginX adapter, an OnEndX adapter and an
 * OnXCompleted callback to ClientBase.InvokeAsync. InvokeAsync starts the call, collects the reply
 * as an object array and posts completion back through the synchronization context captured when
 * the call began, where OnXCompleted raises the typed XCompleted event. Every operation sends one
 * SWWebParam and returns one SWWebParam.
 */
namespace Quoter.QuoterWebService
{
    using System.ServiceModel;
    
    
    public partial class ServiceSoapClient : System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>, Quoter.QuoterWebService.ServiceSoap
    {
        /// <summary>
        /// Starts RejectQuote on the channel without blocking the caller. The returned IAsyncResult
        /// must later be handed to EndRejectQuote to get the reply. The Advanced browsable state
        /// keeps this pair out of default IntelliSense lists, while RejectQuoteAsync offers the
        /// same call in event-based form.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRejectQuote(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRejectQuote(param, callback, asyncState);
        }
        
        /// <summary>
        /// Finishes a call started by BeginRejectQuote and returns the server's SWWebParam. If the
        /// reply has not arrived yet, this blocks until it does. A fault or communication failure
        /// from the call is thrown here, not from the Begin method.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndRejectQuote(System.IAsyncResult result) {
            return base.Channel.EndRejectQuote(result);
        }
        
        /// <summary>
        /// Matches BeginOperationDelegate so InvokeAsync can start the call generically. inValues
        /// is the array built in RejectQuoteAsync, and its only slot holds the SWWebParam. Index 0
        /// is therefore cast back before forwarding to BeginRejectQuote together with the callback
        /// and state that InvokeAsync supplies.
        /// </summary>
        private System.IAsyncResult OnBeginRejectQuote(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginRejectQuote(param, callback, asyncState);
        }
        
        /// <summary>
        /// Matches EndOperationDelegate: InvokeAsync calls this when the channel signals
        /// completion. The single return value is wrapped in a one-element array, which becomes the
        /// Results of the completion args. Element 0 is where the reply sits when
        /// RejectQuoteCompletedEventArgs is built.
        /// </summary>
        private object[] OnEndRejectQuote(System.IAsyncResult result) {
            SWWebParam retVal = this.EndRejectQuote(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Runs when InvokeAsync posts completion on the captured synchronization context, for
        /// example a UI thread, so handlers can touch that context's objects directly. state is the
        /// InvokeAsyncCompletedEventArgs built by ClientBase; its Results, Error, Cancelled and
        /// UserState are handed on to the typed args. With no subscriber attached, the reply or
        /// error is discarded without notice.
        /// </summary>
        private void OnRejectQuoteCompleted(object state) {
            if ((this.RejectQuoteCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RejectQuoteCompleted(this, new RejectQuoteCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload with a null user state. Handlers of concurrent RejectQuote calls started this
        /// way cannot tell the replies apart through UserState.
        /// </summary>
        public void RejectQuoteAsync(SWWebParam param) {
            this.RejectQuoteAsync(param, null);
        }
        
        /// <summary>
        /// Each of the three delegates is created on first use and cached in its field, so later
        /// calls reuse the same instances instead of allocating new ones. InvokeAsync then runs
        /// OnBeginRejectQuote, then OnEndRejectQuote once the channel finishes, and finally posts
        /// OnRejectQuoteCompleted. userState travels through unchanged to the event args.
        /// </summary>
        public void RejectQuoteAsync(SWWebParam param, object userState) {
            if ((this.onBeginRejectQuoteDelegate == null)) {
                this.onBeginRejectQuoteDelegate = new BeginOperationDelegate(this.OnBeginRejectQuote);
            }
            if ((this.onEndRejectQuoteDelegate == null)) {
                this.onEndRejectQuoteDelegate = new EndOperationDelegate(this.OnEndRejectQuote);
            }
            if ((this.onRejectQuoteCompletedDelegate == null)) {
                this.onRejectQuoteCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRejectQuoteCompleted);
            }
            // param goes into slot 0 because OnBeginRejectQuote reads it from that exact position.
            base.InvokeAsync(this.onBeginRejectQuoteDelegate, new object[] {
                        param}, this.onEndRejectQuoteDelegate, this.onRejectQuoteCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking form: the calling thread waits for the server's reply. Faults and communication
        /// failures are thrown straight to the caller instead of being reported through
        /// SetQuoteClosurePercentCompleted.
        /// </summary>
        public SWWebParam SetQuoteClosurePercent(SWWebParam param) {
            return base.Channel.SetQuoteClosurePercent(param);
        }
        
        /// <summary>
        /// Asynchronous start of SetQuoteClosurePercent. Pair each call with exactly one
        /// EndSetQuoteClosurePercent on the returned IAsyncResult to get the result.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetQuoteClosurePercent(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetQuoteClosurePercent(param, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the reply of the call identified by result, waiting if needed, and throws any
        /// error the call produced.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndSetQuoteClosurePercent(System.IAsyncResult result) {
            return base.Channel.EndSetQuoteClosurePercent(result);
        }
        
        /// <summary>
        /// Unpacks the one-element argument array from SetQuoteClosurePercentAsync; the cast
        /// expects an SWWebParam at index 0.
        /// </summary>
        private System.IAsyncResult OnBeginSetQuoteClosurePercent(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSetQuoteClosurePercent(param, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the reply inside a one-element array, the shape the completed-event args are
        /// built from.
        /// </summary>
        private object[] OnEndSetQuoteClosurePercent(System.IAsyncResult result) {
            SWWebParam retVal = this.EndSetQuoteClosurePercent(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Posted by InvokeAsync after OnEndSetQuoteClosurePercent. It turns the untyped completion
        /// state into SetQuoteClosurePercentCompletedEventArgs and raises the event only when
        /// someone has subscribed.
        /// </summary>
        private void OnSetQuoteClosurePercentCompleted(object state) {
            if ((this.SetQuoteClosurePercentCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetQuoteClosurePercentCompleted(this, new SetQuoteClosurePercentCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Same as the two-argument overload with userState set to null.
        /// </summary>
        public void SetQuoteClosurePercentAsync(SWWebParam param) {
            this.SetQuoteClosurePercentAsync(param, null);
        }
        
        /// <summary>
        /// The delegate fields are filled lazily, on the first call only. The completion callback
        /// is a SendOrPostCallback because InvokeAsync delivers it by posting through the
        /// synchronization context rather than calling it on the I/O thread.
        /// </summary>
        public void SetQuoteClosurePercentAsync(SWWebParam param, object userState) {
            if ((this.onBeginSetQuoteClosurePercentDelegate == null)) {
                this.onBeginSetQuoteClosurePercentDelegate = new BeginOperationDelegate(this.OnBeginSetQuoteClosurePercent);
            }
            if ((this.onEndSetQuoteClosurePercentDelegate == null)) {
                this.onEndSetQuoteClosurePercentDelegate = new EndOperationDelegate(this.OnEndSetQuoteClosurePercent);
            }
            if ((this.onSetQuoteClosurePercentCompletedDelegate == null)) {
                this.onSetQuoteClosurePercentCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetQuoteClosurePercentCompleted);
            }
            base.InvokeAsync(this.onBeginSetQuoteClosurePercentDelegate, new object[] {
                        param}, this.onEndSetQuoteClosurePercentDelegate, this.onSetQuoteClosurePercentCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call for SetQuoteClosureDate. It returns the server's SWWebParam, or throws if
        /// the call fails.
        /// </summary>
        public SWWebParam SetQuoteClosureDate(SWWebParam param) {
            return base.Channel.SetQuoteClosureDate(param);
        }
        
        /// <summary>
        /// Starts SetQuoteClosureDate without waiting. callback fires when the reply is ready, and
        /// asyncState comes back through the IAsyncResult.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetQuoteClosureDate(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetQuoteClosureDate(param, callback, asyncState);
        }
        
        /// <summary>
        /// Collects the reply for a BeginSetQuoteClosureDate call. An exception raised during the
        /// call appears here.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndSetQuoteClosureDate(System.IAsyncResult result) {
            return base.Channel.EndSetQuoteClosureDate(result);
        }
        
        /// <summary>
        /// Bridges InvokeAsync's untyped argument array to the typed Begin method, reading the
        /// parameter from slot 0.
        /// </summary>
        private System.IAsyncResult OnBeginSetQuoteClosureDate(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSetQuoteClosureDate(param, callback, asyncState);
        }
        
        /// <summary>
        /// Packs the reply into the single-slot results array that
        /// SetQuoteClosureDateCompletedEventArgs receives.
        /// </summary>
        private object[] OnEndSetQuoteClosureDate(System.IAsyncResult result) {
            SWWebParam retVal = this.EndSetQuoteClosureDate(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// The completion state is always the InvokeAsyncCompletedEventArgs that ClientBase passes
        /// to the posted callback, so the cast relies on InvokeAsync being the only caller.
        /// </summary>
        private void OnSetQuoteClosureDateCompleted(object state) {
            if ((this.SetQuoteClosureDateCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetQuoteClosureDateCompleted(this, new SetQuoteClosureDateCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Starts the call with no user state attached.
        /// </summary>
        public void SetQuoteClosureDateAsync(SWWebParam param) {
            this.SetQuoteClosureDateAsync(param, null);
        }
        
        /// <summary>
        /// The caching checks mean a single set of three delegates serves every
        /// SetQuoteClosureDateAsync call on this client instance.
        /// </summary>
        public void SetQuoteClosureDateAsync(SWWebParam param, object userState) {
            if ((this.onBeginSetQuoteClosureDateDelegate == null)) {
                this.onBeginSetQuoteClosureDateDelegate = new BeginOperationDelegate(this.OnBeginSetQuoteClosureDate);
            }
            if ((this.onEndSetQuoteClosureDateDelegate == null)) {
                this.onEndSetQuoteClosureDateDelegate = new EndOperationDelegate(this.OnEndSetQuoteClosureDate);
            }
            if ((this.onSetQuoteClosureDateCompletedDelegate == null)) {
                this.onSetQuoteClosureDateCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetQuoteClosureDateCompleted);
            }
            base.InvokeAsync(this.onBeginSetQuoteClosureDateDelegate, new object[] {
                        param}, this.onEndSetQuoteClosureDateDelegate, this.onSetQuoteClosureDateCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Sends feedback synchronously and returns the server's SWWebParam response. The caller is
        /// blocked for the full round trip.
        /// </summary>
        public SWWebParam SendFeedback(SWWebParam param) {
            return base.Channel.SendFeedback(param);
        }
        
        /// <summary>
        /// Non-blocking start of SendFeedback on the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSendFeedback(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSendFeedback(param, callback, asyncState);
        }
        
        /// <summary>
        /// Completes SendFeedback, blocking until the reply arrives if it has not yet done so.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndSendFeedback(System.IAsyncResult result) {
            return base.Channel.EndSendFeedback(result);
        }
        
        /// <summary>
        /// Reads the single SWWebParam argument that SendFeedbackAsync placed at index 0.
        /// </summary>
        private System.IAsyncResult OnBeginSendFeedback(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSendFeedback(param, callback, asyncState);
        }
        
        /// <summary>
        /// Exposes the reply as element 0 of the results array.
        /// </summary>
        private object[] OnEndSendFeedback(System.IAsyncResult result) {
            SWWebParam retVal = this.EndSendFeedback(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises SendFeedbackCompleted on the captured context with the reply, error, cancellation
        /// flag and caller's user state.
        /// </summary>
        private void OnSendFeedbackCompleted(object state) {
            if ((this.SendFeedbackCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SendFeedbackCompleted(this, new SendFeedbackCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload that passes a null userState.
        /// </summary>
        public void SendFeedbackAsync(SWWebParam param) {
            this.SendFeedbackAsync(param, null);
        }
        
        /// <summary>
        /// Lazily builds and caches the begin, end and completion delegates, then lets InvokeAsync
        /// run the full start, finish and notify sequence.
        /// </summary>
        public void SendFeedbackAsync(SWWebParam param, object userState) {
            if ((this.onBeginSendFeedbackDelegate == null)) {
                this.onBeginSendFeedbackDelegate = new BeginOperationDelegate(this.OnBeginSendFeedback);
            }
            if ((this.onEndSendFeedbackDelegate == null)) {
                this.onEndSendFeedbackDelegate = new EndOperationDelegate(this.OnEndSendFeedback);
            }
            if ((this.onSendFeedbackCompletedDelegate == null)) {
                this.onSendFeedbackCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendFeedbackCompleted);
            }
            base.InvokeAsync(this.onBeginSendFeedbackDelegate, new object[] {
                        param}, this.onEndSendFeedbackDelegate, this.onSendFeedbackCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Fetches a quote synchronously; the request details travel inside param and the quote
        /// comes back inside the returned SWWebParam.
        /// </summary>
        public SWWebParam GetQuote(SWWebParam param) {
            return base.Channel.GetQuote(param);
        }
        
        /// <summary>
        /// Begins GetQuote on the channel and returns at once with an IAsyncResult.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetQuote(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetQuote(param, callback, asyncState);
        }
        
        /// <summary>
        /// Ends GetQuote and returns its SWWebParam, throwing any error from the call.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndGetQuote(System.IAsyncResult result) {
            return base.Channel.EndGetQuote(result);
        }
        
        /// <summary>
        /// Casts inValues[0] back to SWWebParam and starts the request through BeginGetQuote.
        /// </summary>
        private System.IAsyncResult OnBeginGetQuote(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetQuote(param, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the fetched quote in the one-element results array.
        /// </summary>
        private object[] OnEndGetQuote(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetQuote(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Delivers the GetQuote result to subscribers through GetQuoteCompletedEventArgs. Nothing
        /// happens if GetQuoteCompleted has no handlers.
        /// </summary>
        private void OnGetQuoteCompleted(object state) {
            if ((this.GetQuoteCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetQuoteCompleted(this, new GetQuoteCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Starts GetQuote asynchronously without a user state.
        /// </summary>
        public void GetQuoteAsync(SWWebParam param) {
            this.GetQuoteAsync(param, null);
        }
        
        /// <summary>
        /// As with the other XAsync methods, the three delegates are cached after the first call
        /// and userState is carried through to GetQuoteCompleted.
        /// </summary>
        public void GetQuoteAsync(SWWebParam param, object userState) {
            if ((this.onBeginGetQuoteDelegate == null)) {
                this.onBeginGetQuoteDelegate = new BeginOperationDelegate(this.OnBeginGetQuote);
            }
            if ((this.onEndGetQuoteDelegate == null)) {
                this.onEndGetQuoteDelegate = new EndOperationDelegate(this.OnEndGetQuote);
            }
            if ((this.onGetQuoteCompletedDelegate == null)) {
                this.onGetQuoteCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetQuoteCompleted);
            }
            base.InvokeAsync(this.onBeginGetQuoteDelegate, new object[] {
                        param}, this.onEndGetQuoteDelegate, this.onGetQuoteCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Saves an attachment synchronously. The data to save and the server's answer both travel
        /// as SWWebParam.
        /// </summary>
        public SWWebParam SaveAttachment(SWWebParam param) {
            return base.Channel.SaveAttachment(param);
        }
        
        /// <summary>
        /// Begins SaveAttachment without blocking.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSaveAttachment(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSaveAttachment(param, callback, asyncState);
        }
        
        /// <summary>
        /// Completes SaveAttachment and returns the server's SWWebParam.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndSaveAttachment(System.IAsyncResult result) {
            return base.Channel.EndSaveAttachment(result);
        }
        
        /// <summary>
        /// Pulls the attachment parameter out of slot 0 of the array that SaveAttachmentAsync
        /// built.
        /// </summary>
        private System.IAsyncResult OnBeginSaveAttachment(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSaveAttachment(param, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the server reply as a single-element results array.
        /// </summary>
        private object[] OnEndSaveAttachment(System.IAsyncResult result) {
            SWWebParam retVal = this.EndSaveAttachment(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Builds SaveAttachmentCompletedEventArgs from the posted completion state and raises
        /// SaveAttachmentCompleted when a handler is attached.
        /// </summary>
        private void OnSaveAttachmentCompleted(object state) {
            if ((this.SaveAttachmentCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SaveAttachmentCompleted(this, new SaveAttachmentCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Calls the full overload with a null user state.
        /// </summary>
        public void SaveAttachmentAsync(SWWebParam param) {
            this.SaveAttachmentAsync(param, null);
        }
        
        /// <summary>
        /// Creates the three SaveAttachment delegates once, then starts the call through
        /// InvokeAsync with param in slot 0.
        /// </summary>
        public void SaveAttachmentAsync(SWWebParam param, object userState) {
            if ((this.onBeginSaveAttachmentDelegate == null)) {
                this.onBeginSaveAttachmentDelegate = new BeginOperationDelegate(this.OnBeginSaveAttachment);
            }
            if ((this.onEndSaveAttachmentDelegate == null)) {
                this.onEndSaveAttachmentDelegate = new EndOperationDelegate(this.OnEndSaveAttachment);
            }
            if ((this.onSaveAttachmentCompletedDelegate == null)) {
                this.onSaveAttachmentCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSaveAttachmentCompleted);
            }
            base.InvokeAsync(this.onBeginSaveAttachmentDelegate, new object[] {
                        param}, this.onEndSaveAttachmentDelegate, this.onSaveAttachmentCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call that links an attachment to a quote, returning the server's SWWebParam.
        /// </summary>
        public SWWebParam LinkAttachmentToQuote(SWWebParam param) {
            return base.Channel.LinkAttachmentToQuote(param);
        }
        
        /// <summary>
        /// Starts LinkAttachmentToQuote asynchronously.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginLinkAttachmentToQuote(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLinkAttachmentToQuote(param, callback, asyncState);
        }
        
        /// <summary>
        /// Completes LinkAttachmentToQuote, throwing any failure from the call.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndLinkAttachmentToQuote(System.IAsyncResult result) {
            return base.Channel.EndLinkAttachmentToQuote(result);
        }
        
        /// <summary>
        /// Unpacks slot 0 and forwards it to BeginLinkAttachmentToQuote.
        /// </summary>
        private System.IAsyncResult OnBeginLinkAttachmentToQuote(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginLinkAttachmentToQuote(param, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the reply for InvokeAsync's results.
        /// </summary>
        private object[] OnEndLinkAttachmentToQuote(System.IAsyncResult result) {
            SWWebParam retVal = this.EndLinkAttachmentToQuote(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises LinkAttachmentToQuoteCompleted on the captured synchronization context, passing
        /// the reply, error and user state.
        /// </summary>
        private void OnLinkAttachmentToQuoteCompleted(object state) {
            if ((this.LinkAttachmentToQuoteCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.LinkAttachmentToQuoteCompleted(this, new LinkAttachmentToQuoteCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Null user state overload.
        /// </summary>
        public void LinkAttachmentToQuoteAsync(SWWebParam param) {
            this.LinkAttachmentToQuoteAsync(param, null);
        }
        
        /// <summary>
        /// Reuses the cached delegates after the first call and hands the call to InvokeAsync.
        /// </summary>
        public void LinkAttachmentToQuoteAsync(SWWebParam param, object userState) {
            if ((this.onBeginLinkAttachmentToQuoteDelegate == null)) {
                this.onBeginLinkAttachmentToQuoteDelegate = new BeginOperationDelegate(this.OnBeginLinkAttachmentToQuote);
            }
            if ((this.onEndLinkAttachmentToQuoteDelegate == null)) {
                this.onEndLinkAttachmentToQuoteDelegate = new EndOperationDelegate(this.OnEndLinkAttachmentToQuote);
            }
            if ((this.onLinkAttachmentToQuoteCompletedDelegate == null)) {
                this.onLinkAttachmentToQuoteCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLinkAttachmentToQuoteCompleted);
            }
            base.InvokeAsync(this.onBeginLinkAttachmentToQuoteDelegate, new object[] {
                        param}, this.onEndLinkAttachmentToQuoteDelegate, this.onLinkAttachmentToQuoteCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Synchronously asks the server to clear attachments, using whatever param identifies, and
        /// returns its reply.
        /// </summary>
        public SWWebParam ClearAttachments(SWWebParam param) {
            return base.Channel.ClearAttachments(param);
        }
        
        /// <summary>
        /// Begins ClearAttachments without blocking.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginClearAttachments(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginClearAttachments(param, callback, asyncState);
        }
        
        /// <summary>
        /// Ends ClearAttachments and returns the SWWebParam reply.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndClearAttachments(System.IAsyncResult result) {
            return base.Channel.EndClearAttachments(result);
        }
        
        /// <summary>
        /// Reads the SWWebParam argument from index 0 of inValues.
        /// </summary>
        private System.IAsyncResult OnBeginClearAttachments(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginClearAttachments(param, callback, asyncState);
        }
        
        /// <summary>
        /// Packs the reply as element 0 of the results.
        /// </summary>
        private object[] OnEndClearAttachments(System.IAsyncResult result) {
            SWWebParam retVal = this.EndClearAttachments(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Forwards completion to ClearAttachmentsCompleted subscribers; when there are none, the
        /// outcome is dropped.
        /// </summary>
        private void OnClearAttachmentsCompleted(object state) {
            if ((this.ClearAttachmentsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ClearAttachmentsCompleted(this, new ClearAttachmentsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Starts ClearAttachments with no user state.
        /// </summary>
        public void ClearAttachmentsAsync(SWWebParam param) {
            this.ClearAttachmentsAsync(param, null);
        }
        
        /// <summary>
        /// Lazily creates the ClearAttachments delegates, then starts the event-based call.
        /// </summary>
        public void ClearAttachmentsAsync(SWWebParam param, object userState) {
            if ((this.onBeginClearAttachmentsDelegate == null)) {
                this.onBeginClearAttachmentsDelegate = new BeginOperationDelegate(this.OnBeginClearAttachments);
            }
            if ((this.onEndClearAttachmentsDelegate == null)) {
                this.onEndClearAttachmentsDelegate = new EndOperationDelegate(this.OnEndClearAttachments);
            }
            if ((this.onClearAttachmentsCompletedDelegate == null)) {
                this.onClearAttachmentsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnClearAttachmentsCompleted);
            }
            base.InvokeAsync(this.onBeginClearAttachmentsDelegate, new object[] {
                        param}, this.onEndClearAttachmentsDelegate, this.onClearAttachmentsCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Retrieves an attachment synchronously, with the result carried in the returned
        /// SWWebParam.
        /// </summary>
        public SWWebParam GetAttachment(SWWebParam param) {
            return base.Channel.GetAttachment(param);
        }
        
        /// <summary>
        /// Begins GetAttachment on the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetAttachment(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAttachment(param, callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetAttachment, blocking if the reply is still pending.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndGetAttachment(System.IAsyncResult result) {
            return base.Channel.EndGetAttachment(result);
        }
        
        /// <summary>
        /// Casts the single argument back from the untyped array before starting the call.
        /// </summary>
        private System.IAsyncResult OnBeginGetAttachment(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetAttachment(param, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the attachment reply in a one-element array.
        /// </summary>
        private object[] OnEndGetAttachment(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetAttachment(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises GetAttachmentCompleted with typed args built from the posted state.
        /// </summary>
        private void OnGetAttachmentCompleted(object state) {
            if ((this.GetAttachmentCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetAttachmentCompleted(this, new GetAttachmentCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload without user state.
        /// </summary>
        public void GetAttachmentAsync(SWWebParam param) {
            this.GetAttachmentAsync(param, null);
        }
        
        /// <summary>
        /// Caches the three GetAttachment delegates and invokes the operation through ClientBase.
        /// </summary>
        public void GetAttachmentAsync(SWWebParam param, object userState) {
            if ((this.onBeginGetAttachmentDelegate == null)) {
                this.onBeginGetAttachmentDelegate = new BeginOperationDelegate(this.OnBeginGetAttachment);
            }
            if ((this.onEndGetAttachmentDelegate == null)) {
                this.onEndGetAttachmentDelegate = new EndOperationDelegate(this.OnEndGetAttachment);
            }
            if ((this.onGetAttachmentCompletedDelegate == null)) {
                this.onGetAttachmentCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAttachmentCompleted);
            }
            base.InvokeAsync(this.onBeginGetAttachmentDelegate, new object[] {
                        param}, this.onEndGetAttachmentDelegate, this.onGetAttachmentCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking PrepareAttachmentDownload call returning the server's SWWebParam.
        /// </summary>
        public SWWebParam PrepareAttachmentDownload(SWWebParam param) {
            return base.Channel.PrepareAttachmentDownload(param);
        }
        
        /// <summary>
        /// Asynchronous start of PrepareAttachmentDownload.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPrepareAttachmentDownload(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginPrepareAttachmentDownload(param, callback, asyncState);
        }
        
        /// <summary>
        /// Asynchronous end of PrepareAttachmentDownload; errors surface here.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndPrepareAttachmentDownload(System.IAsyncResult result) {
            return base.Channel.EndPrepareAttachmentDownload(result);
        }
        
        /// <summary>
        /// Extracts param from slot 0 and begins the call.
        /// </summary>
        private System.IAsyncResult OnBeginPrepareAttachmentDownload(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginPrepareAttachmentDownload(param, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the reply for the completed-event args.
        /// </summary>
        private object[] OnEndPrepareAttachmentDownload(System.IAsyncResult result) {
            SWWebParam retVal = this.EndPrepareAttachmentDownload(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Converts the completion state to PrepareAttachmentDownloadCompletedEventArgs and raises
        /// the event if it has handlers.
        /// </summary>
        private void OnPrepareAttachmentDownloadCompleted(object state) {
            if ((this.PrepareAttachmentDownloadCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.PrepareAttachmentDownloadCompleted(this, new PrepareAttachmentDownloadCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void PrepareAttachmentDownloadAsync(SWWebParam param) {
            this.PrepareAttachmentDownloadAsync(param, null);
        }
        
        /// <summary>
        /// Sets up the cached delegates on first use, then starts the call through InvokeAsync.
        /// </summary>
        public void PrepareAttachmentDownloadAsync(SWWebParam param, object userState) {
            if ((this.onBeginPrepareAttachmentDownloadDelegate == null)) {
                this.onBeginPrepareAttachmentDownloadDelegate = new BeginOperationDelegate(this.OnBeginPrepareAttachmentDownload);
            }
            if ((this.onEndPrepareAttachmentDownloadDelegate == null)) {
                this.onEndPrepareAttachmentDownloadDelegate = new EndOperationDelegate(this.OnEndPrepareAttachmentDownload);
            }
            if ((this.onPrepareAttachmentDownloadCompletedDelegate == null)) {
                this.onPrepareAttachmentDownloadCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPrepareAttachmentDownloadCompleted);
            }
            base.InvokeAsync(this.onBeginPrepareAttachmentDownloadDelegate, new object[] {
                        param}, this.onEndPrepareAttachmentDownloadDelegate, this.onPrepareAttachmentDownloadCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Lists quotes synchronously; the criteria go in param and the list comes back inside the
        /// returned SWWebParam.
        /// </summary>
        public SWWebParam ListQuotes(SWWebParam param) {
            return base.Channel.ListQuotes(param);
        }
        
        /// <summary>
        /// Begins ListQuotes without blocking.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginListQuotes(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginListQuotes(param, callback, asyncState);
        }
        
        /// <summary>
        /// Completes ListQuotes and returns its SWWebParam.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndListQuotes(System.IAsyncResult result) {
            return base.Channel.EndListQuotes(result);
        }
        
        /// <summary>
        /// Unpacks the single SWWebParam argument from inValues.
        /// </summary>
        private System.IAsyncResult OnBeginListQuotes(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginListQuotes(param, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the list reply as element 0 of the results array.
        /// </summary>
        private object[] OnEndListQuotes(System.IAsyncResult result) {
            SWWebParam retVal = this.EndListQuotes(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises ListQuotesCompleted on the captured context with the reply, error and user state.
        /// </summary>
        private void OnListQuotesCompleted(object state) {
            if ((this.ListQuotesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ListQuotesCompleted(this, new ListQuotesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Starts ListQuotes with a null user state.
        /// </summary>
        public void ListQuotesAsync(SWWebParam param) {
            this.ListQuotesAsync(param, null);
        }
        
        /// <summary>
        /// Creates the ListQuotes delegates once, then runs the start, finish and notify sequence
        /// through InvokeAsync.
        /// </summary>
        public void ListQuotesAsync(SWWebParam param, object userState) {
            if ((this.onBeginListQuotesDelegate == null)) {
                this.onBeginListQuotesDelegate = new BeginOperationDelegate(this.OnBeginListQuotes);
            }
            if ((this.onEndListQuotesDelegate == null)) {
                this.onEndListQuotesDelegate = new EndOperationDelegate(this.OnEndListQuotes);
            }
            if ((this.onListQuotesCompletedDelegate == null)) {
                this.onListQuotesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnListQuotesCompleted);
            }
            base.InvokeAsync(this.onBeginListQuotesDelegate, new object[] {
                        param}, this.onEndListQuotesDelegate, this.onListQuotesCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call for GetPipelineQuotes through the shared channel. It returns the server's
        /// SWWebParam, and any fault is thrown directly to the caller.
        /// </summary>
        public SWWebParam GetPipelineQuotes(SWWebParam param) {
            return base.Channel.GetPipelineQuotes(param);
        }
    }
}
