namespace Quoter.QuoterWebService {
    using System;
    

    public partial class ServiceSoapClient : System.ServiceModel.ClientBase<ServiceSoap>, ServiceSoap {

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetProductSubscriptionCatalogs(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            // Reading base.Channel creates the underlying channel on first use. The IAsyncResult
            // returned here must go to EndGetProductSubscriptionCatalogs, because only that call
            // yields the reply.
            return base.Channel.BeginGetProductSubscriptionCatalogs(param, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndGetProductSubscriptionCatalogs(System.IAsyncResult result) {
            // Any service fault or communication failure is rethrown from here as an exception
            // instead of being returned as a value.
            return base.Channel.EndGetProductSubscriptionCatalogs(result);
        }
        
        private System.IAsyncResult OnBeginGetProductSubscriptionCatalogs(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // This index must match the array built in GetProductSubscriptionCatalogsAsync, where
            // param is the only element. A new parameter has to be added in both places, in the
            // same order.
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetProductSubscriptionCatalogs(param, callback, asyncState);
        }
        
        private object[] OnEndGetProductSubscriptionCatalogs(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetProductSubscriptionCatalogs(result);
            // This one-element array becomes e.Results for the completed event args, so the reply
            // must stay at index 0.
            return new object[] {
                    retVal};
        }
        
        private void OnGetProductSubscriptionCatalogsCompleted(object state) {
            // If no handler is attached, the reply and any error are dropped. e.Error is never
            // rethrown here, so a failed call goes unnoticed unless something subscribes.
            if ((this.GetProductSubscriptionCatalogsCompleted != null)) {
                // state is the completed args that ClientBase passes back to its own callback. The
                // cast holds only while this method is given to nothing but InvokeAsync.
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetProductSubscriptionCatalogsCompleted(this, new GetProductSubscriptionCatalogsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void GetProductSubscriptionCatalogsAsync(SWWebParam param) {
            // With a null userState, e.UserState is null in the completed handler. Overlapping
            // calls then cannot be told apart, so pass a distinct object when several may run at
            // once.
            this.GetProductSubscriptionCatalogsAsync(param, null);
        }
        
        /// <remarks/>
        public void GetProductSubscriptionCatalogsAsync(SWWebParam param, object userState) {
            // All three delegates are built on the first call and kept in fields, so later calls
            // reuse them instead of allocating new ones each time.
            if ((this.onBeginGetProductSubscriptionCatalogsDelegate == null)) {
                this.onBeginGetProductSubscriptionCatalogsDelegate = new BeginOperationDelegate(this.OnBeginGetProductSubscriptionCatalogs);
            }
            if ((this.onEndGetProductSubscriptionCatalogsDelegate == null)) {
                this.onEndGetProductSubscriptionCatalogsDelegate = new EndOperationDelegate(this.OnEndGetProductSubscriptionCatalogs);
            }
            if ((this.onGetProductSubscriptionCatalogsCompletedDelegate == null)) {
                this.onGetProductSubscriptionCatalogsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetProductSubscriptionCatalogsCompleted);
            }
            // InvokeAsync calls the begin delegate with this array, then the end delegate, then
            // posts the completed delegate with userState through the synchronization context
            // captured when the call starts. GetProductSubscriptionCatalogsCompleted handlers
            // therefore run on that context, such as the UI thread in a desktop app, rather than
            // on the I/O thread.
            base.InvokeAsync(this.onBeginGetProductSubscriptionCatalogsDelegate, new object[] {
                        param}, this.onEndGetProductSubscriptionCatalogsDelegate, this.onGetProductSubscriptionCatalogsCompletedDelegate, userState);
        }

        /// <remarks/>
        public SWWebParam RemoveSubscriptionCatalog(SWWebParam param) {
            // This blocks the calling thread until the service replies. Faults and communication
            // failures surface as exceptions.
            return base.Channel.RemoveSubscriptionCatalog(param);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRemoveSubscriptionCatalog(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRemoveSubscriptionCatalog(param, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndRemoveSubscriptionCatalog(System.IAsyncResult result) {
            return base.Channel.EndRemoveSubscriptionCatalog(result);
        }
        
        private System.IAsyncResult OnBeginRemoveSubscriptionCatalog(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Index 0 pairs with the single-element array built in RemoveSubscriptionCatalogAsync.
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginRemoveSubscriptionCatalog(param, callback, asyncState);
        }
        
        private object[] OnEndRemoveSubscriptionCatalog(System.IAsyncResult result) {
            SWWebParam retVal = this.EndRemoveSubscriptionCatalog(result);
            return new object[] {
                    retVal};
        }
        
        private void OnRemoveSubscriptionCatalogCompleted(object state) {
            // With no RemoveSubscriptionCatalogCompleted handler, the reply and any error are
            // discarded.
            if ((this.RemoveSubscriptionCatalogCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.RemoveSubscriptionCatalogCompleted(this, new RemoveSubscriptionCatalogCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void RemoveSubscriptionCatalogAsync(SWWebParam param) {
            this.RemoveSubscriptionCatalogAsync(param, null);
        }
        
        /// <remarks/>
        public void RemoveSubscriptionCatalogAsync(SWWebParam param, object userState) {
            // RemoveSubscriptionCatalog and RemoveSubscriptionToCatalog are separate service
            // operations with their own cached delegates and completed events. A handler on one
            // never sees replies from the other.
            if ((this.onBeginRemoveSubscriptionCatalogDelegate == null)) {
                this.onBeginRemoveSubscriptionCatalogDelegate = new BeginOperationDelegate(this.OnBeginRemoveSubscriptionCatalog);
            }
            if ((this.onEndRemoveSubscriptionCatalogDelegate == null)) {
                this.onEndRemoveSubscriptionCatalogDelegate = new EndOperationDelegate(this.OnEndRemoveSubscriptionCatalog);
            }
            if ((this.onRemoveSubscriptionCatalogCompletedDelegate == null)) {
                this.onRemoveSubscriptionCatalogCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRemoveSubscriptionCatalogCompleted);
            }
            base.InvokeAsync(this.onBeginRemoveSubscriptionCatalogDelegate, new object[] {
                        param}, this.onEndRemoveSubscriptionCatalogDelegate, this.onRemoveSubscriptionCatalogCompletedDelegate, userState);
        }

        /// <remarks/>
        public SWWebParam SubscribeToCatalog(SWWebParam param) {
            return base.Channel.SubscribeToCatalog(param);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSubscribeToCatalog(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSubscribeToCatalog(param, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndSubscribeToCatalog(System.IAsyncResult result) {
            return base.Channel.EndSubscribeToCatalog(result);
        }
        
        private System.IAsyncResult OnBeginSubscribeToCatalog(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Index 0 pairs with the single-element array built in SubscribeToCatalogAsync.
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginSubscribeToCatalog(param, callback, asyncState);
        }
        
        private object[] OnEndSubscribeToCatalog(System.IAsyncResult result) {
            SWWebParam retVal = this.EndSubscribeToCatalog(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSubscribeToCatalogCompleted(object state) {
            // With no SubscribeToCatalogCompleted handler, the reply and any error are discarded.
            if ((this.SubscribeToCatalogCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.SubscribeToCatalogCompleted(this, new SubscribeToCatalogCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void SubscribeToCatalogAsync(SWWebParam param) {
            this.SubscribeToCatalogAsync(param, null);
        }
        
        /// <remarks/>
        public void SubscribeToCatalogAsync(SWWebParam param, object userState) {
            // This follows the same lazy caching and InvokeAsync dispatch as
            // GetProductSubscriptionCatalogsAsync, so the completed event is raised on the
            // caller's captured context.
            if ((this.onBeginSubscribeToCatalogDelegate == null)) {
                this.onBeginSubscribeToCatalogDelegate = new BeginOperationDelegate(this.OnBeginSubscribeToCatalog);
            }
            if ((this.onEndSubscribeToCatalogDelegate == null)) {
                this.onEndSubscribeToCatalogDelegate = new EndOperationDelegate(this.OnEndSubscribeToCatalog);
            }
            if ((this.onSubscribeToCatalogCompletedDelegate == null)) {
                this.onSubscribeToCatalogCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSubscribeToCatalogCompleted);
            }
            base.InvokeAsync(this.onBeginSubscribeToCatalogDelegate, new object[] {
                        param}, this.onEndSubscribeToCatalogDelegate, this.onSubscribeToCatalogCompletedDelegate, userState);
        }

        /// <remarks/>
        public SWWebParam RemoveSubscriptionToCatalog(SWWebParam param) {
            // The only difference from RemoveSubscriptionCatalog is "To", yet each name reaches
            // its own service operation, so confirm which one a caller needs.
            return base.Channel.RemoveSubscriptionToCatalog(param);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRemoveSubscriptionToCatalog(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRemoveSubscriptionToCatalog(param, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndRemoveSubscriptionToCatalog(System.IAsyncResult result) {
            return base.Channel.EndRemoveSubscriptionToCatalog(result);
        }
        
        private System.IAsyncResult OnBeginRemoveSubscriptionToCatalog(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Index 0 pairs with the single-element array built in
            // RemoveSubscriptionToCatalogAsync.
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginRemoveSubscriptionToCatalog(param, callback, asyncState);
        }
        
        private object[] OnEndRemoveSubscriptionToCatalog(System.IAsyncResult result) {
            SWWebParam retVal = this.EndRemoveSubscriptionToCatalog(result);
            return new object[] {
                    retVal};
        }
        
        private void OnRemoveSubscriptionToCatalogCompleted(object state) {
            // With no RemoveSubscriptionToCatalogCompleted handler, the reply and any error are
            // discarded.
            if ((this.RemoveSubscriptionToCatalogCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.RemoveSubscriptionToCatalogCompleted(this, new RemoveSubscriptionToCatalogCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void RemoveSubscriptionToCatalogAsync(SWWebParam param) {
            this.RemoveSubscriptionToCatalogAsync(param, null);
        }
        
        /// <remarks/>
        public void RemoveSubscriptionToCatalogAsync(SWWebParam param, object userState) {
            if ((this.onBeginRemoveSubscriptionToCatalogDelegate == null)) {
                this.onBeginRemoveSubscriptionToCatalogDelegate = new BeginOperationDelegate(this.OnBeginRemoveSubscriptionToCatalog);
            }
            if ((this.onEndRemoveSubscriptionToCatalogDelegate == null)) {
                this.onEndRemoveSubscriptionToCatalogDelegate = new EndOperationDelegate(this.OnEndRemoveSubscriptionToCatalog);
            }
            if ((this.onRemoveSubscriptionToCatalogCompletedDelegate == null)) {
                this.onRemoveSubscriptionToCatalogCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRemoveSubscriptionToCatalogCompleted);
            }
            base.InvokeAsync(this.onBeginRemoveSubscriptionToCatalogDelegate, new object[] {
                        param}, this.onEndRemoveSubscriptionToCatalogDelegate, this.onRemoveSubscriptionToCatalogCompletedDelegate, userState);
        }

        /// <remarks/>
        public SWWebParam GetSubscriptions(SWWebParam param) {
            return base.Channel.GetSubscriptions(param);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetSubscriptions(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetSubscriptions(param, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndGetSubscriptions(System.IAsyncResult result) {
            return base.Channel.EndGetSubscriptions(result);
        }
        
        private System.IAsyncResult OnBeginGetSubscriptions(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Index 0 pairs with the single-element array built in GetSubscriptionsAsync.
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginGetSubscriptions(param, callback, asyncState);
        }
        
        private object[] OnEndGetSubscriptions(System.IAsyncResult result) {
            SWWebParam retVal = this.EndGetSubscriptions(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetSubscriptionsCompleted(object state) {
            // With no GetSubscriptionsCompleted handler, the reply and any error are discarded.
            if ((this.GetSubscriptionsCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetSubscriptionsCompleted(this, new GetSubscriptionsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void GetSubscriptionsAsync(SWWebParam param) {
            this.GetSubscriptionsAsync(param, null);
        }
        
        /// <remarks/>
        public void GetSubscriptionsAsync(SWWebParam param, object userState) {
            if ((this.onBeginGetSubscriptionsDelegate == null)) {
                this.onBeginGetSubscriptionsDelegate = new BeginOperationDelegate(this.OnBeginGetSubscriptions);
            }
            if ((this.onEndGetSubscriptionsDelegate == null)) {
                this.onEndGetSubscriptionsDelegate = new EndOperationDelegate(this.OnEndGetSubscriptions);
            }
            if ((this.onGetSubscriptionsCompletedDelegate == null)) {
                this.onGetSubscriptionsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetSubscriptionsCompleted);
            }
            base.InvokeAsync(this.onBeginGetSubscriptionsDelegate, new object[] {
                        param}, this.onEndGetSubscriptionsDelegate, this.onGetSubscriptionsCompletedDelegate, userState);
        }

        /// <remarks/>
        public SWWebParam PublishCatalog(SWWebParam param) {
            return base.Channel.PublishCatalog(param);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPublishCatalog(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginPublishCatalog(param, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndPublishCatalog(System.IAsyncResult result) {
            return base.Channel.EndPublishCatalog(result);
        }
        
        private System.IAsyncResult OnBeginPublishCatalog(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Index 0 pairs with the single-element array built in PublishCatalogAsync.
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginPublishCatalog(param, callback, asyncState);
        }
        
        private object[] OnEndPublishCatalog(System.IAsyncResult result) {
            SWWebParam retVal = this.EndPublishCatalog(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPublishCatalogCompleted(object state) {
            // With no PublishCatalogCompleted handler, the reply and any error are discarded.
            if ((this.PublishCatalogCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.PublishCatalogCompleted(this, new PublishCatalogCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void PublishCatalogAsync(SWWebParam param) {
            this.PublishCatalogAsync(param, null);
        }
        
        /// <remarks/>
        public void PublishCatalogAsync(SWWebParam param, object userState) {
            if ((this.onBeginPublishCatalogDelegate == null)) {
                this.onBeginPublishCatalogDelegate = new BeginOperationDelegate(this.OnBeginPublishCatalog);
            }
            if ((this.onEndPublishCatalogDelegate == null)) {
                this.onEndPublishCatalogDelegate = new EndOperationDelegate(this.OnEndPublishCatalog);
            }
            if ((this.onPublishCatalogCompletedDelegate == null)) {
                this.onPublishCatalogCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPublishCatalogCompleted);
            }
            base.InvokeAsync(this.onBeginPublishCatalogDelegate, new object[] {
                        param}, this.onEndPublishCatalogDelegate, this.onPublishCatalogCompletedDelegate, userState);
        }

        /// <remarks/>
        public SWWebParam CheckForSubscriptionUpdates(SWWebParam param) {
            // Called from a UI thread, this blocks that thread until the reply arrives.
            // CheckForSubscriptionUpdatesAsync returns at once and reports through
            // CheckForSubscriptionUpdatesCompleted instead.
            return base.Channel.CheckForSubscriptionUpdates(param);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCheckForSubscriptionUpdates(SWWebParam param, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCheckForSubscriptionUpdates(param, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SWWebParam EndCheckForSubscriptionUpdates(System.IAsyncResult result) {
            return base.Channel.EndCheckForSubscriptionUpdates(result);
        }
        
        private System.IAsyncResult OnBeginCheckForSubscriptionUpdates(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Index 0 pairs with the single-element array built in
            // CheckForSubscriptionUpdatesAsync.
            SWWebParam param = ((SWWebParam)(inValues[0]));
            return this.BeginCheckForSubscriptionUpdates(param, callback, asyncState);
        }
        
        private object[] OnEndCheckForSubscriptionUpdates(System.IAsyncResult result) {
            SWWebParam retVal = this.EndCheckForSubscriptionUpdates(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCheckForSubscriptionUpdatesCompleted(object state) {
            // With no CheckForSubscriptionUpdatesCompleted handler, the reply and any error are
            // discarded.
            if ((this.CheckForSubscriptionUpdatesCompleted != null)) {
                System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.CheckForSubscriptionUpdatesCompleted(this, new CheckForSubscriptionUpdatesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void CheckForSubscriptionUpdatesAsync(SWWebParam param) {
            this.CheckForSubscriptionUpdatesAsync(param, null);
        }
        
        /// <remarks/>
        public void CheckForSubscriptionUpdatesAsync(SWWebParam param, object userState) {
            if ((this.onBeginCheckForSubscriptionUpdatesDelegate == null)) {
                this.onBeginCheckForSubscriptionUpdatesDelegate = new BeginOperationDelegate(this.OnBeginCheckForSubscriptionUpdates);
            }
            if ((this.onEndCheckForSubscriptionUpdatesDelegate == null)) {
                this.onEndCheckForSubscriptionUpdatesDelegate = new EndOperationDelegate(this.OnEndCheckForSubscriptionUpdates);
            }
            if ((this.onCheckForSubscriptionUpdatesCompletedDelegate == null)) {
                this.onCheckForSubscriptionUpdatesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCheckForSubscriptionUpdatesCompleted);
            }
            // The userState given here comes back unchanged as e.UserState in the completed
            // handler.
            base.InvokeAsync(this.onBeginCheckForSubscriptionUpdatesDelegate, new object[] {
                        param}, this.onEndCheckForSubscriptionUpdatesDelegate, this.onCheckForSubscriptionUpdatesCompletedDelegate, userState);
        }
    }
}
