/*
 * Calls remote service operations through WCF's ClientBase channel, where each operation takes one
 * SWWebParam and returns one, in up to three calling styles. Each operation has a synchronous
 * method and a Begin/End pair that forward straight to base.Channel. The event-based XxxAsync
 * methods build private OnBegin/OnEnd adapters, which convert between object arrays and typed
 * values, and hand them to ClientBase.InvokeAsync. InvokeAsync later posts the private
 * OnXxxCompleted callback, which repackages the generic completion arguments into a typed event.
 * The adapter delegates are stored in fields on the first call and reused by later calls on the
 * same client.
 */
namespace Quoter.QuoterWebService {
    using System;
    using System.ServiceModel;
    using System.Windows.Controls;
    using System.ComponentModel;
    using System.Threading;
    using System.Runtime.Serialization.Formatters;

    public partial class ServiceSoapClient : System.ServiceModel.ClientBase<ServiceSoap>, ServiceSoap {
        
        /// <summary>
        /// Blocks the calling thread until the reply arrives. A fault or communication failure from
        /// the channel shows up here as a thrown exception, not through GetNextAutoNumberCompleted.
        /// </summary>
        public SWWebParam GetNextAutoNumber(SWWebParam param) {
            return base.Channel.GetNextAutoNumber(param);
        }
        
        /// <summary>
        /// Starts the request without blocking and returns the channel's IAsyncResult. The callback
        /// runs when the reply arrives, and asyncState is handed back on that result.
        /// EditorBrowsableState.Advanced hides this pair from default editor lists, which points
        /// callers to GetNextAutoNumberAsync, but the method is still public.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetNextAutoNumber(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetNextAutoNumber(param, callback, asyncState);
        }
        
        /// <summary>
        /// Must receive the IAsyncResult returned by BeginGetNextAutoNumber. It waits if the call
        /// has not finished yet, and it rethrows any failure of the call, so each Begin needs
        /// exactly this End to collect the outcome.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndGetNextAutoNumber(System.IAsyncResult result) {
            return base.Channel.EndGetNextAutoNumber(result);
        }
        
        /// <summary>
        /// Matches BeginOperationDelegate. InvokeAsync passes back the object array built in
        /// GetNextAutoNumberAsync, whose only element, at index 0, is the request. The cast accepts
        /// null but throws InvalidCastException for any other type.
        /// </summary>
        private System.IAsyncResult OnBeginGetNextAutoNumber(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetNextAutoNumber(param, callback, asyncState);
        }
        
        /// <summary>
        /// Matches EndOperationDelegate. InvokeAsync calls it when the call completes, and the
        /// one-element array it returns becomes InvokeAsyncCompletedEventArgs.Results, so the reply
        /// sits at Results[0]. If EndGetNextAutoNumber throws, InvokeAsync records the exception as
        /// Error and Results stays null.
        /// </summary>
        private object[] OnEndGetNextAutoNumber(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetNextAutoNumber(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Runs as the SendOrPostCallback that InvokeAsync posts to the synchronization context
        /// captured when GetNextAutoNumberAsync was called. If that was a UI thread, the handler
        /// runs on that thread. With no subscriber, the reply and any error are dropped without a
        /// trace.
        /// </summary>
        private void OnGetNextAutoNumberCompleted(object state) {
            if ((this.GetNextAutoNumberCompleted != null)) {
                // state is the InvokeAsyncCompletedEventArgs that InvokeAsync builds for this
                // call. It holds the results array from OnEndGetNextAutoNumber or the captured
                // exception.
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                // Results, Error, Cancelled and UserState are copied into the typed arguments
                // unchanged. After a failure Results is null, so a handler must check Error before
                // reading the reply.
                this.GetNextAutoNumberCompleted(this, new GetNextAutoNumberCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Passes a null userState, so calls started through this overload cannot be told apart by
        /// UserState in the completed handler.
        /// </summary>
        public void GetNextAutoNumberAsync(SWWebParam param) {
            this.GetNextAutoNumberAsync(param, null);
        }
        
        /// <summary>
        /// Event-based entry point that returns at once; the result arrives later through
        /// GetNextAutoNumberCompleted. userState is never sent to the service; it comes back as
        /// UserState so a handler can match each reply to its call.
        /// </summary>
        public void GetNextAutoNumberAsync(SWWebParam param, object userState) {
            // The three delegates are created on the first call and cached in fields, so later
            // calls on this client reuse the same instances instead of allocating new ones.
            if ((this.onBeginGetNextAutoNumberDelegate == null)) {
                this.onBeginGetNextAutoNumberDelegate = new BeginOperationDelegate(this.OnBeginGetNextAutoNumber);
            }
            if ((this.onEndGetNextAutoNumberDelegate == null)) {
                this.onEndGetNextAutoNumberDelegate = new EndOperationDelegate(this.OnEndGetNextAutoNumber);
            }
            if ((this.onGetNextAutoNumberCompletedDelegate == null)) {
                this.onGetNextAutoNumberCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetNextAutoNumberCompleted);
            }
            // InvokeAsync calls the begin adapter with this array and the end adapter when the
            // call finishes, then posts the completed callback. The array must hold exactly what
            // OnBeginGetNextAutoNumber reads, which is param at index 0.
            base.InvokeAsync(this.onBeginGetNextAutoNumberDelegate, new object[] {
                        param}, this.onEndGetNextAutoNumberDelegate, this.onGetNextAutoNumberCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocks until the service answers. Like every synchronous method here, it takes and
        /// returns SWWebParam, so what the request carries lives inside param rather than in the
        /// signature.
        /// </summary>
        public SWWebParam RequestPasswordReset(SWWebParam param) {
            return base.Channel.RequestPasswordReset(param);
        }
        
        /// <summary>
        /// Each Begin call needs a matching EndRequestPasswordReset with the returned IAsyncResult;
        /// without it the reply and any error are never collected.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRequestPasswordReset(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRequestPasswordReset(param, callback, asyncState);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndRequestPasswordReset(System.IAsyncResult result) {
            return base.Channel.EndRequestPasswordReset(result);
        }
        
        private System.IAsyncResult OnBeginRequestPasswordReset(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginRequestPasswordReset(param, callback, asyncState);
        }
        
        /// <summary>
        /// The reply is wrapped, not inspected. A null reply still yields a one-element array, so
        /// the handler sees Results[0] as null rather than Results itself being null.
        /// </summary>
        private object[] OnEndRequestPasswordReset(System.IAsyncResult result) {
            SWWebParam retVal = this.EndRequestPasswordReset(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Handlers attached to RequestPasswordResetCompleted run in the order they were added. An
        /// exception thrown by one stops the rest and escapes into the synchronization context that
        /// ran this callback.
        /// </summary>
        private void OnRequestPasswordResetCompleted(object state) {
            if ((this.RequestPasswordResetCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RequestPasswordResetCompleted(this, new RequestPasswordResetCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RequestPasswordResetAsync(SWWebParam param) {
            this.RequestPasswordResetAsync(param, null);
        }
        
        /// <summary>
        /// A second RequestPasswordResetAsync can start before the first completes. Each call gets
        /// its own completion, and replies may arrive in either order, so pass a distinct userState
        /// to pair them.
        /// </summary>
        public void RequestPasswordResetAsync(SWWebParam param, object userState) {
            if ((this.onBeginRequestPasswordResetDelegate == null)) {
                this.onBeginRequestPasswordResetDelegate = new BeginOperationDelegate(this.OnBeginRequestPasswordReset);
            }
            if ((this.onEndRequestPasswordResetDelegate == null)) {
                this.onEndRequestPasswordResetDelegate = new EndOperationDelegate(this.OnEndRequestPasswordReset);
            }
            if ((this.onRequestPasswordResetCompletedDelegate == null)) {
                this.onRequestPasswordResetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRequestPasswordResetCompleted);
            }
            base.InvokeAsync(this.onBeginRequestPasswordResetDelegate, new object[] {
                        param}, this.onEndRequestPasswordResetDelegate, this.onRequestPasswordResetCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Calling this from a UI thread freezes that thread for the whole round trip;
        /// ChangePasswordAsync gets the same reply without blocking.
        /// </summary>
        public SWWebParam ChangePassword(SWWebParam param) {
            return base.Channel.ChangePassword(param);
        }
        
        /// <summary>
        /// The Advanced browsable state only changes what editors list. The method stays public and
        /// callable at run time like any other.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginChangePassword(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginChangePassword(param, callback, asyncState);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndChangePassword(System.IAsyncResult result) {
            return base.Channel.EndChangePassword(result);
        }
        
        /// <summary>
        /// Only inValues[0] is read, so extra elements are ignored and an empty array would throw
        /// IndexOutOfRangeException. ChangePasswordAsync always builds a one-element array, so that
        /// path cannot hit it.
        /// </summary>
        private System.IAsyncResult OnBeginChangePassword(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginChangePassword(param, callback, asyncState);
        }
        
        private object[] OnEndChangePassword(System.IAsyncResult result) {
            SWWebParam retVal = this.EndChangePassword(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises ChangePasswordCompleted with the posted results. A handler must test the error
        /// first, because after a failed call no reply is present.
        /// </summary>
        private void OnChangePasswordCompleted(object state) {
            if ((this.ChangePasswordCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ChangePasswordCompleted(this, new ChangePasswordCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ChangePasswordAsync(SWWebParam param) {
            this.ChangePasswordAsync(param, null);
        }
        
        /// <summary>
        /// Each operation has its own three delegate fields, so the ChangePassword adapters are
        /// never shared with other operations' calls.
        /// </summary>
        public void ChangePasswordAsync(SWWebParam param, object userState) {
            if ((this.onBeginChangePasswordDelegate == null)) {
                this.onBeginChangePasswordDelegate = new BeginOperationDelegate(this.OnBeginChangePassword);
            }
            if ((this.onEndChangePasswordDelegate == null)) {
                this.onEndChangePasswordDelegate = new EndOperationDelegate(this.OnEndChangePassword);
            }
            if ((this.onChangePasswordCompletedDelegate == null)) {
                this.onChangePasswordCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnChangePasswordCompleted);
            }
            base.InvokeAsync(this.onBeginChangePasswordDelegate, new object[] {
                        param}, this.onEndChangePasswordDelegate, this.onChangePasswordCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Returns whatever SWWebParam the service sends back; nothing here inspects or checks it.
        /// </summary>
        public SWWebParam GetFullCompanyStructure(SWWebParam param) {
            return base.Channel.GetFullCompanyStructure(param);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetFullCompanyStructure(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetFullCompanyStructure(param, callback, asyncState);
        }
        
        /// <summary>
        /// A fault returned by the service is rethrown here when the reply is collected.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndGetFullCompanyStructure(System.IAsyncResult result) {
            return base.Channel.EndGetFullCompanyStructure(result);
        }
        
        private System.IAsyncResult OnBeginGetFullCompanyStructure(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetFullCompanyStructure(param, callback, asyncState);
        }
        
        /// <summary>
        /// This one-element array is what GetFullCompanyStructureCompletedEventArgs receives as
        /// Results, so its layout and the event args' reading of it must stay in step.
        /// </summary>
        private object[] OnEndGetFullCompanyStructure(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetFullCompanyStructure(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetFullCompanyStructureCompleted(object state) {
            if ((this.GetFullCompanyStructureCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetFullCompanyStructureCompleted(this, new GetFullCompanyStructureCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetFullCompanyStructureAsync(SWWebParam param) {
            this.GetFullCompanyStructureAsync(param, null);
        }
        
        /// <summary>
        /// Returns before any network work finishes. Subscribe to GetFullCompanyStructureCompleted
        /// before calling, or OnGetFullCompanyStructureCompleted finds no handler and the result is
        /// lost.
        /// </summary>
        public void GetFullCompanyStructureAsync(SWWebParam param, object userState) {
            if ((this.onBeginGetFullCompanyStructureDelegate == null)) {
                this.onBeginGetFullCompanyStructureDelegate = new BeginOperationDelegate(this.OnBeginGetFullCompanyStructure);
            }
            if ((this.onEndGetFullCompanyStructureDelegate == null)) {
                this.onEndGetFullCompanyStructureDelegate = new EndOperationDelegate(this.OnEndGetFullCompanyStructure);
            }
            if ((this.onGetFullCompanyStructureCompletedDelegate == null)) {
                this.onGetFullCompanyStructureCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetFullCompanyStructureCompleted);
            }
            base.InvokeAsync(this.onBeginGetFullCompanyStructureDelegate, new object[] {
                        param}, this.onEndGetFullCompanyStructureDelegate, this.onGetFullCompanyStructureCompletedDelegate, userState);
        }
        
        /// <summary>
        /// The first call through base.Channel on a client that is not yet open opens it
        /// implicitly, so this first call also pays the connection setup cost.
        /// </summary>
        public SWWebParam GetTeams(SWWebParam param) {
            return base.Channel.GetTeams(param);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetTeams(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetTeams(param, callback, asyncState);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndGetTeams(System.IAsyncResult result) {
            return base.Channel.EndGetTeams(result);
        }
        
        private System.IAsyncResult OnBeginGetTeams(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetTeams(param, callback, asyncState);
        }
        
        private object[] OnEndGetTeams(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetTeams(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetTeamsCompleted(object state) {
            if ((this.GetTeamsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetTeamsCompleted(this, new GetTeamsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetTeamsAsync(SWWebParam param) {
            this.GetTeamsAsync(param, null);
        }
        
        public void GetTeamsAsync(SWWebParam param, object userState) {
            if ((this.onBeginGetTeamsDelegate == null)) {
                this.onBeginGetTeamsDelegate = new BeginOperationDelegate(this.OnBeginGetTeams);
            }
            if ((this.onEndGetTeamsDelegate == null)) {
                this.onEndGetTeamsDelegate = new EndOperationDelegate(this.OnEndGetTeams);
            }
            if ((this.onGetTeamsCompletedDelegate == null)) {
                this.onGetTeamsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetTeamsCompleted);
            }
            base.InvokeAsync(this.onBeginGetTeamsDelegate, new object[] {
                        param}, this.onEndGetTeamsDelegate, this.onGetTeamsCompletedDelegate, userState);
        }
        
        public SWWebParam SaveTeams(SWWebParam param) {
            return base.Channel.SaveTeams(param);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSaveTeams(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSaveTeams(param, callback, asyncState);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndSaveTeams(System.IAsyncResult result) {
            return base.Channel.EndSaveTeams(result);
        }
        
        private System.IAsyncResult OnBeginSaveTeams(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSaveTeams(param, callback, asyncState);
        }
        
        private object[] OnEndSaveTeams(System.IAsyncResult result) {
            SWWebParam retVal = this.EndSaveTeams(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// The typed event is raised inside the posted callback. If SaveTeamsAsync was started on a
        /// UI thread, SaveTeamsCompleted handlers may touch UI state directly.
        /// </summary>
        private void OnSaveTeamsCompleted(object state) {
            if ((this.SaveTeamsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SaveTeamsCompleted(this, new SaveTeamsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SaveTeamsAsync(SWWebParam param) {
            this.SaveTeamsAsync(param, null);
        }
        
        /// <summary>
        /// A failure raised when the call ends does not throw here. It arrives as Error on
        /// SaveTeamsCompletedEventArgs, unlike SaveTeams, where the same failure is thrown to the
        /// caller.
        /// </summary>
        public void SaveTeamsAsync(SWWebParam param, object userState) {
            if ((this.onBeginSaveTeamsDelegate == null)) {
                this.onBeginSaveTeamsDelegate = new BeginOperationDelegate(this.OnBeginSaveTeams);
            }
            if ((this.onEndSaveTeamsDelegate == null)) {
                this.onEndSaveTeamsDelegate = new EndOperationDelegate(this.OnEndSaveTeams);
            }
            if ((this.onSaveTeamsCompletedDelegate == null)) {
                this.onSaveTeamsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSaveTeamsCompleted);
            }
            base.InvokeAsync(this.onBeginSaveTeamsDelegate, new object[] {
                        param}, this.onEndSaveTeamsDelegate, this.onSaveTeamsCompletedDelegate, userState);
        }
        
        public SWWebParam GetUserTeamID(SWWebParam param) {
            return base.Channel.GetUserTeamID(param);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetUserTeamID(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetUserTeamID(param, callback, asyncState);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndGetUserTeamID(System.IAsyncResult result) {
            return base.Channel.EndGetUserTeamID(result);
        }
        
        /// <summary>
        /// callback and asyncState come from InvokeAsync, which uses them to route completion back
        /// into its own handling, so they must be passed through to the Begin method unchanged.
        /// </summary>
        private System.IAsyncResult OnBeginGetUserTeamID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetUserTeamID(param, callback, asyncState);
        }
        
        private object[] OnEndGetUserTeamID(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetUserTeamID(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetUserTeamIDCompleted(object state) {
            if ((this.GetUserTeamIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetUserTeamIDCompleted(this, new GetUserTeamIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetUserTeamIDAsync(SWWebParam param) {
            this.GetUserTeamIDAsync(param, null);
        }
        
        /// <summary>
        /// userState may be any object, including null. It stays on the client and is only handed
        /// back with GetUserTeamIDCompleted.
        /// </summary>
        public void GetUserTeamIDAsync(SWWebParam param, object userState) {
            if ((this.onBeginGetUserTeamIDDelegate == null)) {
                this.onBeginGetUserTeamIDDelegate = new BeginOperationDelegate(this.OnBeginGetUserTeamID);
            }
            if ((this.onEndGetUserTeamIDDelegate == null)) {
                this.onEndGetUserTeamIDDelegate = new EndOperationDelegate(this.OnEndGetUserTeamID);
            }
            if ((this.onGetUserTeamIDCompletedDelegate == null)) {
                this.onGetUserTeamIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetUserTeamIDCompleted);
            }
            base.InvokeAsync(this.onBeginGetUserTeamIDDelegate, new object[] {
                        param}, this.onEndGetUserTeamIDDelegate, this.onGetUserTeamIDCompletedDelegate, userState);
        }
        
        public SWWebParam ReportQuery(SWWebParam param) {
            return base.Channel.ReportQuery(param);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginReportQuery(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginReportQuery(param, callback, asyncState);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndReportQuery(System.IAsyncResult result) {
            return base.Channel.EndReportQuery(result);
        }
        
        private System.IAsyncResult OnBeginReportQuery(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginReportQuery(param, callback, asyncState);
        }
        
        /// <summary>
        /// Runs on the thread where the channel completes the call, not on the caller's thread.
        /// Only the later completed callback is posted back to the captured context.
        /// </summary>
        private object[] OnEndReportQuery(System.IAsyncResult result) {
            SWWebParam retVal = this.EndReportQuery(result);
            return new object[] {
                    retVal};
        }
        
        private void OnReportQueryCompleted(object state) {
            if ((this.ReportQueryCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ReportQueryCompleted(this, new ReportQueryCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ReportQueryAsync(SWWebParam param) {
            this.ReportQueryAsync(param, null);
        }
        
        /// <summary>
        /// Starts ReportQuery without blocking. The reply arrives through ReportQueryCompleted,
        /// with Results[0] holding the returned SWWebParam.
        /// </summary>
        public void ReportQueryAsync(SWWebParam param, object userState) {
            if ((this.onBeginReportQueryDelegate == null)) {
                this.onBeginReportQueryDelegate = new BeginOperationDelegate(this.OnBeginReportQuery);
            }
            if ((this.onEndReportQueryDelegate == null)) {
                this.onEndReportQueryDelegate = new EndOperationDelegate(this.OnEndReportQuery);
            }
            if ((this.onReportQueryCompletedDelegate == null)) {
                this.onReportQueryCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnReportQueryCompleted);
            }
            base.InvokeAsync(this.onBeginReportQueryDelegate, new object[] {
                        param}, this.onEndReportQueryDelegate, this.onReportQueryCompletedDelegate, userState);
        }
        
        public SWWebParam GenericQuery(SWWebParam param) {
            return base.Channel.GenericQuery(param);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGenericQuery(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGenericQuery(param, callback, asyncState);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndGenericQuery(System.IAsyncResult result) {
            return base.Channel.EndGenericQuery(result);
        }
        
        private System.IAsyncResult OnBeginGenericQuery(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGenericQuery(param, callback, asyncState);
        }
        
        private object[] OnEndGenericQuery(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGenericQuery(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Cancelled and UserState are copied as received, so a handler sees the same userState
        /// object that was passed to GenericQueryAsync.
        /// </summary>
        private void OnGenericQueryCompleted(object state) {
            if ((this.GenericQueryCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GenericQueryCompleted(this, new GenericQueryCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GenericQueryAsync(SWWebParam param) {
            this.GenericQueryAsync(param, null);
        }
        
        public void GenericQueryAsync(SWWebParam param, object userState) {
            if ((this.onBeginGenericQueryDelegate == null)) {
                this.onBeginGenericQueryDelegate = new BeginOperationDelegate(this.OnBeginGenericQuery);
            }
            if ((this.onEndGenericQueryDelegate == null)) {
                this.onEndGenericQueryDelegate = new EndOperationDelegate(this.OnEndGenericQuery);
            }
            if ((this.onGenericQueryCompletedDelegate == null)) {
                this.onGenericQueryCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGenericQueryCompleted);
            }
            // Passing the cached delegate fields means each call allocates only the argument array
            // plus InvokeAsync's own bookkeeping.
            base.InvokeAsync(this.onBeginGenericQueryDelegate, new object[] {
                        param}, this.onEndGenericQueryDelegate, this.onGenericQueryCompletedDelegate, userState);
        }
        
        public SWWebParam CheckTableDifferences(SWWebParam param) {
            return base.Channel.CheckTableDifferences(param);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCheckTableDifferences(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCheckTableDifferences(param, callback, asyncState);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndCheckTableDifferences(System.IAsyncResult result) {
            return base.Channel.EndCheckTableDifferences(result);
        }
        
        /// <summary>
        /// The unpacked param is passed on as is, and the channel serializes it when the request is
        /// sent.
        /// </summary>
        private System.IAsyncResult OnBeginCheckTableDifferences(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginCheckTableDifferences(param, callback, asyncState);
        }
        
        private object[] OnEndCheckTableDifferences(System.IAsyncResult result) {
            SWWebParam retVal = this.EndCheckTableDifferences(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCheckTableDifferencesCompleted(object state) {
            if ((this.CheckTableDifferencesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CheckTableDifferencesCompleted(this, new CheckTableDifferencesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CheckTableDifferencesAsync(SWWebParam param) {
            this.CheckTableDifferencesAsync(param, null);
        }
        
        public void CheckTableDifferencesAsync(SWWebParam param, object userState) {
            if ((this.onBeginCheckTableDifferencesDelegate == null)) {
                this.onBeginCheckTableDifferencesDelegate = new BeginOperationDelegate(this.OnBeginCheckTableDifferences);
            }
            if ((this.onEndCheckTableDifferencesDelegate == null)) {
                this.onEndCheckTableDifferencesDelegate = new EndOperationDelegate(this.OnEndCheckTableDifferences);
            }
            if ((this.onCheckTableDifferencesCompletedDelegate == null)) {
                this.onCheckTableDifferencesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCheckTableDifferencesCompleted);
            }
            base.InvokeAsync(this.onBeginCheckTableDifferencesDelegate, new object[] {
                        param}, this.onEndCheckTableDifferencesDelegate, this.onCheckTableDifferencesCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking counterpart of GrabTableAsync. Both send the same SWWebParam and get the same
        /// reply type, differing only in how the result is delivered.
        /// </summary>
        public SWWebParam GrabTable(SWWebParam param) {
            return base.Channel.GrabTable(param);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGrabTable(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGrabTable(param, callback, asyncState);
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndGrabTable(System.IAsyncResult result) {
            return base.Channel.EndGrabTable(result);
        }
        
        private System.IAsyncResult OnBeginGrabTable(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGrabTable(param, callback, asyncState);
        }
        
        private object[] OnEndGrabTable(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGrabTable(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGrabTableCompleted(object state) {
            if ((this.GrabTableCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GrabTableCompleted(this, new GrabTableCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GrabTableAsync(SWWebParam param) {
            this.GrabTableAsync(param, null);
        }
        
        /// <summary>
        /// The completed delegate points at OnGrabTableCompleted, which converts the generic
        /// completion into GrabTableCompletedEventArgs before raising the event.
        /// </summary>
        public void GrabTableAsync(SWWebParam param, object userState) {
            if ((this.onBeginGrabTableDelegate == null)) {
                this.onBeginGrabTableDelegate = new BeginOperationDelegate(this.OnBeginGrabTable);
            }
            if ((this.onEndGrabTableDelegate == null)) {
                this.onEndGrabTableDelegate = new EndOperationDelegate(this.OnEndGrabTable);
            }
            if ((this.onGrabTableCompletedDelegate == null)) {
                this.onGrabTableCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGrabTableCompleted);
            }
            base.InvokeAsync(this.onBeginGrabTableDelegate, new object[] {
                        param}, this.onEndGrabTableDelegate, this.onGrabTableCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call straight through base.Channel; a failed call throws here.
        /// </summary>
        public SWWebParam ClearUserHashes(SWWebParam param) {
            return base.Channel.ClearUserHashes(param);
        }
        
        /// <summary>
        /// When the Begin/End pair is used directly, the callback runs on whichever thread the
        /// channel completes on and is not posted to the caller's synchronization context. UI
        /// updates from it therefore need their own marshalling.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginClearUserHashes(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginClearUserHashes(param, callback, asyncState);
        }
        
        /// <summary>
        /// Pass the IAsyncResult from BeginClearUserHashes. The reply, or the exception from the
        /// call, comes out here.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SWWebParam EndClearUserHashes(System.IAsyncResult result) {
            return base.Channel.EndClearUserHashes(result);
        }
    }
}
