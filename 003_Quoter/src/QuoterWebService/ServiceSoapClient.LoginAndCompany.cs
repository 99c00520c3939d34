/*
 * Exposes remote ServiceSoap operations for login, configuration, password and welcome mail,
 * tracing, company records and licensing, each taking one SWWebParam. Most operations come in
 * three forms: a blocking call, a Begin/End pair, and an Async method that reports through a
 * Completed event. The Async method packs the parameter into a one-element array for
 * ClientBase.InvokeAsync. The begin delegate unpacks it and calls Begin, the end delegate calls
 * End and repacks the reply, and the completion delegate raises the event on the caller's captured
 * synchronization context. Shared state is limited to lazily created delegate fields, one set per
 * operation.
 */
#pragma warning disable 1591

namespace Quoter.QuoterWebService {
    public partial class ServiceSoapClient : System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>, Quoter.QuoterWebService.ServiceSoap {
        
        /// <summary>
        /// Forwards to the two-argument overload with a null userState. A Completed handler then
        /// cannot tell overlapping GetUserImage requests apart by their state, so use the other
        /// overload when more than one request may be pending.
        /// </summary>
        public void GetUserImageAsync(SWWebParam param) {
            this.GetUserImageAsync(param, null);
        }

        /// <summary>
        /// The begin, end and completion delegates are created only on the first call and kept in
        /// fields. Later calls on this client reuse the same three instances instead of allocating
        /// new ones.
        /// </summary>
        public void GetUserImageAsync(SWWebParam param, object userState) {
            if ((this.onBeginGetUserImageDelegate == null)) {
                this.onBeginGetUserImageDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginGetUserImage);
            }
            if ((this.onEndGetUserImageDelegate == null)) {
                this.onEndGetUserImageDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndGetUserImage);
            }
            if ((this.onGetUserImageCompletedDelegate == null)) {
                this.onGetUserImageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetUserImageCompleted);
            }
            // InvokeAsync returns without waiting for the reply. The array's single element is
            // what the begin delegate reads back at index 0. userState is carried through
            // unchanged to the completion arguments, so the handler can match the reply to this
            // request.
            base.InvokeAsync(this.onBeginGetUserImageDelegate, new object[] {
                        param}, this.onEndGetUserImageDelegate, this.onGetUserImageCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocks the calling thread until the reply arrives, so calling it from a UI thread
        /// freezes that thread for the whole round trip. Communication and fault exceptions
        /// propagate straight to the caller rather than through event arguments.
        /// </summary>
        public SWWebParam TrackLogin(SWWebParam param) {
            return base.Channel.TrackLogin(param);
        }
        
        /// <summary>
        /// The Advanced browsable state hides this from IntelliSense in other assemblies. The
        /// returned IAsyncResult must be passed to EndTrackLogin, and asyncState comes back as that
        /// result's AsyncState.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginTrackLogin(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            // The channel invokes callback itself when the reply is ready, so the callback is not
            // marshalled to the caller's synchronization context the way TrackLoginCompleted is.
            return base.Channel.BeginTrackLogin(param, callback, asyncState);
        }
        
        /// <summary>
        /// Takes a result from BeginTrackLogin. It waits if the call has not finished yet and
        /// rethrows any exception the remote call produced.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndTrackLogin(System.IAsyncResult result) {
            return base.Channel.EndTrackLogin(result);
        }
        
        /// <summary>
        /// Receives the array built in TrackLoginAsync, whose only element is at index 0. Adding a
        /// parameter there would require reading a second index here as well.
        /// </summary>
        private System.IAsyncResult OnBeginTrackLogin(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // A null param passes this cast unchanged; only a non-SWWebParam object in slot 0
            // would raise InvalidCastException.
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginTrackLogin(param, callback, asyncState);
        }
        
        /// <summary>
        /// Runs when the channel signals completion. An exception thrown by EndTrackLogin is caught
        /// by ClientBase and surfaces as the Error of the Completed arguments instead of reaching a
        /// caller.
        /// </summary>
        private object[] OnEndTrackLogin(System.IAsyncResult result) {
            SWWebParam retValParam = this.EndTrackLogin(result);
            // ClientBase transports results as object[], so the reply sits at index 0 of the array
            // that the Completed arguments later receive as Results.
            return new object[] {
                    retValParam};
        }
        
        /// <summary>
        /// ClientBase posts this to the synchronization context captured when TrackLoginAsync was
        /// called, such as a UI thread. When nothing is subscribed to TrackLoginCompleted, the
        /// reply and any error are discarded without notice.
        /// </summary>
        private void OnTrackLoginCompleted(object state) {
            if ((this.TrackLoginCompleted != null)) {
                // ClientBase passes its own InvokeAsyncCompletedEventArgs as state. Its Results,
                // Error, Cancelled and UserState are copied into the operation-specific argument
                // type handed to subscribers.
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.TrackLoginCompleted(this, new TrackLoginCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Shorthand for the overload below with no userState; handlers then see null in UserState.
        /// </summary>
        public void TrackLoginAsync(SWWebParam param) {
            this.TrackLoginAsync(param, null);
        }
        
        /// <summary>
        /// Several calls may be outstanding at once. Each raises TrackLoginCompleted separately,
        /// and replies need not arrive in the order the calls were made.
        /// </summary>
        public void TrackLoginAsync(SWWebParam param, object userState) {
            if ((this.onBeginTrackLoginDelegate == null)) {
                this.onBeginTrackLoginDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginTrackLogin);
            }
            if ((this.onEndTrackLoginDelegate == null)) {
                this.onEndTrackLoginDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndTrackLogin);
            }
            if ((this.onTrackLoginCompletedDelegate == null)) {
                this.onTrackLoginCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnTrackLoginCompleted);
            }
            // The same cached delegates serve every concurrent TrackLogin request, because each
            // request carries its own parameter array and userState through InvokeAsync.
            base.InvokeAsync(this.onBeginTrackLoginDelegate, new object[] {
                        param}, this.onEndTrackLoginDelegate, this.onTrackLoginCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Goes through base.Channel, which ClientBase creates and opens on first use. The first
        /// call on a new client therefore also pays for channel setup before the request is sent.
        /// </summary>
        public SWWebParam GetConfig(SWWebParam param) {
            return base.Channel.GetConfig(param);
        }
        
        /// <summary>
        /// The IAsyncResult returned here belongs to GetConfig alone. It must be completed with
        /// EndGetConfig and not with another operation's End method, such as EndSetConfig.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetConfig(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetConfig(param, callback, asyncState);
        }
        
        /// <summary>
        /// If called before the operation completes, the calling thread blocks here until the reply
        /// arrives or the call fails.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndGetConfig(System.IAsyncResult result) {
            return base.Channel.EndGetConfig(result);
        }
        
        /// <summary>
        /// ClientBase calls this from inside the InvokeAsync call in GetConfigAsync, before that
        /// method returns, so the request is started on the caller's thread.
        /// </summary>
        private System.IAsyncResult OnBeginGetConfig(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetConfig(param, callback, asyncState);
        }
        
        /// <summary>
        /// Called from the channel's completion path, not on the synchronization context.
        /// ClientBase posts OnGetConfigCompleted only after this returns, or after it throws.
        /// </summary>
        private object[] OnEndGetConfig(System.IAsyncResult result) {
            SWWebParam retValParam = this.EndGetConfig(result);
            return new object[] {
                    retValParam};
        }
        
        /// <summary>
        /// GetConfigCompleted is read at completion time, not at call time. Handlers added after
        /// GetConfigAsync but before the reply still receive it, and handlers removed meanwhile do
        /// not.
        /// </summary>
        private void OnGetConfigCompleted(object state) {
            if ((this.GetConfigCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetConfigCompleted(this, new GetConfigCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetConfigAsync(SWWebParam param) {
            this.GetConfigAsync(param, null);
        }
        
        /// <summary>
        /// Each field is assigned only while it is null, so it holds the first delegate created for
        /// GetConfig for the life of this client.
        /// </summary>
        public void GetConfigAsync(SWWebParam param, object userState) {
            if ((this.onBeginGetConfigDelegate == null)) {
                this.onBeginGetConfigDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginGetConfig);
            }
            if ((this.onEndGetConfigDelegate == null)) {
                this.onEndGetConfigDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndGetConfig);
            }
            if ((this.onGetConfigCompletedDelegate == null)) {
                this.onGetConfigCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetConfigCompleted);
            }
            // e.UserState in the GetConfigCompleted handler is exactly the userState passed here,
            // including null.
            base.InvokeAsync(this.onBeginGetConfigDelegate, new object[] {
                        param}, this.onEndGetConfigDelegate, this.onGetConfigCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Sends the SWWebParam and waits for the reply. If a call leaves the channel faulted,
        /// later calls through this client's channel fail as well, and a new client is needed.
        /// </summary>
        public SWWebParam SetConfig(SWWebParam param) {
            return base.Channel.SetConfig(param);
        }
        
        /// <summary>
        /// Starts SetConfig without blocking; callback and asyncState are handed to the channel
        /// unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetConfig(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetConfig(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndSetConfig(System.IAsyncResult result) {
            return base.Channel.EndSetConfig(result);
        }
        
        /// <summary>
        /// Reads the parameter from the array that SetConfigAsync built. The position of the
        /// parameter in that array is the contract between the two methods.
        /// </summary>
        private System.IAsyncResult OnBeginSetConfig(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSetConfig(param, callback, asyncState);
        }
        
        /// <summary>
        /// Converts the typed reply into the untyped form ClientBase expects. The whole array is
        /// later passed as Results to SetConfigCompletedEventArgs in OnSetConfigCompleted.
        /// </summary>
        private object[] OnEndSetConfig(System.IAsyncResult result) {
            SWWebParam retValParam = this.EndSetConfig(result);
            return new object[] {
                    retValParam};
        }
        
        /// <summary>
        /// Error and Cancelled are forwarded along with the result, so a handler should check Error
        /// before using the reply.
        /// </summary>
        private void OnSetConfigCompleted(object state) {
            if ((this.SetConfigCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.SetConfigCompleted(this, new SetConfigCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetConfigAsync(SWWebParam param) {
            this.SetConfigAsync(param, null);
        }
        
        /// <summary>
        /// Returns before the request completes, and the outcome is reported only through
        /// SetConfigCompleted. No value or exception from the remote call comes back through this
        /// method.
        /// </summary>
        public void SetConfigAsync(SWWebParam param, object userState) {
            if ((this.onBeginSetConfigDelegate == null)) {
                this.onBeginSetConfigDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginSetConfig);
            }
            if ((this.onEndSetConfigDelegate == null)) {
                this.onEndSetConfigDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndSetConfig);
            }
            if ((this.onSetConfigCompletedDelegate == null)) {
                this.onSetConfigCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetConfigCompleted);
            }
            base.InvokeAsync(this.onBeginSetConfigDelegate, new object[] {
                        param}, this.onEndSetConfigDelegate, this.onSetConfigCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Nothing in this blocking call retries or adds a timeout. Any limits on waiting come from
        /// the channel's own configuration.
        /// </summary>
        public SWWebParam ResendWelcomeEmail(SWWebParam param) {
            return base.Channel.ResendWelcomeEmail(param);
        }
        
        /// <summary>
        /// For callers that manage IAsyncResult themselves. ResendWelcomeEmailAsync is layered on
        /// this same method through OnBeginResendWelcomeEmail.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginResendWelcomeEmail(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginResendWelcomeEmail(param, callback, asyncState);
        }
        
        /// <summary>
        /// Call once for each BeginResendWelcomeEmail result to collect its reply or its exception.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndResendWelcomeEmail(System.IAsyncResult result) {
            return base.Channel.EndResendWelcomeEmail(result);
        }
        
        /// <summary>
        /// Adapts ClientBase's untyped begin-delegate signature to the typed Begin method.
        /// </summary>
        private System.IAsyncResult OnBeginResendWelcomeEmail(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginResendWelcomeEmail(param, callback, asyncState);
        }
        
        /// <summary>
        /// Adapts the typed End method back to ClientBase's untyped object[] results.
        /// </summary>
        private object[] OnEndResendWelcomeEmail(System.IAsyncResult result) {
            SWWebParam retValParam = this.EndResendWelcomeEmail(result);
            return new object[] {
                    retValParam};
        }
        
        /// <summary>
        /// The event is raised with this client as sender, so one handler shared across several
        /// clients can tell which client finished.
        /// </summary>
        private void OnResendWelcomeEmailCompleted(object state) {
            if ((this.ResendWelcomeEmailCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.ResendWelcomeEmailCompleted(this, new ResendWelcomeEmailCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ResendWelcomeEmailAsync(SWWebParam param) {
            this.ResendWelcomeEmailAsync(param, null);
        }
        
        /// <summary>
        /// Whether the request succeeds or fails, its outcome reaches subscribers of
        /// ResendWelcomeEmailCompleted once per call.
        /// </summary>
        public void ResendWelcomeEmailAsync(SWWebParam param, object userState) {
            if ((this.onBeginResendWelcomeEmailDelegate == null)) {
                this.onBeginResendWelcomeEmailDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginResendWelcomeEmail);
            }
            if ((this.onEndResendWelcomeEmailDelegate == null)) {
                this.onEndResendWelcomeEmailDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndResendWelcomeEmail);
            }
            if ((this.onResendWelcomeEmailCompletedDelegate == null)) {
                this.onResendWelcomeEmailCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnResendWelcomeEmailCompleted);
            }
            base.InvokeAsync(this.onBeginResendWelcomeEmailDelegate, new object[] {
                        param}, this.onEndResendWelcomeEmailDelegate, this.onResendWelcomeEmailCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Performs no local check of param before handing it to the channel; validation, if any,
        /// is left to the service.
        /// </summary>
        public SWWebParam ResetPassword(SWWebParam param) {
            return base.Channel.ResetPassword(param);
        }
        
        /// <summary>
        /// If the channel completes the operation synchronously, callback may run before this
        /// method returns.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginResetPassword(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginResetPassword(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndResetPassword(System.IAsyncResult result) {
            return base.Channel.EndResetPassword(result);
        }
        
        /// <summary>
        /// The cast relies on ResetPasswordAsync having placed exactly one SWWebParam in the array.
        /// </summary>
        private System.IAsyncResult OnBeginResetPassword(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginResetPassword(param, callback, asyncState);
        }
        
        /// <summary>
        /// Any exception escaping here is delivered through ResetPasswordCompleted rather than
        /// thrown to application code.
        /// </summary>
        private object[] OnEndResetPassword(System.IAsyncResult result) {
            SWWebParam retValParam = this.EndResetPassword(result);
            return new object[] {
                    retValParam};
        }
        
        /// <summary>
        /// Runs on the captured context. When ResetPasswordAsync was started from a UI thread, a
        /// handler can therefore update UI state directly.
        /// </summary>
        private void OnResetPasswordCompleted(object state) {
            if ((this.ResetPasswordCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.ResetPasswordCompleted(this, new ResetPasswordCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ResetPasswordAsync(SWWebParam param) {
            this.ResetPasswordAsync(param, null);
        }
        
        /// <summary>
        /// Starting two ResetPasswordAsync calls before the first completes sends two independent
        /// requests. Nothing here merges them or cancels the earlier one.
        /// </summary>
        public void ResetPasswordAsync(SWWebParam param, object userState) {
            if ((this.onBeginResetPasswordDelegate == null)) {
                this.onBeginResetPasswordDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginResetPassword);
            }
            if ((this.onEndResetPasswordDelegate == null)) {
                this.onEndResetPasswordDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndResetPassword);
            }
            if ((this.onResetPasswordCompletedDelegate == null)) {
                this.onResetPasswordCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnResetPasswordCompleted);
            }
            base.InvokeAsync(this.onBeginResetPasswordDelegate, new object[] {
                        param}, this.onEndResetPasswordDelegate, this.onResetPasswordCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Waits for the service to answer the trace request before returning, so a slow service
        /// delays the caller by the full round trip.
        /// </summary>
        public SWWebParam LogTrace(SWWebParam param) {
            return base.Channel.LogTrace(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginLogTrace(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLogTrace(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndLogTrace(System.IAsyncResult result) {
            return base.Channel.EndLogTrace(result);
        }
        
        private System.IAsyncResult OnBeginLogTrace(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginLogTrace(param, callback, asyncState);
        }
        
        private object[] OnEndLogTrace(System.IAsyncResult result) {
            SWWebParam retValParam = this.EndLogTrace(result);
            return new object[] {
                    retValParam};
        }
        
        /// <summary>
        /// With no handler attached, LogTraceAsync works as fire-and-forget: the reply and any
        /// error are discarded here.
        /// </summary>
        private void OnLogTraceCompleted(object state) {
            if ((this.LogTraceCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.LogTraceCompleted(this, new LogTraceCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LogTraceAsync(SWWebParam param) {
            this.LogTraceAsync(param, null);
        }
        
        /// <summary>
        /// userState is never sent to the service. It stays on the client and comes back only in
        /// the LogTraceCompleted arguments.
        /// </summary>
        public void LogTraceAsync(SWWebParam param, object userState) {
            if ((this.onBeginLogTraceDelegate == null)) {
                this.onBeginLogTraceDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginLogTrace);
            }
            if ((this.onEndLogTraceDelegate == null)) {
                this.onEndLogTraceDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndLogTrace);
            }
            if ((this.onLogTraceCompletedDelegate == null)) {
                this.onLogTraceCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLogTraceCompleted);
            }
            base.InvokeAsync(this.onBeginLogTraceDelegate, new object[] {
                        param}, this.onEndLogTraceDelegate, this.onLogTraceCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Nothing in this method retries or undoes work. Handling a failed CreateCompany,
        /// including whether to call it again, is left to the caller.
        /// </summary>
        public SWWebParam CreateCompany(SWWebParam param) {
            return base.Channel.CreateCompany(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCreateCompany(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCreateCompany(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndCreateCompany(System.IAsyncResult result) {
            return base.Channel.EndCreateCompany(result);
        }
        
        /// <summary>
        /// Same unpacking as the other begin adapters: slot 0 of the array from CreateCompanyAsync
        /// becomes the typed parameter.
        /// </summary>
        private System.IAsyncResult OnBeginCreateCompany(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginCreateCompany(param, callback, asyncState);
        }
        
        private object[] OnEndCreateCompany(System.IAsyncResult result) {
            SWWebParam retValParam = this.EndCreateCompany(result);
            return new object[] {
                    retValParam};
        }
        
        /// <summary>
        /// A fresh CreateCompanyCompletedEventArgs is built for each completion, so handlers never
        /// share argument objects between calls.
        /// </summary>
        private void OnCreateCompanyCompleted(object state) {
            if ((this.CreateCompanyCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.CreateCompanyCompleted(this, new CreateCompanyCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CreateCompanyAsync(SWWebParam param) {
            this.CreateCompanyAsync(param, null);
        }
        
        /// <summary>
        /// The delegates cached for CreateCompany are separate from those of every other operation.
        /// Concurrent calls to different operations therefore never touch each other's fields.
        /// </summary>
        public void CreateCompanyAsync(SWWebParam param, object userState) {
            if ((this.onBeginCreateCompanyDelegate == null)) {
                this.onBeginCreateCompanyDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginCreateCompany);
            }
            if ((this.onEndCreateCompanyDelegate == null)) {
                this.onEndCreateCompanyDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndCreateCompany);
            }
            if ((this.onCreateCompanyCompletedDelegate == null)) {
                this.onCreateCompanyCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreateCompanyCompleted);
            }
            base.InvokeAsync(this.onBeginCreateCompanyDelegate, new object[] {
                        param}, this.onEndCreateCompanyDelegate, this.onCreateCompanyCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Sends param through this client's single base.Channel instance, which the blocking,
        /// Begin and Async forms of every operation here all share.
        /// </summary>
        public SWWebParam UpdateCompanyDetails(SWWebParam param) {
            return base.Channel.UpdateCompanyDetails(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginUpdateCompanyDetails(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpdateCompanyDetails(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndUpdateCompanyDetails(System.IAsyncResult result) {
            return base.Channel.EndUpdateCompanyDetails(result);
        }
        
        private System.IAsyncResult OnBeginUpdateCompanyDetails(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginUpdateCompanyDetails(param, callback, asyncState);
        }
        
        private object[] OnEndUpdateCompanyDetails(System.IAsyncResult result) {
            SWWebParam retValParam = this.EndUpdateCompanyDetails(result);
            return new object[] {
                    retValParam};
        }
        
        /// <summary>
        /// Subscribers see e.Cancelled exactly as ClientBase supplied it; nothing in this method
        /// sets or checks it.
        /// </summary>
        private void OnUpdateCompanyDetailsCompleted(object state) {
            if ((this.UpdateCompanyDetailsCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.UpdateCompanyDetailsCompleted(this, new UpdateCompanyDetailsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UpdateCompanyDetailsAsync(SWWebParam param) {
            this.UpdateCompanyDetailsAsync(param, null);
        }
        
        /// <summary>
        /// The field checks and InvokeAsync call follow the same order as the other Async methods:
        /// all three delegates must exist before InvokeAsync is reached.
        /// </summary>
        public void UpdateCompanyDetailsAsync(SWWebParam param, object userState) {
            if ((this.onBeginUpdateCompanyDetailsDelegate == null)) {
                this.onBeginUpdateCompanyDetailsDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginUpdateCompanyDetails);
            }
            if ((this.onEndUpdateCompanyDetailsDelegate == null)) {
                this.onEndUpdateCompanyDetailsDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndUpdateCompanyDetails);
            }
            if ((this.onUpdateCompanyDetailsCompletedDelegate == null)) {
                this.onUpdateCompanyDetailsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpdateCompanyDetailsCompleted);
            }
            base.InvokeAsync(this.onBeginUpdateCompanyDetailsDelegate, new object[] {
                        param}, this.onEndUpdateCompanyDetailsDelegate, this.onUpdateCompanyDetailsCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking license update; the reply param is returned directly from the channel without
        /// local inspection.
        /// </summary>
        public SWWebParam UpdateLicense(SWWebParam param) {
            return base.Channel.UpdateLicense(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginUpdateLicense(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpdateLicense(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndUpdateLicense(System.IAsyncResult result) {
            return base.Channel.EndUpdateLicense(result);
        }
        
        private System.IAsyncResult OnBeginUpdateLicense(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginUpdateLicense(param, callback, asyncState);
        }
        
        private object[] OnEndUpdateLicense(System.IAsyncResult result) {
            SWWebParam retValParam = this.EndUpdateLicense(result);
            return new object[] {
                    retValParam};
        }
        
        /// <summary>
        /// If a handler throws, the exception propagates out of this posted callback on the
        /// captured context, not back to the caller of UpdateLicenseAsync.
        /// </summary>
        private void OnUpdateLicenseCompleted(object state) {
            if ((this.UpdateLicenseCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.UpdateLicenseCompleted(this, new UpdateLicenseCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UpdateLicenseAsync(SWWebParam param) {
            this.UpdateLicenseAsync(param, null);
        }
        
        /// <summary>
        /// Subscribe to UpdateLicenseCompleted before the reply can arrive, ideally before calling
        /// this method; otherwise the outcome is lost.
        /// </summary>
        public void UpdateLicenseAsync(SWWebParam param, object userState) {
            if ((this.onBeginUpdateLicenseDelegate == null)) {
                this.onBeginUpdateLicenseDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginUpdateLicense);
            }
            if ((this.onEndUpdateLicenseDelegate == null)) {
                this.onEndUpdateLicenseDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndUpdateLicense);
            }
            if ((this.onUpdateLicenseCompletedDelegate == null)) {
                this.onUpdateLicenseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpdateLicenseCompleted);
            }
            base.InvokeAsync(this.onBeginUpdateLicenseDelegate, new object[] {
                        param}, this.onEndUpdateLicenseDelegate, this.onUpdateLicenseCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking query; like every synchronous method here, it returns the channel's reply
        /// untouched.
        /// </summary>
        public SWWebParam QueryServerLicenseStats(SWWebParam param) {
            return base.Channel.QueryServerLicenseStats(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginQueryServerLicenseStats(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginQueryServerLicenseStats(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndQueryServerLicenseStats(System.IAsyncResult result) {
            return base.Channel.EndQueryServerLicenseStats(result);
        }
        
        private System.IAsyncResult OnBeginQueryServerLicenseStats(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginQueryServerLicenseStats(param, callback, asyncState);
        }
        
        private object[] OnEndQueryServerLicenseStats(System.IAsyncResult result) {
            SWWebParam retValParam = this.EndQueryServerLicenseStats(result);
            return new object[] {
                    retValParam};
        }
        
        /// <summary>
        /// The typed arguments wrap the same Results array that OnEndQueryServerLicenseStats built,
        /// with the reply as its only element.
        /// </summary>
        private void OnQueryServerLicenseStatsCompleted(object state) {
            if ((this.QueryServerLicenseStatsCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.QueryServerLicenseStatsCompleted(this, new QueryServerLicenseStatsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void QueryServerLicenseStatsAsync(SWWebParam param) {
            this.QueryServerLicenseStatsAsync(param, null);
        }
        
        /// <summary>
        /// Overlapping calls share one set of delegates but keep separate userState values. Give
        /// each call a distinct userState when the handler must tell replies apart.
        /// </summary>
        public void QueryServerLicenseStatsAsync(SWWebParam param, object userState) {
            if ((this.onBeginQueryServerLicenseStatsDelegate == null)) {
                this.onBeginQueryServerLicenseStatsDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginQueryServerLicenseStats);
            }
            if ((this.onEndQueryServerLicenseStatsDelegate == null)) {
                this.onEndQueryServerLicenseStatsDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndQueryServerLicenseStats);
            }
            if ((this.onQueryServerLicenseStatsCompletedDelegate == null)) {
                this.onQueryServerLicenseStatsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnQueryServerLicenseStatsCompleted);
            }
            base.InvokeAsync(this.onBeginQueryServerLicenseStatsDelegate, new object[] {
                        param}, this.onEndQueryServerLicenseStatsDelegate, this.onQueryServerLicenseStatsCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking login round trip. A communication failure surfaces here as an exception, not as
        /// a value in the returned param.
        /// </summary>
        public SWWebParam LoginUser(SWWebParam param) {
            return base.Channel.LoginUser(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginLoginUser(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLoginUser(param, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndLoginUser(System.IAsyncResult result) {
            return base.Channel.EndLoginUser(result);
        }
        
        private System.IAsyncResult OnBeginLoginUser(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginLoginUser(param, callback, asyncState);
        }
        
        private object[] OnEndLoginUser(System.IAsyncResult result) {
            // Wraps the reply as the sole element; the whole array is handed on as e.Results in
            // OnLoginUserCompleted.
            SWWebParam retValParam = this.EndLoginUser(result);
            return new object[] {
                    retValParam};
        }
        
        /// <summary>
        /// Raised on the captured context once per LoginUserAsync call. When LoginUserCompleted has
        /// no subscribers, the login reply is dropped.
        /// </summary>
        private void OnLoginUserCompleted(object state) {
            if ((this.LoginUserCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.LoginUserCompleted(this, new LoginUserCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LoginUserAsync(SWWebParam param) {
            this.LoginUserAsync(param, null);
        }
        
        /// <summary>
        /// The first call creates the LoginUser delegates; later calls, including overlapping ones,
        /// reuse them.
        /// </summary>
        public void LoginUserAsync(SWWebParam param, object userState) {
            if ((this.onBeginLoginUserDelegate == null)) {
                this.onBeginLoginUserDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginLoginUser);
            }
            if ((this.onEndLoginUserDelegate == null)) {
                this.onEndLoginUserDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndLoginUser);
            }
            if ((this.onLoginUserCompletedDelegate == null)) {
                this.onLoginUserCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLoginUserCompleted);
            }
            // InvokeAsync calls the begin delegate before returning. The end and completion
            // delegates run later, when the login reply or failure arrives.
            base.InvokeAsync(this.onBeginLoginUserDelegate, new object[] {
                        param}, this.onEndLoginUserDelegate, this.onLoginUserCompletedDelegate, userState);
        }
    }
}

#pragma warning restore 1591
