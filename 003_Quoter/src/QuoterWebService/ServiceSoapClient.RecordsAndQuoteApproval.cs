namespace Quoter.QuoterWebService {
    using System;

    public partial class ServiceSoapClient : System.ServiceModel.ClientBase<ServiceSoap>, ServiceSoap {

        /// <summary>
        /// These are the completion events of the event-based asynchronous form, one per service
        /// operation. For the operations below, an event is raised only if a handler is attached
        /// when the call finishes. Otherwise that reply, including any failure, is dropped.
        /// </summary>
        public event System.EventHandler<GetQuoteVersionsCompletedEventArgs> GetQuoteVersionsCompleted;

        public event System.EventHandler<SaveTargetsCompletedEventArgs> SaveTargetsCompleted;

        public event System.EventHandler<GetTargetCompletedEventArgs> GetTargetCompleted;

        public event System.EventHandler<GetTargetValueCompletedEventArgs> GetTargetValueCompleted;

        public event System.EventHandler<GetSecurityCompletedEventArgs> GetSecurityCompleted;

        public event System.EventHandler<SaveSecurityCompletedEventArgs> SaveSecurityCompleted;

        public event System.EventHandler<AddLeadCompletedEventArgs> AddLeadCompleted;

        public event System.EventHandler<GetLeadsCompletedEventArgs> GetLeadsCompleted;

        public event System.EventHandler<AssignLeadCompletedEventArgs> AssignLeadCompleted;

        public event System.EventHandler<DeleteLeadCompletedEventArgs> DeleteLeadCompleted;

        public event System.EventHandler<AssignQuoteCompletedEventArgs> AssignQuoteCompleted;

        public event System.EventHandler<InterestedInDocumentGenerationCompletedEventArgs> InterestedInDocumentGenerationCompleted;

        public event System.EventHandler<StoreGeneratedDocumentCompletedEventArgs> StoreGeneratedDocumentCompleted;

        public event System.EventHandler<RoutingQueryCompletedEventArgs> RoutingQueryCompleted;

        public event System.EventHandler<EchoCompletedEventArgs> EchoCompleted;

        public event System.EventHandler<UpdateUserDetailsCompletedEventArgs> UpdateUserDetailsCompleted;

        public event System.EventHandler<AttachUserToCompanyCompletedEventArgs> AttachUserToCompanyCompleted;

        public event System.EventHandler<AttachUserByEmailCompletedEventArgs> AttachUserByEmailCompleted;

        public event System.EventHandler<DetachUserCompletedEventArgs> DetachUserCompleted;

        public event System.EventHandler<SetUserImageCompletedEventArgs> SetUserImageCompleted;

        public event System.EventHandler<GetUserImageCompletedEventArgs> GetUserImageCompleted;

        public event System.EventHandler<TrackLoginCompletedEventArgs> TrackLoginCompleted;

        public event System.EventHandler<GetConfigCompletedEventArgs> GetConfigCompleted;

        public event System.EventHandler<SetConfigCompletedEventArgs> SetConfigCompleted;

        public event System.EventHandler<ResendWelcomeEmailCompletedEventArgs> ResendWelcomeEmailCompleted;

        public event System.EventHandler<ResetPasswordCompletedEventArgs> ResetPasswordCompleted;

        public event System.EventHandler<LogTraceCompletedEventArgs> LogTraceCompleted;

        public event System.EventHandler<CreateCompanyCompletedEventArgs> CreateCompanyCompleted;

        public event System.EventHandler<UpdateCompanyDetailsCompletedEventArgs> UpdateCompanyDetailsCompleted;

        public event System.EventHandler<UpdateLicenseCompletedEventArgs> UpdateLicenseCompleted;

        public event System.EventHandler<QueryServerLicenseStatsCompletedEventArgs> QueryServerLicenseStatsCompleted;

        public event System.EventHandler<LoginUserCompletedEventArgs> LoginUserCompleted;

        public event System.EventHandler<GetNextAutoNumberCompletedEventArgs> GetNextAutoNumberCompleted;

        public event System.EventHandler<RequestPasswordResetCompletedEventArgs> RequestPasswordResetCompleted;

        public event System.EventHandler<ChangePasswordCompletedEventArgs> ChangePasswordCompleted;

        public event System.EventHandler<GetFullCompanyStructureCompletedEventArgs> GetFullCompanyStructureCompleted;

        public event System.EventHandler<GetTeamsCompletedEventArgs> GetTeamsCompleted;

        public event System.EventHandler<SaveTeamsCompletedEventArgs> SaveTeamsCompleted;

        public event System.EventHandler<GetUserTeamIDCompletedEventArgs> GetUserTeamIDCompleted;

        public event System.EventHandler<ReportQueryCompletedEventArgs> ReportQueryCompleted;

        public event System.EventHandler<GenericQueryCompletedEventArgs> GenericQueryCompleted;

        public event System.EventHandler<CheckTableDifferencesCompletedEventArgs> CheckTableDifferencesCompleted;

        public event System.EventHandler<GrabTableCompletedEventArgs> GrabTableCompleted;

        public event System.EventHandler<ClearUserHashesCompletedEventArgs> ClearUserHashesCompleted;

        public event System.EventHandler<CommitGrabTableCompletedEventArgs> CommitGrabTableCompleted;

        public event System.EventHandler<AnyHashesCompletedEventArgs> AnyHashesCompleted;

        public event System.EventHandler<UploadCreateCompletedEventArgs> UploadCreateCompleted;

        public event System.EventHandler<UploadSplinterCompletedEventArgs> UploadSplinterCompleted;

        public event System.EventHandler<SetAutoNumberOptionsCompletedEventArgs> SetAutoNumberOptionsCompleted;

        public event System.EventHandler<GetAutoNumberOptionsCompletedEventArgs> GetAutoNumberOptionsCompleted;

        public event System.EventHandler<SetQuoteDeletionCompletedEventArgs> SetQuoteDeletionCompleted;

        public event System.EventHandler<PublishQuoteForClientCompletedEventArgs> PublishQuoteForClientCompleted;

        public event System.EventHandler<SubscriptionURLUsedCompletedEventArgs> SubscriptionURLUsedCompleted;

        public event System.EventHandler<AddProductSubscriptionCatalogCompletedEventArgs> AddProductSubscriptionCatalogCompleted;

        public event System.EventHandler<GetProductSubscriptionCatalogsCompletedEventArgs> GetProductSubscriptionCatalogsCompleted;

        public event System.EventHandler<RemoveSubscriptionCatalogCompletedEventArgs> RemoveSubscriptionCatalogCompleted;

        public event System.EventHandler<SubscribeToCatalogCompletedEventArgs> SubscribeToCatalogCompleted;

        public event System.EventHandler<RemoveSubscriptionToCatalogCompletedEventArgs> RemoveSubscriptionToCatalogCompleted;

        public event System.EventHandler<GetSubscriptionsCompletedEventArgs> GetSubscriptionsCompleted;

        public event System.EventHandler<PublishCatalogCompletedEventArgs> PublishCatalogCompleted;

        public event System.EventHandler<CheckForSubscriptionUpdatesCompletedEventArgs> CheckForSubscriptionUpdatesCompleted;

        /// <summary>
        /// Every operation takes and returns an SWWebParam, so the method called, not the message
        /// shape, tells the server what to do with Data. This form blocks the calling thread for
        /// the whole round trip.
        /// </summary>
        public SWWebParam HandleTransaction(SWWebParam param) {
            return base.Channel.HandleTransaction(param);
        }

        /// <summary>
        /// Begin and End follow the IAsyncResult pattern. Each Begin must be matched by exactly one
        /// End with the same IAsyncResult, which returns the reply or rethrows the call's failure.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginHandleTransaction(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginHandleTransaction(param, callback, asyncState);
        }

        /// <summary>
        /// Called before the operation has finished, this blocks until the reply arrives.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndHandleTransaction(System.IAsyncResult result) {
            return base.Channel.EndHandleTransaction(result);
        }

        /// <summary>
        /// This adapts to ClientBase.InvokeAsync, which passes arguments as an object array.
        /// Element 0 is the only one because the operation has a single parameter.
        /// </summary>
        private System.IAsyncResult OnBeginHandleTransaction(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginHandleTransaction(param, callback, asyncState);
        }

        /// <summary>
        /// The single reply goes back wrapped in a one-element array, which the completion
        /// arguments receive as Results.
        /// </summary>
        private object[] OnEndHandleTransaction(System.IAsyncResult result) {
            SWWebParam retVal = this.EndHandleTransaction(result);
            return new object[] {
                    retVal};
        }

        /// <summary>
        /// Runs through the synchronization context captured when InvokeAsync started, so a call
        /// begun on the UI thread raises its event on the UI thread.
        /// </summary>
        private void OnHandleTransactionCompleted(object state) {
            if ((this.HandleTransactionCompleted != null)) {
                // state is the completion arguments built by ClientBase, so this callback is only
                // meant to be handed to InvokeAsync.
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                // Failures and cancellation are passed in Error and Cancelled rather than thrown,
                // so handlers must check them before using the reply.
                this.HandleTransactionCompleted(this, new HandleTransactionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// A null userState leaves concurrent calls of the same operation indistinguishable in the
        /// completion handler.
        /// </summary>
        public void HandleTransactionAsync(SWWebParam param) {
            this.HandleTransactionAsync(param, null);
        }

        public void HandleTransactionAsync(SWWebParam param, object userState) {
            // The three delegates are created on the first call and reused by every later call of
            // this operation on this client.
            if ((this.onBeginHandleTransactionDelegate == null)) {
                this.onBeginHandleTransactionDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginHandleTransaction);
            }
            if ((this.onEndHandleTransactionDelegate == null)) {
                this.onEndHandleTransactionDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndHandleTransaction);
            }
            if ((this.onHandleTransactionCompletedDelegate == null)) {
                this.onHandleTransactionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnHandleTransactionCompleted);
            }
            // Returns at once. The reply is delivered only through HandleTransactionCompleted,
            // with userState handed back as UserState.
            base.InvokeAsync(this.onBeginHandleTransactionDelegate, new object[] {
                        param}, this.onEndHandleTransactionDelegate, this.onHandleTransactionCompletedDelegate, userState);
        }

        /// <summary>
        /// Same shape and threading as HandleTransaction. The param is forwarded unchanged, so the
        /// caller must already have filled Data, User and Key.
        /// </summary>
        public SWWebParam SaveRecord(SWWebParam param) {
            return base.Channel.SaveRecord(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSaveRecord(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSaveRecord(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndSaveRecord(System.IAsyncResult result) {
            return base.Channel.EndSaveRecord(result);
        }

        private System.IAsyncResult OnBeginSaveRecord(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSaveRecord(param, callback, asyncState);
        }

        private object[] OnEndSaveRecord(System.IAsyncResult result) {
            SWWebParam retVal = this.EndSaveRecord(result);
            return new object[] {
                    retVal};
        }

        private void OnSaveRecordCompleted(object state) {
            // The event field is read when the reply arrives, so a handler attached after
            // SaveRecordAsync returns but before completion still receives it.
            if ((this.SaveRecordCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.SaveRecordCompleted(this, new SaveRecordCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SaveRecordAsync(SWWebParam param) {
            this.SaveRecordAsync(param, null);
        }

        /// <summary>
        /// Each call starts a separate request. Nothing here queues or cancels an earlier
        /// SaveRecordAsync still in flight, so replies may complete in any order.
        /// </summary>
        public void SaveRecordAsync(SWWebParam param, object userState) {
            if ((this.onBeginSaveRecordDelegate == null)) {
                this.onBeginSaveRecordDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginSaveRecord);
            }
            if ((this.onEndSaveRecordDelegate == null)) {
                this.onEndSaveRecordDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndSaveRecord);
            }
            if ((this.onSaveRecordCompletedDelegate == null)) {
                this.onSaveRecordCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSaveRecordCompleted);
            }
            base.InvokeAsync(this.onBeginSaveRecordDelegate, new object[] {
                        param}, this.onEndSaveRecordDelegate, this.onSaveRecordCompletedDelegate, userState);
        }

        /// <summary>
        /// The record to delete travels inside the encoded Data, and nothing here inspects the
        /// param before sending it.
        /// </summary>
        public SWWebParam DeleteRecord(SWWebParam param) {
            return base.Channel.DeleteRecord(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginDeleteRecord(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteRecord(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndDeleteRecord(System.IAsyncResult result) {
            return base.Channel.EndDeleteRecord(result);
        }

        private System.IAsyncResult OnBeginDeleteRecord(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginDeleteRecord(param, callback, asyncState);
        }

        private object[] OnEndDeleteRecord(System.IAsyncResult result) {
            SWWebParam retVal = this.EndDeleteRecord(result);
            return new object[] {
                    retVal};
        }

        private void OnDeleteRecordCompleted(object state) {
            if ((this.DeleteRecordCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.DeleteRecordCompleted(this, new DeleteRecordCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteRecordAsync(SWWebParam param) {
            this.DeleteRecordAsync(param, null);
        }

        public void DeleteRecordAsync(SWWebParam param, object userState) {
            if ((this.onBeginDeleteRecordDelegate == null)) {
                this.onBeginDeleteRecordDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginDeleteRecord);
            }
            if ((this.onEndDeleteRecordDelegate == null)) {
                this.onEndDeleteRecordDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndDeleteRecord);
            }
            if ((this.onDeleteRecordCompletedDelegate == null)) {
                this.onDeleteRecordCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteRecordCompleted);
            }
            // The outcome arrives only through DeleteRecordCompleted. If no handler is attached
            // then, a failed delete goes unnoticed by the caller.
            base.InvokeAsync(this.onBeginDeleteRecordDelegate, new object[] {
                        param}, this.onEndDeleteRecordDelegate, this.onDeleteRecordCompletedDelegate, userState);
        }
        
        /// <summary>
        /// SetProductPrice and SetPartNumberPrice share the message type, so a param built for one
        /// passed to the other is not caught by the compiler.
        /// </summary>
        public SWWebParam SetProductPrice(SWWebParam param) {
            return base.Channel.SetProductPrice(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetProductPrice(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetProductPrice(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndSetProductPrice(System.IAsyncResult result) {
            return base.Channel.EndSetProductPrice(result);
        }

        private System.IAsyncResult OnBeginSetProductPrice(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSetProductPrice(param, callback, asyncState);
        }

        private object[] OnEndSetProductPrice(System.IAsyncResult result) {
            SWWebParam retVal = this.EndSetProductPrice(result);
            return new object[] {
                    retVal};
        }

        private void OnSetProductPriceCompleted(object state) {
            if ((this.SetProductPriceCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                // The reply for a price change is reached only through these arguments. The call
                // itself returned nothing to the code that started it.
                this.SetProductPriceCompleted(this, new SetProductPriceCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetProductPriceAsync(SWWebParam param) {
            this.SetProductPriceAsync(param, null);
        }

        public void SetProductPriceAsync(SWWebParam param, object userState) {
            if ((this.onBeginSetProductPriceDelegate == null)) {
                this.onBeginSetProductPriceDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginSetProductPrice);
            }
            if ((this.onEndSetProductPriceDelegate == null)) {
                this.onEndSetProductPriceDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndSetProductPrice);
            }
            if ((this.onSetProductPriceCompletedDelegate == null)) {
                this.onSetProductPriceCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetProductPriceCompleted);
            }
            base.InvokeAsync(this.onBeginSetProductPriceDelegate, new object[] {
                        param}, this.onEndSetProductPriceDelegate, this.onSetProductPriceCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocks like the other synchronous forms, so calling it from the UI thread freezes the
        /// window until the server answers.
        /// </summary>
        public SWWebParam SetPartNumberPrice(SWWebParam param) {
            return base.Channel.SetPartNumberPrice(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetPartNumberPrice(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetPartNumberPrice(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndSetPartNumberPrice(System.IAsyncResult result) {
            return base.Channel.EndSetPartNumberPrice(result);
        }

        private System.IAsyncResult OnBeginSetPartNumberPrice(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSetPartNumberPrice(param, callback, asyncState);
        }

        private object[] OnEndSetPartNumberPrice(System.IAsyncResult result) {
            SWWebParam retVal = this.EndSetPartNumberPrice(result);
            return new object[] {
                    retVal};
        }

        private void OnSetPartNumberPriceCompleted(object state) {
            if ((this.SetPartNumberPriceCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.SetPartNumberPriceCompleted(this, new SetPartNumberPriceCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetPartNumberPriceAsync(SWWebParam param) {
            this.SetPartNumberPriceAsync(param, null);
        }

        public void SetPartNumberPriceAsync(SWWebParam param, object userState) {
            if ((this.onBeginSetPartNumberPriceDelegate == null)) {
                this.onBeginSetPartNumberPriceDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginSetPartNumberPrice);
            }
            if ((this.onEndSetPartNumberPriceDelegate == null)) {
                this.onEndSetPartNumberPriceDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndSetPartNumberPrice);
            }
            if ((this.onSetPartNumberPriceCompletedDelegate == null)) {
                this.onSetPartNumberPriceCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetPartNumberPriceCompleted);
            }
            base.InvokeAsync(this.onBeginSetPartNumberPriceDelegate, new object[] {
                        param}, this.onEndSetPartNumberPriceDelegate, this.onSetPartNumberPriceCompletedDelegate, userState);
        }

        /// <summary>
        /// Blocking save of a quote. A quote changed locally, for example by StartWorkflow, reaches
        /// the server only through a save call such as this.
        /// </summary>
        public SWWebParam SaveQuote(SWWebParam param) {
            return base.Channel.SaveQuote(param);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSaveQuote(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSaveQuote(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndSaveQuote(System.IAsyncResult result) {
            return base.Channel.EndSaveQuote(result);
        }

        private System.IAsyncResult OnBeginSaveQuote(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSaveQuote(param, callback, asyncState);
        }

        private object[] OnEndSaveQuote(System.IAsyncResult result) {
            SWWebParam retVal = this.EndSaveQuote(result);
            return new object[] {
                    retVal};
        }

        private void OnSaveQuoteCompleted(object state) {
            if ((this.SaveQuoteCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.SaveQuoteCompleted(this, new SaveQuoteCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SaveQuoteAsync(SWWebParam param) {
            this.SaveQuoteAsync(param, null);
        }

        /// <summary>
        /// Two SaveQuoteAsync calls in quick succession both go to the server, and their replies
        /// need not arrive in the order they were sent.
        /// </summary>
        public void SaveQuoteAsync(SWWebParam param, object userState) {
            if ((this.onBeginSaveQuoteDelegate == null)) {
                this.onBeginSaveQuoteDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginSaveQuote);
            }
            if ((this.onEndSaveQuoteDelegate == null)) {
                this.onEndSaveQuoteDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndSaveQuote);
            }
            if ((this.onSaveQuoteCompletedDelegate == null)) {
                this.onSaveQuoteCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSaveQuoteCompleted);
            }
            base.InvokeAsync(this.onBeginSaveQuoteDelegate, new object[] {
                        param}, this.onEndSaveQuoteDelegate, this.onSaveQuoteCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Same request and reply shape as the other operations. Which status is set is carried
        /// inside the encoded Data.
        /// </summary>
        public SWWebParam SetQuoteStatus(SWWebParam param) {
            return base.Channel.SetQuoteStatus(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetQuoteStatus(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetQuoteStatus(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndSetQuoteStatus(System.IAsyncResult result) {
            return base.Channel.EndSetQuoteStatus(result);
        }

        private System.IAsyncResult OnBeginSetQuoteStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSetQuoteStatus(param, callback, asyncState);
        }

        private object[] OnEndSetQuoteStatus(System.IAsyncResult result) {
            SWWebParam retVal = this.EndSetQuoteStatus(result);
            return new object[] {
                    retVal};
        }

        private void OnSetQuoteStatusCompleted(object state) {
            if ((this.SetQuoteStatusCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                // UserState is the value given to SetQuoteStatusAsync, or null when the
                // one-argument overload was used.
                this.SetQuoteStatusCompleted(this, new SetQuoteStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetQuoteStatusAsync(SWWebParam param) {
            this.SetQuoteStatusAsync(param, null);
        }

        public void SetQuoteStatusAsync(SWWebParam param, object userState) {
            if ((this.onBeginSetQuoteStatusDelegate == null)) {
                this.onBeginSetQuoteStatusDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginSetQuoteStatus);
            }
            if ((this.onEndSetQuoteStatusDelegate == null)) {
                this.onEndSetQuoteStatusDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndSetQuoteStatus);
            }
            if ((this.onSetQuoteStatusCompletedDelegate == null)) {
                this.onSetQuoteStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetQuoteStatusCompleted);
            }
            base.InvokeAsync(this.onBeginSetQuoteStatusDelegate, new object[] {
                        param}, this.onEndSetQuoteStatusDelegate, this.onSetQuoteStatusCompletedDelegate, userState);
        }
        
        /// <summary>
        /// RequestApproval, ApproveQuote and RejectQuote share SWWebParam, so the operation chosen
        /// is the only thing telling the server which approval step is meant.
        /// </summary>
        public SWWebParam RequestApproval(SWWebParam param) {
            return base.Channel.RequestApproval(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRequestApproval(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRequestApproval(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndRequestApproval(System.IAsyncResult result) {
            return base.Channel.EndRequestApproval(result);
        }

        private System.IAsyncResult OnBeginRequestApproval(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginRequestApproval(param, callback, asyncState);
        }

        private object[] OnEndRequestApproval(System.IAsyncResult result) {
            SWWebParam retVal = this.EndRequestApproval(result);
            return new object[] {
                    retVal};
        }

        private void OnRequestApprovalCompleted(object state) {
            if ((this.RequestApprovalCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.RequestApprovalCompleted(this, new RequestApprovalCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RequestApprovalAsync(SWWebParam param) {
            this.RequestApprovalAsync(param, null);
        }
        
        public void RequestApprovalAsync(SWWebParam param, object userState) {
            if ((this.onBeginRequestApprovalDelegate == null)) {
                this.onBeginRequestApprovalDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginRequestApproval);
            }
            if ((this.onEndRequestApprovalDelegate == null)) {
                this.onEndRequestApprovalDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndRequestApproval);
            }
            if ((this.onRequestApprovalCompletedDelegate == null)) {
                this.onRequestApprovalCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRequestApprovalCompleted);
            }
            // The three approval operations each keep their own delegates and event, so a handler
            // on RequestApprovalCompleted never sees ApproveQuote replies.
            base.InvokeAsync(this.onBeginRequestApprovalDelegate, new object[] {
                        param}, this.onEndRequestApprovalDelegate, this.onRequestApprovalCompletedDelegate, userState);
        }
        
        public SWWebParam ApproveQuote(SWWebParam param) {
            return base.Channel.ApproveQuote(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginApproveQuote(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginApproveQuote(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndApproveQuote(System.IAsyncResult result) {
            return base.Channel.EndApproveQuote(result);
        }

        private System.IAsyncResult OnBeginApproveQuote(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginApproveQuote(param, callback, asyncState);
        }

        private object[] OnEndApproveQuote(System.IAsyncResult result) {
            SWWebParam retVal = this.EndApproveQuote(result);
            return new object[] {
                    retVal};
        }

        private void OnApproveQuoteCompleted(object state) {
            if ((this.ApproveQuoteCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.ApproveQuoteCompleted(this, new ApproveQuoteCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ApproveQuoteAsync(SWWebParam param) {
            this.ApproveQuoteAsync(param, null);
        }

        /// <summary>
        /// The delegate fields are checked for null on every call, but only the first call on this
        /// client creates them.
        /// </summary>
        public void ApproveQuoteAsync(SWWebParam param, object userState) {
            if ((this.onBeginApproveQuoteDelegate == null)) {
                this.onBeginApproveQuoteDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.BeginOperationDelegate(this.OnBeginApproveQuote);
            }
            if ((this.onEndApproveQuoteDelegate == null)) {
                this.onEndApproveQuoteDelegate = new System.ServiceModel.ClientBase<ServiceSoap>.EndOperationDelegate(this.OnEndApproveQuote);
            }
            if ((this.onApproveQuoteCompletedDelegate == null)) {
                this.onApproveQuoteCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnApproveQuoteCompleted);
            }
            base.InvokeAsync(this.onBeginApproveQuoteDelegate, new object[] {
                        param}, this.onEndApproveQuoteDelegate, this.onApproveQuoteCompletedDelegate, userState);
        }

        /// <summary>
        /// Blocks the caller until the server answers, and rethrows any failure of the call
        /// directly rather than through event arguments.
        /// </summary>
        public SWWebParam RejectQuote(SWWebParam param) {
            return base.Channel.RejectQuote(param);
        }
    }
}
