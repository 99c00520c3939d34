namespace Quoter.QuoterWebService {
    using System.Diagnostics;
    using System.ServiceModel;

    public partial class ServiceSoapClient : System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>, Quoter.QuoterWebService.ServiceSoap
    {
        private System.IAsyncResult OnBeginClearUserHashes(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            // inValues is the object[] built in ClearUserHashesAsync. Slot 0 must hold the
            // SWWebParam, or this cast throws InvalidCastException, or IndexOutOfRangeException if
            // the array is empty.
            Quoter.QuoterWebService.SWWebParam param = ((Quoter.QuoterWebService.SWWebParam)(inValues[0]));
            return this.BeginClearUserHashes(param, callback, asyncState);
        }

        private object[] OnEndClearUserHashes(System.IAsyncResult result)
        {
            // ClientBase.InvokeAsync catches exceptions thrown here, including service faults, and
            // passes them to the completed handler as e.Error. They never reach the code that
            // started the call.
            Quoter.QuoterWebService.SWWebParam retVal = this.EndClearUserHashes(result);
            // The single reply goes into a one-element array because InvokeAsync passes results
            // untyped. The typed event args read it back from e.Results, so the array shape must
            // stay the same on both sides.
            return new object[] {
                    retVal};
        }

        /// <summary>
        /// InvokeAsync posts this callback to the synchronization context captured when
        /// ClearUserHashesAsync was called. In a UI application, subscribers therefore run on the
        /// UI thread.
        /// </summary>
        private void OnClearUserHashesCompleted(object state)
        {
            // If no subscriber is attached when the call completes, the reply and any error are
            // discarded without notice.
            if ((this.ClearUserHashesCompleted != null))
            {
                // state is the InvokeAsyncCompletedEventArgs that ClientBase builds for this
                // operation. Its results, error, cancel flag and user state are repackaged into
                // the operation-specific args type so handlers get a typed result.
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ClearUserHashesCompleted(this, new ClearUserHashesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void ClearUserHashesAsync(Quoter.QuoterWebService.SWWebParam param)
        {
            // userState is null here, so handlers cannot use e.UserState to tell overlapping
            // ClearUserHashes calls apart.
            this.ClearUserHashesAsync(param, null);
        }

        public void ClearUserHashesAsync(Quoter.QuoterWebService.SWWebParam param, object userState)
        {
            // The begin, end and completion delegates are created on the first call. Every later
            // call on this client instance reuses them.
            if ((this.onBeginClearUserHashesDelegate == null))
                this.onBeginClearUserHashesDelegate = new BeginOperationDelegate(this.OnBeginClearUserHashes);

            if ((this.onEndClearUserHashesDelegate == null))
                this.onEndClearUserHashesDelegate = new EndOperationDelegate(this.OnEndClearUserHashes);

            if ((this.onClearUserHashesCompletedDelegate == null))
                this.onClearUserHashesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnClearUserHashesCompleted);

            // Returns without waiting. The result arrives only through ClearUserHashesCompleted,
            // so the handler must be attached before this call.
            this.InvokeAsync(this.onBeginClearUserHashesDelegate, new object[] {
                        param}, this.onEndClearUserHashesDelegate, this.onClearUserHashesCompletedDelegate, userState);
        }

        public Quoter.QuoterWebService.SWWebParam CommitGrabTable(Quoter.QuoterWebService.SWWebParam param)
        {
            // Blocks until the service replies. ClientBase opens the channel on first use, and
            // communication failures or service faults surface here as exceptions.
            return base.Channel.CommitGrabTable(param);
        }

        /// <summary>
        /// Marked Advanced so editors hide the Begin/End pair by default. Each BeginCommitGrabTable
        /// must be matched by one EndCommitGrabTable on the returned IAsyncResult to collect the
        /// reply or the fault.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCommitGrabTable(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginCommitGrabTable(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Quoter.QuoterWebService.SWWebParam EndCommitGrabTable(System.IAsyncResult result)
        {
            // Rethrows any fault raised during the call. If the operation has not completed yet,
            // this waits for it.
            return base.Channel.EndCommitGrabTable(result);
        }

        private System.IAsyncResult OnBeginCommitGrabTable(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            // The array comes from CommitGrabTableAsync, and slot 0 holds the parameter. Both
            // sides must change together if the argument list changes.
            Quoter.QuoterWebService.SWWebParam param = ((Quoter.QuoterWebService.SWWebParam)(inValues[0]));
            return this.BeginCommitGrabTable(param, callback, asyncState);
        }

        private object[] OnEndCommitGrabTable(System.IAsyncResult result)
        {
            // A failure here is reported through e.Error on CommitGrabTableCompleted, not thrown.
            Quoter.QuoterWebService.SWWebParam retVal = this.EndCommitGrabTable(result);
            return new object[] {
                    retVal};
        }

        private void OnCommitGrabTableCompleted(object state)
        {
            // Without a subscriber, the outcome of CommitGrabTableAsync is lost.
            if ((this.CommitGrabTableCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CommitGrabTableCompleted(this, new CommitGrabTableCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void CommitGrabTableAsync(Quoter.QuoterWebService.SWWebParam param)
        {
            this.CommitGrabTableAsync(param, null);
        }

        public void CommitGrabTableAsync(Quoter.QuoterWebService.SWWebParam param, object userState)
        {
            // The delegates are cached per client instance after the first asynchronous call.
            if ((this.onBeginCommitGrabTableDelegate == null))
                this.onBeginCommitGrabTableDelegate = new BeginOperationDelegate(this.OnBeginCommitGrabTable);

            if ((this.onEndCommitGrabTableDelegate == null))
                this.onEndCommitGrabTableDelegate = new EndOperationDelegate(this.OnEndCommitGrabTable);

            if ((this.onCommitGrabTableCompletedDelegate == null))
                this.onCommitGrabTableCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCommitGrabTableCompleted);

            // Returns immediately. Subscribe to CommitGrabTableCompleted first, or the reply is
            // dropped.
            this.InvokeAsync(this.onBeginCommitGrabTableDelegate, new object[] {
                        param}, this.onEndCommitGrabTableDelegate, this.onCommitGrabTableCompletedDelegate, userState);
        }

        public Quoter.QuoterWebService.SWWebParam AnyHashes(Quoter.QuoterWebService.SWWebParam param)
        {
            // Blocks the caller for the full round trip. Faults and communication errors are
            // thrown here.
            return base.Channel.AnyHashes(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAnyHashes(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            // Pair every call with EndAnyHashes on the returned IAsyncResult to obtain the reply
            // or the fault.
            return base.Channel.BeginAnyHashes(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Quoter.QuoterWebService.SWWebParam EndAnyHashes(System.IAsyncResult result)
        {
            return base.Channel.EndAnyHashes(result);
        }

        private System.IAsyncResult OnBeginAnyHashes(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            // The argument order must match the array packed in AnyHashesAsync.
            Quoter.QuoterWebService.SWWebParam param = ((Quoter.QuoterWebService.SWWebParam)(inValues[0]));
            return this.BeginAnyHashes(param, callback, asyncState);
        }

        private object[] OnEndAnyHashes(System.IAsyncResult result)
        {
            // Errors from the end call are delivered as e.Error on AnyHashesCompleted.
            Quoter.QuoterWebService.SWWebParam retVal = this.EndAnyHashes(result);
            return new object[] {
                    retVal};
        }

        private void OnAnyHashesCompleted(object state)
        {
            // No subscriber means the reply and any error are discarded.
            if ((this.AnyHashesCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.AnyHashesCompleted(this, new AnyHashesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void AnyHashesAsync(Quoter.QuoterWebService.SWWebParam param)
        {
            this.AnyHashesAsync(param, null);
        }

        /// <summary>
        /// A distinct userState per call lets a handler match each completion to its request when
        /// several AnyHashes calls overlap.
        /// </summary>
        public void AnyHashesAsync(Quoter.QuoterWebService.SWWebParam param, object userState)
        {
            if ((this.onBeginAnyHashesDelegate == null))
                this.onBeginAnyHashesDelegate = new BeginOperationDelegate(this.OnBeginAnyHashes);

            if ((this.onEndAnyHashesDelegate == null))
                this.onEndAnyHashesDelegate = new EndOperationDelegate(this.OnEndAnyHashes);

            if ((this.onAnyHashesCompletedDelegate == null))
                this.onAnyHashesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAnyHashesCompleted);

            this.InvokeAsync(this.onBeginAnyHashesDelegate, new object[] {
                        param}, this.onEndAnyHashesDelegate, this.onAnyHashesCompletedDelegate, userState);
        }

        public Quoter.QuoterWebService.SWWebParam UploadCreate(Quoter.QuoterWebService.SWWebParam param)
        {
            // Synchronous round trip. Faults and communication errors are thrown to the caller.
            return base.Channel.UploadCreate(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginUploadCreate(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            // Must be matched by EndUploadCreate on the returned IAsyncResult.
            return base.Channel.BeginUploadCreate(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Quoter.QuoterWebService.SWWebParam EndUploadCreate(System.IAsyncResult result)
        {
            return base.Channel.EndUploadCreate(result);
        }

        private System.IAsyncResult OnBeginUploadCreate(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            // Slot 0 is the SWWebParam packed by UploadCreateAsync.
            Quoter.QuoterWebService.SWWebParam param = ((Quoter.QuoterWebService.SWWebParam)(inValues[0]));
            return this.BeginUploadCreate(param, callback, asyncState);
        }

        private object[] OnEndUploadCreate(System.IAsyncResult result)
        {
            // A fault thrown here reaches UploadCreateCompleted handlers as e.Error.
            Quoter.QuoterWebService.SWWebParam retVal = this.EndUploadCreate(result);
            return new object[] {
                    retVal};
        }

        private void OnUploadCreateCompleted(object state)
        {
            // With no handler attached, the result of UploadCreateAsync is silently lost.
            if ((this.UploadCreateCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UploadCreateCompleted(this, new UploadCreateCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void UploadCreateAsync(Quoter.QuoterWebService.SWWebParam param)
        {
            this.UploadCreateAsync(param, null);
        }

        /// <summary>
        /// e.UserState in the completed handler carries the userState passed here, or null from the
        /// one-argument overload.
        /// </summary>
        public void UploadCreateAsync(Quoter.QuoterWebService.SWWebParam param, object userState)
        {
            if ((this.onBeginUploadCreateDelegate == null))
                this.onBeginUploadCreateDelegate = new BeginOperationDelegate(this.OnBeginUploadCreate);

            if ((this.onEndUploadCreateDelegate == null))
                this.onEndUploadCreateDelegate = new EndOperationDelegate(this.OnEndUploadCreate);

            if ((this.onUploadCreateCompletedDelegate == null))
                this.onUploadCreateCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUploadCreateCompleted);

            this.InvokeAsync(this.onBeginUploadCreateDelegate, new object[] {
                        param}, this.onEndUploadCreateDelegate, this.onUploadCreateCompletedDelegate, userState);
        }

        public Quoter.QuoterWebService.SWWebParam UploadSplinter(Quoter.QuoterWebService.SWWebParam param)
        {
            // Blocks until the reply arrives. Errors are thrown rather than returned.
            return base.Channel.UploadSplinter(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginUploadSplinter(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            // Must be matched by EndUploadSplinter on the returned IAsyncResult.
            return base.Channel.BeginUploadSplinter(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Quoter.QuoterWebService.SWWebParam EndUploadSplinter(System.IAsyncResult result)
        {
            return base.Channel.EndUploadSplinter(result);
        }
        private System.IAsyncResult OnBeginUploadSplinter(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            // Slot 0 is the SWWebParam packed by UploadSplinterAsync.
            Quoter.QuoterWebService.SWWebParam param = ((Quoter.QuoterWebService.SWWebParam)(inValues[0]));
            return this.BeginUploadSplinter(param, callback, asyncState);
        }

        private object[] OnEndUploadSplinter(System.IAsyncResult result)
        {
            // A fault thrown here is reported as e.Error on UploadSplinterCompleted.
            Quoter.QuoterWebService.SWWebParam retVal = this.EndUploadSplinter(result);
            return new object[] {
                    retVal};
        }

        private void OnUploadSplinterCompleted(object state)
        {
            // Without a subscriber, the outcome of UploadSplinterAsync is discarded.
            if ((this.UploadSplinterCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UploadSplinterCompleted(this, new UploadSplinterCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void UploadSplinterAsync(Quoter.QuoterWebService.SWWebParam param)
        {
            this.UploadSplinterAsync(param, null);
        }

        /// <summary>
        /// Returns immediately. The delegates are created once per client instance and then reused.
        /// </summary>
        public void UploadSplinterAsync(Quoter.QuoterWebService.SWWebParam param, object userState)
        {
            if ((this.onBeginUploadSplinterDelegate == null))
                this.onBeginUploadSplinterDelegate = new BeginOperationDelegate(this.OnBeginUploadSplinter);

            if ((this.onEndUploadSplinterDelegate == null))
                this.onEndUploadSplinterDelegate = new EndOperationDelegate(this.OnEndUploadSplinter);

            if ((this.onUploadSplinterCompletedDelegate == null))
                this.onUploadSplinterCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUploadSplinterCompleted);

            this.InvokeAsync(this.onBeginUploadSplinterDelegate, new object[] {
                        param}, this.onEndUploadSplinterDelegate, this.onUploadSplinterCompletedDelegate, userState);
        }
        public Quoter.QuoterWebService.SWWebParam SetAutoNumberOptions(Quoter.QuoterWebService.SWWebParam param)
        {
            // Synchronous call. Faults surface as exceptions here.
            return base.Channel.SetAutoNumberOptions(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetAutoNumberOptions(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            // Must be matched by EndSetAutoNumberOptions on the returned IAsyncResult.
            return base.Channel.BeginSetAutoNumberOptions(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Quoter.QuoterWebService.SWWebParam EndSetAutoNumberOptions(System.IAsyncResult result)
        {
            return base.Channel.EndSetAutoNumberOptions(result);
        }

        private System.IAsyncResult OnBeginSetAutoNumberOptions(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            // Slot 0 is the SWWebParam packed by SetAutoNumberOptionsAsync.
            Quoter.QuoterWebService.SWWebParam param = ((Quoter.QuoterWebService.SWWebParam)(inValues[0]));
            return this.BeginSetAutoNumberOptions(param, callback, asyncState);
        }

        private object[] OnEndSetAutoNumberOptions(System.IAsyncResult result)
        {
            // A fault thrown here is reported as e.Error on SetAutoNumberOptionsCompleted.
            Quoter.QuoterWebService.SWWebParam retVal = this.EndSetAutoNumberOptions(result);
            return new object[] {
                    retVal};
        }

        private void OnSetAutoNumberOptionsCompleted(object state)
        {
            if ((this.SetAutoNumberOptionsCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetAutoNumberOptionsCompleted(this, new SetAutoNumberOptionsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SetAutoNumberOptionsAsync(Quoter.QuoterWebService.SWWebParam param)
        {
            this.SetAutoNumberOptionsAsync(param, null);
        }

        /// <summary>
        /// Completion is raised on the synchronization context that was current when this method
        /// was called.
        /// </summary>
        public void SetAutoNumberOptionsAsync(Quoter.QuoterWebService.SWWebParam param, object userState)
        {
            if ((this.onBeginSetAutoNumberOptionsDelegate == null))
                this.onBeginSetAutoNumberOptionsDelegate = new BeginOperationDelegate(this.OnBeginSetAutoNumberOptions);

            if ((this.onEndSetAutoNumberOptionsDelegate == null))
                this.onEndSetAutoNumberOptionsDelegate = new EndOperationDelegate(this.OnEndSetAutoNumberOptions);

            if ((this.onSetAutoNumberOptionsCompletedDelegate == null))
                this.onSetAutoNumberOptionsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetAutoNumberOptionsCompleted);

            this.InvokeAsync(this.onBeginSetAutoNumberOptionsDelegate, new object[] {
                        param}, this.onEndSetAutoNumberOptionsDelegate, this.onSetAutoNumberOptionsCompletedDelegate, userState);
        }

        public Quoter.QuoterWebService.SWWebParam GetAutoNumberOptions(Quoter.QuoterWebService.SWWebParam param)
        {
            // Synchronous call. Faults surface as exceptions here.
            return base.Channel.GetAutoNumberOptions(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetAutoNumberOptions(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            // Must be matched by EndGetAutoNumberOptions on the returned IAsyncResult.
            return base.Channel.BeginGetAutoNumberOptions(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Quoter.QuoterWebService.SWWebParam EndGetAutoNumberOptions(System.IAsyncResult result)
        {
            return base.Channel.EndGetAutoNumberOptions(result);
        }

        private System.IAsyncResult OnBeginGetAutoNumberOptions(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            // Slot 0 is the SWWebParam packed by GetAutoNumberOptionsAsync.
            Quoter.QuoterWebService.SWWebParam param = ((Quoter.QuoterWebService.SWWebParam)(inValues[0]));
            return this.BeginGetAutoNumberOptions(param, callback, asyncState);
        }

        private object[] OnEndGetAutoNumberOptions(System.IAsyncResult result)
        {
            // A fault thrown here is reported as e.Error on GetAutoNumberOptionsCompleted.
            Quoter.QuoterWebService.SWWebParam retVal = this.EndGetAutoNumberOptions(result);
            return new object[] {
                    retVal};
        }

        private void OnGetAutoNumberOptionsCompleted(object state)
        {
            // No subscriber means the reply is discarded.
            if ((this.GetAutoNumberOptionsCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetAutoNumberOptionsCompleted(this, new GetAutoNumberOptionsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetAutoNumberOptionsAsync(Quoter.QuoterWebService.SWWebParam param)
        {
            this.GetAutoNumberOptionsAsync(param, null);
        }

        public void GetAutoNumberOptionsAsync(Quoter.QuoterWebService.SWWebParam param, object userState)
        {
            if ((this.onBeginGetAutoNumberOptionsDelegate == null))
                this.onBeginGetAutoNumberOptionsDelegate = new BeginOperationDelegate(this.OnBeginGetAutoNumberOptions);

            if ((this.onEndGetAutoNumberOptionsDelegate == null))
                this.onEndGetAutoNumberOptionsDelegate = new EndOperationDelegate(this.OnEndGetAutoNumberOptions);

            if ((this.onGetAutoNumberOptionsCompletedDelegate == null))
                this.onGetAutoNumberOptionsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAutoNumberOptionsCompleted);

            this.InvokeAsync(this.onBeginGetAutoNumberOptionsDelegate, new object[] {
                        param}, this.onEndGetAutoNumberOptionsDelegate, this.onGetAutoNumberOptionsCompletedDelegate, userState);
        }

        public Quoter.QuoterWebService.SWWebParam SetQuoteDeletion(Quoter.QuoterWebService.SWWebParam param)
        {
            // Synchronous call. Faults surface as exceptions here.
            return base.Channel.SetQuoteDeletion(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetQuoteDeletion(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            // Must be matched by EndSetQuoteDeletion on the returned IAsyncResult.
            return base.Channel.BeginSetQuoteDeletion(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Quoter.QuoterWebService.SWWebParam EndSetQuoteDeletion(System.IAsyncResult result)
        {
            return base.Channel.EndSetQuoteDeletion(result);
        }

        private System.IAsyncResult OnBeginSetQuoteDeletion(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            // Slot 0 is the SWWebParam packed by SetQuoteDeletionAsync.
            Quoter.QuoterWebService.SWWebParam param = ((Quoter.QuoterWebService.SWWebParam)(inValues[0]));
            return this.BeginSetQuoteDeletion(param, callback, asyncState);
        }

        private object[] OnEndSetQuoteDeletion(System.IAsyncResult result)
        {
            // A fault thrown here is reported as e.Error on SetQuoteDeletionCompleted.
            Quoter.QuoterWebService.SWWebParam retVal = this.EndSetQuoteDeletion(result);
            return new object[] {
                    retVal};
        }

        private void OnSetQuoteDeletionCompleted(object state)
        {
            if ((this.SetQuoteDeletionCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetQuoteDeletionCompleted(this, new SetQuoteDeletionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SetQuoteDeletionAsync(Quoter.QuoterWebService.SWWebParam param)
        {
            this.SetQuoteDeletionAsync(param, null);
        }

        /// <summary>
        /// The result, or the error, arrives only through SetQuoteDeletionCompleted, so attach the
        /// handler before calling.
        /// </summary>
        public void SetQuoteDeletionAsync(Quoter.QuoterWebService.SWWebParam param, object userState)
        {
            if ((this.onBeginSetQuoteDeletionDelegate == null))
                this.onBeginSetQuoteDeletionDelegate = new BeginOperationDelegate(this.OnBeginSetQuoteDeletion);

            if ((this.onEndSetQuoteDeletionDelegate == null))
                this.onEndSetQuoteDeletionDelegate = new EndOperationDelegate(this.OnEndSetQuoteDeletion);

            if ((this.onSetQuoteDeletionCompletedDelegate == null))
                this.onSetQuoteDeletionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetQuoteDeletionCompleted);

            this.InvokeAsync(this.onBeginSetQuoteDeletionDelegate, new object[] {
                        param}, this.onEndSetQuoteDeletionDelegate, this.onSetQuoteDeletionCompletedDelegate, userState);
        }

        public Quoter.QuoterWebService.SWWebParam PublishQuoteForClient(Quoter.QuoterWebService.SWWebParam param)
        {
            // Synchronous call. Faults surface as exceptions here.
            return base.Channel.PublishQuoteForClient(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPublishQuoteForClient(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            // Must be matched by EndPublishQuoteForClient on the returned IAsyncResult.
            return base.Channel.BeginPublishQuoteForClient(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Quoter.QuoterWebService.SWWebParam EndPublishQuoteForClient(System.IAsyncResult result)
        {
            return base.Channel.EndPublishQuoteForClient(result);
        }
        private System.IAsyncResult OnBeginPublishQuoteForClient(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            // Slot 0 is the SWWebParam packed by PublishQuoteForClientAsync.
            Quoter.QuoterWebService.SWWebParam param = ((Quoter.QuoterWebService.SWWebParam)(inValues[0]));
            return this.BeginPublishQuoteForClient(param, callback, asyncState);
        }

        private object[] OnEndPublishQuoteForClient(System.IAsyncResult result)
        {
            // A fault thrown here is reported as e.Error on PublishQuoteForClientCompleted.
            Quoter.QuoterWebService.SWWebParam retVal = this.EndPublishQuoteForClient(result);
            return new object[] {
                    retVal};
        }

        private void OnPublishQuoteForClientCompleted(object state)
        {
            if ((this.PublishQuoteForClientCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.PublishQuoteForClientCompleted(this, new PublishQuoteForClientCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void PublishQuoteForClientAsync(Quoter.QuoterWebService.SWWebParam param)
        {
            this.PublishQuoteForClientAsync(param, null);
        }

        /// <summary>
        /// A distinct userState per call lets handlers tell overlapping PublishQuoteForClient
        /// requests apart.
        /// </summary>
        public void PublishQuoteForClientAsync(Quoter.QuoterWebService.SWWebParam param, object userState)
        {
            if ((this.onBeginPublishQuoteForClientDelegate == null))
                this.onBeginPublishQuoteForClientDelegate = new BeginOperationDelegate(this.OnBeginPublishQuoteForClient);

            if ((this.onEndPublishQuoteForClientDelegate == null))
                this.onEndPublishQuoteForClientDelegate = new EndOperationDelegate(this.OnEndPublishQuoteForClient);

            if ((this.onPublishQuoteForClientCompletedDelegate == null))
                this.onPublishQuoteForClientCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPublishQuoteForClientCompleted);

            this.InvokeAsync(this.onBeginPublishQuoteForClientDelegate, new object[] {
                        param}, this.onEndPublishQuoteForClientDelegate, this.onPublishQuoteForClientCompletedDelegate, userState);
        }

        public Quoter.QuoterWebService.SWWebParam SubscriptionURLUsed(Quoter.QuoterWebService.SWWebParam param)
        {
            // Synchronous call. Faults surface as exceptions here.
            return base.Channel.SubscriptionURLUsed(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSubscriptionURLUsed(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            // Must be matched by EndSubscriptionURLUsed on the returned IAsyncResult.
            return base.Channel.BeginSubscriptionURLUsed(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Quoter.QuoterWebService.SWWebParam EndSubscriptionURLUsed(System.IAsyncResult result)
        {
            return base.Channel.EndSubscriptionURLUsed(result);
        }

        private System.IAsyncResult OnBeginSubscriptionURLUsed(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            // Slot 0 is the SWWebParam packed by SubscriptionURLUsedAsync.
            Quoter.QuoterWebService.SWWebParam param = ((Quoter.QuoterWebService.SWWebParam)(inValues[0]));
            return this.BeginSubscriptionURLUsed(param, callback, asyncState);
        }

        private object[] OnEndSubscriptionURLUsed(System.IAsyncResult result)
        {
            // A fault thrown here is reported as e.Error on SubscriptionURLUsedCompleted.
            Quoter.QuoterWebService.SWWebParam retVal = this.EndSubscriptionURLUsed(result);
            return new object[] {
                    retVal};
        }

        private void OnSubscriptionURLUsedCompleted(object state)
        {
            if ((this.SubscriptionURLUsedCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SubscriptionURLUsedCompleted(this, new SubscriptionURLUsedCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SubscriptionURLUsedAsync(Quoter.QuoterWebService.SWWebParam param)
        {
            this.SubscriptionURLUsedAsync(param, null);
        }

        /// <summary>
        /// The delegates are cached per client instance, and the outcome is delivered only via
        /// SubscriptionURLUsedCompleted.
        /// </summary>
        public void SubscriptionURLUsedAsync(Quoter.QuoterWebService.SWWebParam param, object userState)
        {
            if ((this.onBeginSubscriptionURLUsedDelegate == null))
                this.onBeginSubscriptionURLUsedDelegate = new BeginOperationDelegate(this.OnBeginSubscriptionURLUsed);

            if ((this.onEndSubscriptionURLUsedDelegate == null))
                this.onEndSubscriptionURLUsedDelegate = new EndOperationDelegate(this.OnEndSubscriptionURLUsed);

            if ((this.onSubscriptionURLUsedCompletedDelegate == null))
                this.onSubscriptionURLUsedCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSubscriptionURLUsedCompleted);

            this.InvokeAsync(this.onBeginSubscriptionURLUsedDelegate, new object[] {
                        param}, this.onEndSubscriptionURLUsedDelegate, this.onSubscriptionURLUsedCompletedDelegate, userState);
        }

        public Quoter.QuoterWebService.SWWebParam AddProductSubscriptionCatalog(Quoter.QuoterWebService.SWWebParam param)
        {
            // Synchronous call. Faults surface as exceptions here.
            return base.Channel.AddProductSubscriptionCatalog(param);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAddProductSubscriptionCatalog(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState)
        {
            // Must be matched by EndAddProductSubscriptionCatalog on the returned IAsyncResult.
            return base.Channel.BeginAddProductSubscriptionCatalog(param, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Quoter.QuoterWebService.SWWebParam EndAddProductSubscriptionCatalog(System.IAsyncResult result)
        {
            return base.Channel.EndAddProductSubscriptionCatalog(result);
        }

        private System.IAsyncResult OnBeginAddProductSubscriptionCatalog(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            // Slot 0 is the SWWebParam packed by AddProductSubscriptionCatalogAsync.
            Quoter.QuoterWebService.SWWebParam param = ((Quoter.QuoterWebService.SWWebParam)(inValues[0]));
            return this.BeginAddProductSubscriptionCatalog(param, callback, asyncState);
        }

        private object[] OnEndAddProductSubscriptionCatalog(System.IAsyncResult result)
        {
            // A fault thrown here is reported as e.Error on
            // AddProductSubscriptionCatalogCompleted.
            Quoter.QuoterWebService.SWWebParam retVal = this.EndAddProductSubscriptionCatalog(result);
            return new object[] {
                    retVal};
        }

        private void OnAddProductSubscriptionCatalogCompleted(object state)
        {
            if ((this.AddProductSubscriptionCatalogCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.AddProductSubscriptionCatalogCompleted(this, new AddProductSubscriptionCatalogCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void AddProductSubscriptionCatalogAsync(Quoter.QuoterWebService.SWWebParam param)
        {
            this.AddProductSubscriptionCatalogAsync(param, null);
        }

        /// <summary>
        /// Returns immediately. Subscribe to AddProductSubscriptionCatalogCompleted first, or the
        /// result is dropped.
        /// </summary>
        public void AddProductSubscriptionCatalogAsync(Quoter.QuoterWebService.SWWebParam param, object userState)
        {
            if ((this.onBeginAddProductSubscriptionCatalogDelegate == null))
                this.onBeginAddProductSubscriptionCatalogDelegate = new BeginOperationDelegate(this.OnBeginAddProductSubscriptionCatalog);

            if ((this.onEndAddProductSubscriptionCatalogDelegate == null))
                this.onEndAddProductSubscriptionCatalogDelegate = new EndOperationDelegate(this.OnEndAddProductSubscriptionCatalog);

            if ((this.onAddProductSubscriptionCatalogCompletedDelegate == null))
                this.onAddProductSubscriptionCatalogCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddProductSubscriptionCatalogCompleted);

            this.InvokeAsync(this.onBeginAddProductSubscriptionCatalogDelegate, new object[] {
                        param}, this.onEndAddProductSubscriptionCatalogDelegate, this.onAddProductSubscriptionCatalogCompletedDelegate, userState);
        }

        public Quoter.QuoterWebService.SWWebParam GetProductSubscriptionCatalogs(Quoter.QuoterWebService.SWWebParam param)
        {
            // Blocks until the service replies. Faults and communication errors are thrown to the
            // caller.
            return base.Channel.GetProductSubscriptionCatalogs(param);
        }
    }
}
