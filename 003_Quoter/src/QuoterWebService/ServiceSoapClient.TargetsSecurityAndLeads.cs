/*
 * Forwards a set of SOAP operations through the channel that ClientBase manages, each taking one
 * SWWebParam and returning one SWWebParam. An operation can be exposed in up to three ways: a
 * blocking call, a Begin/End pair, and a fire-and-forget XxxAsync method whose outcome comes back
 * through an XxxCompleted event. For the event style, XxxAsync hands ClientBase.InvokeAsync three
 * adapters: OnBeginXxx unpacks the argument array and calls BeginXxx. When the call ends, OnEndXxx
 * calls EndXxx and boxes the reply, and OnXxxCompletedXxx raises the event. The adapters are
 * cached per operation in delegate fields on the client instance.
 */
namespace Quoter.QuoterWebService {
    using System;
    
    
    public partial class ServiceSoapClient : System.ServiceModel.ClientBase<ServiceSoap>, ServiceSoap {
        
        /// <summary>
        /// Starts the call in the APM style and returns without waiting. The callback fires when
        /// the reply or a failure arrives, and asyncState is carried on the returned IAsyncResult.
        /// The attribute only hides the member from default IntelliSense lists, which steers most
        /// callers to GetPipelineQuotesAsync instead.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetPipelineQuotes(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetPipelineQuotes(param, callback, asyncState);
        }
        
        /// <summary>
        /// Needs the IAsyncResult from BeginGetPipelineQuotes on this same client. It blocks until
        /// the call has finished, and any fault or communication error from the call is thrown
        /// here, not from Begin.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndGetPipelineQuotes(System.IAsyncResult result) {
            return base.Channel.EndGetPipelineQuotes(result);
        }
        
        /// <summary>
        /// Adapter shaped as ClientBase.BeginOperationDelegate. InvokeAsync passes in the argument
        /// array built by GetPipelineQuotesAsync, whose slot 0 holds the request. A null in that
        /// slot casts to null and is forwarded as is, while any other type throws
        /// InvalidCastException. The asyncState here comes from ClientBase, not from the caller's
        /// userState.
        /// </summary>
        private System.IAsyncResult OnBeginGetPipelineQuotes(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetPipelineQuotes(param, callback, asyncState);
        }
        
        /// <summary>
        /// Adapter shaped as EndOperationDelegate. The reply becomes the only element of an object
        /// array, which ClientBase later exposes as InvokeAsyncCompletedEventArgs.Results.
        /// </summary>
        private object[] OnEndGetPipelineQuotes(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetPipelineQuotes(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// ClientBase posts this callback through the AsyncOperation it created when
        /// GetPipelineQuotesAsync was called. Handlers therefore run on the synchronization context
        /// that was current at that moment, such as a UI thread, when one exists.
        /// </summary>
        private void OnGetPipelineQuotesCompleted(object state) {
            // With no subscriber attached, the outcome is discarded, including any error, and
            // nothing else reports it.
            if ((this.GetPipelineQuotesCompleted != null)) {
                // ClientBase passes its own completion args as state. Here they are rewrapped into
                // the operation-specific args type, keeping the boxed results, the error, the
                // cancel flag and the user token.
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetPipelineQuotesCompleted(this, new GetPipelineQuotesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Passes a null user token. A caller that starts several overlapping requests through this
        /// overload cannot match completions to requests by token.
        /// </summary>
        public void GetPipelineQuotesAsync(SWWebParam param) {
            this.GetPipelineQuotesAsync(param, null);
        }
        
        /// <summary>
        /// Returns as soon as the request is issued, and the reply is seen only through
        /// GetPipelineQuotesCompleted, so subscribe before calling. Trace:
        /// GetPipelineQuotesAsync(p, "a") sends {p} to InvokeAsync, and OnBeginGetPipelineQuotes
        /// reads p from index 0. Later, OnEndGetPipelineQuotes returns {reply}, and the event
        /// receives Results {reply} and UserState "a".
        /// </summary>
        public void GetPipelineQuotesAsync(SWWebParam param, object userState) {
            // Each adapter is built the first time it is needed and kept in a field, so later
            // calls on this client reuse the same delegate objects instead of allocating new ones.
            if ((this.onBeginGetPipelineQuotesDelegate == null)) {
                this.onBeginGetPipelineQuotesDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginGetPipelineQuotes);
            }
            if ((this.onEndGetPipelineQuotesDelegate == null)) {
                this.onEndGetPipelineQuotesDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndGetPipelineQuotes);
            }
            // The completion adapter is a SendOrPostCallback because InvokeAsync posts it through
            // the captured AsyncOperation rather than calling it directly on the thread where the
            // call finished.
            if ((this.onGetPipelineQuotesCompletedDelegate == null)) {
                this.onGetPipelineQuotesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetPipelineQuotesCompleted);
            }
            // InvokeAsync carries arguments untyped, so param is packed into a one-element array.
            // OnBeginGetPipelineQuotes reads it back from index 0, so the array layout and that
            // read must change together.
            base.InvokeAsync(this.onBeginGetPipelineQuotesDelegate, new object[] {
                        param}, this.onEndGetPipelineQuotesDelegate, this.onGetPipelineQuotesCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call: param goes out over the channel and the thread waits for the reply.
        /// Faults and communication errors are thrown rather than returned.
        /// </summary>
        public SWWebParam GetQuotesForApproval(SWWebParam param) {
            return base.Channel.GetQuotesForApproval(param);
        }
        
        /// <summary>
        /// Same APM shape as BeginGetPipelineQuotes. The returned IAsyncResult must be passed to
        /// EndGetQuotesForApproval on this client to get the reply or its exception.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetQuotesForApproval(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetQuotesForApproval(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndGetQuotesForApproval(System.IAsyncResult result) {
            return base.Channel.EndGetQuotesForApproval(result);
        }
        
        /// <summary>
        /// The cast fixes this adapter to a single SWWebParam argument, which matches the
        /// one-element array built in GetQuotesForApprovalAsync.
        /// </summary>
        private System.IAsyncResult OnBeginGetQuotesForApproval(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetQuotesForApproval(param, callback, asyncState);
        }
        
        /// <summary>
        /// If EndGetQuotesForApproval throws, no array is returned. ClientBase catches the
        /// exception and delivers it as the Error of the completion args instead.
        /// </summary>
        private object[] OnEndGetQuotesForApproval(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetQuotesForApproval(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Because a failure travels inside the event args, a handler should check Error before
        /// using anything from the result.
        /// </summary>
        private void OnGetQuotesForApprovalCompleted(object state) {
            if ((this.GetQuotesForApprovalCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetQuotesForApprovalCompleted(this, new GetQuotesForApprovalCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Delegates to the two-argument overload with a null userState.
        /// </summary>
        public void GetQuotesForApprovalAsync(SWWebParam param) {
            this.GetQuotesForApprovalAsync(param, null);
        }
        
        /// <summary>
        /// Each call starts an independent request, and calls may overlap. Their completions all
        /// arrive on GetQuotesForApprovalCompleted, and the only way to tell them apart is the
        /// userState echoed back in the args.
        /// </summary>
        public void GetQuotesForApprovalAsync(SWWebParam param, object userState) {
            if ((this.onBeginGetQuotesForApprovalDelegate == null)) {
                this.onBeginGetQuotesForApprovalDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginGetQuotesForApproval);
            }
            if ((this.onEndGetQuotesForApprovalDelegate == null)) {
                this.onEndGetQuotesForApprovalDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndGetQuotesForApproval);
            }
            if ((this.onGetQuotesForApprovalCompletedDelegate == null)) {
                this.onGetQuotesForApprovalCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetQuotesForApprovalCompleted);
            }
            // userState is passed to InvokeAsync separately from the argument array, and it
            // reappears unchanged as UserState in the completion args.
            base.InvokeAsync(this.onBeginGetQuotesForApprovalDelegate, new object[] {
                        param}, this.onEndGetQuotesForApprovalDelegate, this.onGetQuotesForApprovalCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Synchronous pass-through. Whatever reply object the channel returns is handed straight
        /// back, with no checks or copies on this side.
        /// </summary>
        public SWWebParam GetQuoteVersions(SWWebParam param) {
            return base.Channel.GetQuoteVersions(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetQuoteVersions(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            // The channel performs the send, and this method adds no state of its own, so
            // Begin/End calls here do not touch the cached delegate fields used by
            // GetQuoteVersionsAsync.
            return base.Channel.BeginGetQuoteVersions(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndGetQuoteVersions(System.IAsyncResult result) {
            return base.Channel.EndGetQuoteVersions(result);
        }
        
        /// <summary>
        /// InvokeAsync reaches this method through onBeginGetQuoteVersionsDelegate. The callback it
        /// receives is ClientBase's own, and that callback later triggers OnEndGetQuoteVersions.
        /// </summary>
        private System.IAsyncResult OnBeginGetQuoteVersions(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetQuoteVersions(param, callback, asyncState);
        }
        
        /// <summary>
        /// Index 0 of this array is the only slot, and the event args are built from it.
        /// </summary>
        private object[] OnEndGetQuoteVersions(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetQuoteVersions(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Runs once the call started by GetQuoteVersionsAsync has ended, whether it succeeded or
        /// failed, and only then raises GetQuoteVersionsCompleted.
        /// </summary>
        private void OnGetQuoteVersionsCompleted(object state) {
            if ((this.GetQuoteVersionsCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetQuoteVersionsCompleted(this, new GetQuoteVersionsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetQuoteVersionsAsync(SWWebParam param) {
            this.GetQuoteVersionsAsync(param, null);
        }
        
        /// <summary>
        /// The delegate fields checked below belong to this operation alone, so GetQuoteVersions
        /// requests never share adapters with the other operations.
        /// </summary>
        public void GetQuoteVersionsAsync(SWWebParam param, object userState) {
            if ((this.onBeginGetQuoteVersionsDelegate == null)) {
                this.onBeginGetQuoteVersionsDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginGetQuoteVersions);
            }
            if ((this.onEndGetQuoteVersionsDelegate == null)) {
                this.onEndGetQuoteVersionsDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndGetQuoteVersions);
            }
            if ((this.onGetQuoteVersionsCompletedDelegate == null)) {
                this.onGetQuoteVersionsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetQuoteVersionsCompleted);
            }
            // The three cached adapters and the token are handed to InvokeAsync together. Swapping
            // one for another operation's adapter would send the wrong request or raise the wrong
            // event.
            base.InvokeAsync(this.onBeginGetQuoteVersionsDelegate, new object[] {
                        param}, this.onEndGetQuoteVersionsDelegate, this.onGetQuoteVersionsCompletedDelegate, userState);
        }
        
        /// <summary>
        /// The same SWWebParam type carries both the request and the reply. How the returned object
        /// is read is left entirely to the caller.
        /// </summary>
        public SWWebParam SaveTargets(SWWebParam param) {
            return base.Channel.SaveTargets(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSaveTargets(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            // The reply for this save can only be read through EndSaveTargets. A client that never
            // calls End sees neither the reply nor any error.
            return base.Channel.BeginSaveTargets(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndSaveTargets(System.IAsyncResult result) {
            return base.Channel.EndSaveTargets(result);
        }
        
        /// <summary>
        /// This adapter's asyncState comes from ClientBase, so nothing the caller supplies is
        /// visible here. The caller's token is held apart and rejoins the result at completion.
        /// </summary>
        private System.IAsyncResult OnBeginSaveTargets(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSaveTargets(param, callback, asyncState);
        }
        
        /// <summary>
        /// Runs from ClientBase's completion callback after the channel finishes, and its return
        /// value becomes the Results of the completion args.
        /// </summary>
        private object[] OnEndSaveTargets(System.IAsyncResult result) {
            SWWebParam retVal = this.EndSaveTargets(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// A handler attached after the call finishes is still invoked, because the check below
        /// reads the event only when the completion is posted.
        /// </summary>
        private void OnSaveTargetsCompleted(object state) {
            if ((this.SaveTargetsCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.SaveTargetsCompleted(this, new SaveTargetsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Use the two-argument overload when more than one SaveTargets request may be in flight,
        /// so their completions can be matched.
        /// </summary>
        public void SaveTargetsAsync(SWWebParam param) {
            this.SaveTargetsAsync(param, null);
        }
        
        /// <summary>
        /// Builds the adapters lazily on first use. Without the null checks, every call would
        /// allocate three new delegates.
        /// </summary>
        public void SaveTargetsAsync(SWWebParam param, object userState) {
            if ((this.onBeginSaveTargetsDelegate == null)) {
                this.onBeginSaveTargetsDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginSaveTargets);
            }
            if ((this.onEndSaveTargetsDelegate == null)) {
                this.onEndSaveTargetsDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndSaveTargets);
            }
            if ((this.onSaveTargetsCompletedDelegate == null)) {
                this.onSaveTargetsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSaveTargetsCompleted);
            }
            // InvokeAsync returns immediately, and the request runs in the background. Any
            // exception from the send is reported through SaveTargetsCompleted rather than thrown
            // here.
            base.InvokeAsync(this.onBeginSaveTargetsDelegate, new object[] {
                        param}, this.onEndSaveTargetsDelegate, this.onSaveTargetsCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking request: the thread waits for the service, and the reply is returned exactly as
        /// the channel delivers it.
        /// </summary>
        public SWWebParam GetTarget(SWWebParam param) {
            return base.Channel.GetTarget(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetTarget(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            // Thin forwarding to the channel's Begin method. The callback and asyncState pass
            // through untouched.
            return base.Channel.BeginGetTarget(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndGetTarget(System.IAsyncResult result) {
            return base.Channel.EndGetTarget(result);
        }
        
        /// <summary>
        /// Unpacks the argument array built in GetTargetAsync. Slot 0 is the only argument this
        /// operation takes.
        /// </summary>
        private System.IAsyncResult OnBeginGetTarget(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetTarget(param, callback, asyncState);
        }
        
        /// <summary>
        /// Any exception from EndGetTarget propagates out of this adapter, and ClientBase turns it
        /// into the completion's Error.
        /// </summary>
        private object[] OnEndGetTarget(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetTarget(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Reads the event once per check, then raises it with the rewrapped args. The sender is
        /// this client, so one handler can serve several clients.
        /// </summary>
        private void OnGetTargetCompleted(object state) {
            if ((this.GetTargetCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetTargetCompleted(this, new GetTargetCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetTargetAsync(SWWebParam param) {
            this.GetTargetAsync(param, null);
        }
        
        /// <summary>
        /// Starts GetTarget without blocking, and its result arrives later on GetTargetCompleted.
        /// </summary>
        public void GetTargetAsync(SWWebParam param, object userState) {
            if ((this.onBeginGetTargetDelegate == null)) {
                this.onBeginGetTargetDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginGetTarget);
            }
            if ((this.onEndGetTargetDelegate == null)) {
                this.onEndGetTargetDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndGetTarget);
            }
            if ((this.onGetTargetCompletedDelegate == null)) {
                this.onGetTargetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetTargetCompleted);
            }
            // Same packing rule as the other Async methods: the array layout here and the index
            // read in OnBeginGetTarget must match.
            base.InvokeAsync(this.onBeginGetTargetDelegate, new object[] {
                        param}, this.onEndGetTargetDelegate, this.onGetTargetCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Synchronous form. It waits for the service and throws on a fault or a communication
        /// error.
        /// </summary>
        public SWWebParam GetTargetValue(SWWebParam param) {
            return base.Channel.GetTargetValue(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetTargetValue(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetTargetValue(param, callback, asyncState);
        }
        
        /// <summary>
        /// Pair this with the IAsyncResult from BeginGetTargetValue. The call blocks until that
        /// operation has finished.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndGetTargetValue(System.IAsyncResult result) {
            return base.Channel.EndGetTargetValue(result);
        }
        
        /// <summary>
        /// Invoked by ClientBase with the boxed arguments. A non-SWWebParam value in slot 0 fails
        /// the cast here.
        /// </summary>
        private System.IAsyncResult OnBeginGetTargetValue(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetTargetValue(param, callback, asyncState);
        }
        
        /// <summary>
        /// Boxing the reply into a one-element array lets ClientBase treat every operation's result
        /// the same way.
        /// </summary>
        private object[] OnEndGetTargetValue(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetTargetValue(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// The completion args carry the user token, so a handler can tell which
        /// GetTargetValueAsync call this completion answers.
        /// </summary>
        private void OnGetTargetValueCompleted(object state) {
            if ((this.GetTargetValueCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetTargetValueCompleted(this, new GetTargetValueCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetTargetValueAsync(SWWebParam param) {
            this.GetTargetValueAsync(param, null);
        }
        
        /// <summary>
        /// The first call allocates the adapters, and later calls reuse them through the fields.
        /// </summary>
        public void GetTargetValueAsync(SWWebParam param, object userState) {
            if ((this.onBeginGetTargetValueDelegate == null)) {
                this.onBeginGetTargetValueDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginGetTargetValue);
            }
            if ((this.onEndGetTargetValueDelegate == null)) {
                this.onEndGetTargetValueDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndGetTargetValue);
            }
            if ((this.onGetTargetValueCompletedDelegate == null)) {
                this.onGetTargetValueCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetTargetValueCompleted);
            }
            base.InvokeAsync(this.onBeginGetTargetValueDelegate, new object[] {
                        param}, this.onEndGetTargetValueDelegate, this.onGetTargetValueCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call whose reply is whatever the service sends back in SWWebParam form.
        /// </summary>
        public SWWebParam GetSecurity(SWWebParam param) {
            return base.Channel.GetSecurity(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetSecurity(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            // APM start for GetSecurity. The call is already in flight when this returns.
            return base.Channel.BeginGetSecurity(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndGetSecurity(System.IAsyncResult result) {
            return base.Channel.EndGetSecurity(result);
        }
        
        /// <summary>
        /// The private adapter exists only to match the BeginOperationDelegate signature that
        /// InvokeAsync expects.
        /// </summary>
        private System.IAsyncResult OnBeginGetSecurity(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetSecurity(param, callback, asyncState);
        }
        
        /// <summary>
        /// The reply is placed at index 0, which is where the completion args read it from.
        /// </summary>
        private object[] OnEndGetSecurity(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetSecurity(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Runs on the context captured when GetSecurityAsync was called. If no context was current
        /// then, it runs on a thread-pool thread instead.
        /// </summary>
        private void OnGetSecurityCompleted(object state) {
            if ((this.GetSecurityCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetSecurityCompleted(this, new GetSecurityCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetSecurityAsync(SWWebParam param) {
            this.GetSecurityAsync(param, null);
        }
        
        /// <summary>
        /// Event-based entry for GetSecurity: handlers on GetSecurityCompleted receive the outcome
        /// or the error.
        /// </summary>
        public void GetSecurityAsync(SWWebParam param, object userState) {
            if ((this.onBeginGetSecurityDelegate == null)) {
                this.onBeginGetSecurityDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginGetSecurity);
            }
            if ((this.onEndGetSecurityDelegate == null)) {
                this.onEndGetSecurityDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndGetSecurity);
            }
            if ((this.onGetSecurityCompletedDelegate == null)) {
                this.onGetSecurityCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetSecurityCompleted);
            }
            // The argument array holds param at index 0 for OnBeginGetSecurity.
            base.InvokeAsync(this.onBeginGetSecurityDelegate, new object[] {
                        param}, this.onEndGetSecurityDelegate, this.onGetSecurityCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Synchronous save. The channel call blocks, and errors surface as exceptions.
        /// </summary>
        public SWWebParam SaveSecurity(SWWebParam param) {
            return base.Channel.SaveSecurity(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSaveSecurity(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            // Only the matching EndSaveSecurity call yields the reply or rethrows the failure.
            return base.Channel.BeginSaveSecurity(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndSaveSecurity(System.IAsyncResult result) {
            return base.Channel.EndSaveSecurity(result);
        }
        
        /// <summary>
        /// Casts the single boxed argument back to SWWebParam before starting the channel call.
        /// </summary>
        private System.IAsyncResult OnBeginSaveSecurity(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSaveSecurity(param, callback, asyncState);
        }
        
        /// <summary>
        /// When EndSaveSecurity throws, the exception replaces the result array as the completion's
        /// Error.
        /// </summary>
        private object[] OnEndSaveSecurity(System.IAsyncResult result) {
            SWWebParam retVal = this.EndSaveSecurity(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Does nothing unless a handler is attached to SaveSecurityCompleted, so an unobserved
        /// failure goes unreported.
        /// </summary>
        private void OnSaveSecurityCompleted(object state) {
            if ((this.SaveSecurityCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.SaveSecurityCompleted(this, new SaveSecurityCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SaveSecurityAsync(SWWebParam param) {
            this.SaveSecurityAsync(param, null);
        }
        
        /// <summary>
        /// Reuses the cached adapters after the first call and starts the request without waiting.
        /// </summary>
        public void SaveSecurityAsync(SWWebParam param, object userState) {
            if ((this.onBeginSaveSecurityDelegate == null)) {
                this.onBeginSaveSecurityDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginSaveSecurity);
            }
            if ((this.onEndSaveSecurityDelegate == null)) {
                this.onEndSaveSecurityDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndSaveSecurity);
            }
            if ((this.onSaveSecurityCompletedDelegate == null)) {
                this.onSaveSecurityCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSaveSecurityCompleted);
            }
            base.InvokeAsync(this.onBeginSaveSecurityDelegate, new object[] {
                        param}, this.onEndSaveSecurityDelegate, this.onSaveSecurityCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call to AddLead, returning the service's SWWebParam reply unchanged.
        /// </summary>
        public SWWebParam AddLead(SWWebParam param) {
            return base.Channel.AddLead(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAddLead(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            // Begins AddLead on the channel. End must be called with the returned IAsyncResult to
            // get the reply.
            return base.Channel.BeginAddLead(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndAddLead(System.IAsyncResult result) {
            return base.Channel.EndAddLead(result);
        }
        
        /// <summary>
        /// Adapter for InvokeAsync, reading the one boxed argument built in AddLeadAsync.
        /// </summary>
        private System.IAsyncResult OnBeginAddLead(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginAddLead(param, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the reply so that ClientBase can store it in the untyped Results array.
        /// </summary>
        private object[] OnEndAddLead(System.IAsyncResult result) {
            SWWebParam retVal = this.EndAddLead(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises AddLeadCompleted on the posted context, with the result, the error and the user
        /// token.
        /// </summary>
        private void OnAddLeadCompleted(object state) {
            if ((this.AddLeadCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.AddLeadCompleted(this, new AddLeadCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void AddLeadAsync(SWWebParam param) {
            this.AddLeadAsync(param, null);
        }
        
        /// <summary>
        /// Each call issues one AddLead request. Calling it twice adds two requests, and both
        /// complete through the same event.
        /// </summary>
        public void AddLeadAsync(SWWebParam param, object userState) {
            if ((this.onBeginAddLeadDelegate == null)) {
                this.onBeginAddLeadDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginAddLead);
            }
            if ((this.onEndAddLeadDelegate == null)) {
                this.onEndAddLeadDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndAddLead);
            }
            if ((this.onAddLeadCompletedDelegate == null)) {
                this.onAddLeadCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddLeadCompleted);
            }
            base.InvokeAsync(this.onBeginAddLeadDelegate, new object[] {
                        param}, this.onEndAddLeadDelegate, this.onAddLeadCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking retrieval. The thread waits for the service's reply before returning it.
        /// </summary>
        public SWWebParam GetLeads(SWWebParam param) {
            return base.Channel.GetLeads(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetLeads(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            // Starts GetLeads asynchronously on the channel and hands back the IAsyncResult for
            // EndGetLeads.
            return base.Channel.BeginGetLeads(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndGetLeads(System.IAsyncResult result) {
            return base.Channel.EndGetLeads(result);
        }
        
        /// <summary>
        /// Slot 0 of the argument array is the request built in GetLeadsAsync.
        /// </summary>
        private System.IAsyncResult OnBeginGetLeads(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetLeads(param, callback, asyncState);
        }
        
        /// <summary>
        /// A failure in EndGetLeads leaves this method without a return value, and ClientBase
        /// reports that failure as the Error.
        /// </summary>
        private object[] OnEndGetLeads(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetLeads(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// The handler sees results only through the event args created here, so subscribers must
        /// read them there.
        /// </summary>
        private void OnGetLeadsCompleted(object state) {
            if ((this.GetLeadsCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetLeadsCompleted(this, new GetLeadsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetLeadsAsync(SWWebParam param) {
            this.GetLeadsAsync(param, null);
        }
        
        /// <summary>
        /// Non-blocking. GetLeadsCompleted is the only signal that the request has finished.
        /// </summary>
        public void GetLeadsAsync(SWWebParam param, object userState) {
            if ((this.onBeginGetLeadsDelegate == null)) {
                this.onBeginGetLeadsDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginGetLeads);
            }
            if ((this.onEndGetLeadsDelegate == null)) {
                this.onEndGetLeadsDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndGetLeads);
            }
            if ((this.onGetLeadsCompletedDelegate == null)) {
                this.onGetLeadsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetLeadsCompleted);
            }
            base.InvokeAsync(this.onBeginGetLeadsDelegate, new object[] {
                        param}, this.onEndGetLeadsDelegate, this.onGetLeadsCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Synchronous call that waits for the service and returns its reply.
        /// </summary>
        public SWWebParam AssignLead(SWWebParam param) {
            return base.Channel.AssignLead(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAssignLead(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            // Starts AssignLead. The reply or exception is obtained by passing the result to
            // EndAssignLead.
            return base.Channel.BeginAssignLead(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndAssignLead(System.IAsyncResult result) {
            return base.Channel.EndAssignLead(result);
        }
        
        /// <summary>
        /// Unboxes the single argument for AssignLead before starting the channel call.
        /// </summary>
        private System.IAsyncResult OnBeginAssignLead(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginAssignLead(param, callback, asyncState);
        }
        
        /// <summary>
        /// The one-element array becomes the Results seen by OnAssignLeadCompleted.
        /// </summary>
        private object[] OnEndAssignLead(System.IAsyncResult result) {
            SWWebParam retVal = this.EndAssignLead(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Posted once the call ends. With no handler attached, the result and any error are
        /// dropped.
        /// </summary>
        private void OnAssignLeadCompleted(object state) {
            if ((this.AssignLeadCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.AssignLeadCompleted(this, new AssignLeadCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void AssignLeadAsync(SWWebParam param) {
            this.AssignLeadAsync(param, null);
        }
        
        /// <summary>
        /// The adapters are cached on first use, then the request is started with the caller's
        /// userState.
        /// </summary>
        public void AssignLeadAsync(SWWebParam param, object userState) {
            if ((this.onBeginAssignLeadDelegate == null)) {
                this.onBeginAssignLeadDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginAssignLead);
            }
            if ((this.onEndAssignLeadDelegate == null)) {
                this.onEndAssignLeadDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndAssignLead);
            }
            if ((this.onAssignLeadCompletedDelegate == null)) {
                this.onAssignLeadCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAssignLeadCompleted);
            }
            base.InvokeAsync(this.onBeginAssignLeadDelegate, new object[] {
                        param}, this.onEndAssignLeadDelegate, this.onAssignLeadCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call to DeleteLead, returning the service's reply as is.
        /// </summary>
        public SWWebParam DeleteLead(SWWebParam param) {
            return base.Channel.DeleteLead(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginDeleteLead(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            // Starts DeleteLead asynchronously. The IAsyncResult must be passed to EndDeleteLead
            // on this client.
            return base.Channel.BeginDeleteLead(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndDeleteLead(System.IAsyncResult result) {
            // Blocks until the DeleteLead call has finished, and throws any fault or communication
            // error from it.
            return base.Channel.EndDeleteLead(result);
        }
        
        /// <summary>
        /// Matches the BeginOperationDelegate shape: reads the request from slot 0 and forwards it
        /// to BeginDeleteLead.
        /// </summary>
        private System.IAsyncResult OnBeginDeleteLead(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginDeleteLead(param, callback, asyncState);
        }
        
        /// <summary>
        /// Matches the EndOperationDelegate shape: finishes the call and returns the reply as the
        /// only element of an object array.
        /// </summary>
        private object[] OnEndDeleteLead(System.IAsyncResult result) {
            SWWebParam retVal = this.EndDeleteLead(result);
            return new object[] {
                    retVal};
        }
    }
}
