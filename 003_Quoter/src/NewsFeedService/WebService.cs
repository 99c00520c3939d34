using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Quoter.NewsFeedService {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.ServiceContractAttribute(Namespace="Quoter", ConfigurationName="NewsFeedService.NewsFeedSoap")]
    public interface NewsFeedSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="Quoter/AddNewsItem", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Quoter.NewsFeedService.DataChangingNewsFeedItem))]
        string AddNewsItem(string sCompanyUniqueID, string sUserEmail, string sItemType, string sContent, int iPrimaryDataID, bool bPrivate, int iOriginalUser);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="Quoter/AddNewsItem", ReplyAction="*")]
        System.IAsyncResult BeginAddNewsItem(string sCompanyUniqueID, string sUserEmail, string sItemType, string sContent, int iPrimaryDataID, bool bPrivate, int iOriginalUser, System.AsyncCallback callback, object asyncState);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Quoter.NewsFeedService.DataChangingNewsFeedItem))]
        string EndAddNewsItem(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="Quoter/GetNewsItems", ReplyAction="*")]
        Quoter.NewsFeedService.NewsFeedList GetNewsItems(string sCompanyUniqueID, int iUserID, System.DateTime dtFrom, System.DateTime dtTo, int iLimit);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="Quoter/GetNewsItems", ReplyAction="*")]
        System.IAsyncResult BeginGetNewsItems(string sCompanyUniqueID, int iUserID, System.DateTime dtFrom, System.DateTime dtTo, int iLimit, System.AsyncCallback callback, object asyncState);
        
        Quoter.NewsFeedService.NewsFeedList EndGetNewsItems(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="Quoter/GetNewFeedTypes", ReplyAction="*")]
        Quoter.NewsFeedService.NewsFeedType[] GetNewFeedTypes(string sCompanyUniqueID);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="Quoter/GetNewFeedTypes", ReplyAction="*")]
        System.IAsyncResult BeginGetNewFeedTypes(string sCompanyUniqueID, System.AsyncCallback callback, object asyncState);
        
        Quoter.NewsFeedService.NewsFeedType[] EndGetNewFeedTypes(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="Quoter/LikeItem", ReplyAction="*")]
        bool LikeItem(string sCompanyUniqueID, int iItemID, int iUserID, bool bLike);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="Quoter/LikeItem", ReplyAction="*")]
        System.IAsyncResult BeginLikeItem(string sCompanyUniqueID, int iItemID, int iUserID, bool bLike, System.AsyncCallback callback, object asyncState);
        
        bool EndLikeItem(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="Quoter/GetUsersWhoLike", ReplyAction="*")]
        string GetUsersWhoLike(string sCompanyUniqueID, int iItemID);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="Quoter/GetUsersWhoLike", ReplyAction="*")]
        System.IAsyncResult BeginGetUsersWhoLike(string sCompanyUniqueID, int iItemID, System.AsyncCallback callback, object asyncState);
        
        string EndGetUsersWhoLike(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="Quoter/CommentOnItem", ReplyAction="*")]
        int CommentOnItem(string sCompanyUniqueID, int iItemID, int iUserID, string sComment);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="Quoter/CommentOnItem", ReplyAction="*")]
        System.IAsyncResult BeginCommentOnItem(string sCompanyUniqueID, int iItemID, int iUserID, string sComment, System.AsyncCallback callback, object asyncState);
        
        int EndCommentOnItem(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="Quoter/RemoveComment", ReplyAction="*")]
        bool RemoveComment(string sCompanyUniqueID, int iCommentID, int iItemID, int iUserID);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="Quoter/RemoveComment", ReplyAction="*")]
        System.IAsyncResult BeginRemoveComment(string sCompanyUniqueID, int iCommentID, int iItemID, int iUserID, System.AsyncCallback callback, object asyncState);
        
        bool EndRemoveComment(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="Quoter/HideNewsItem", ReplyAction="*")]
        bool HideNewsItem(string sCompanyUniqueID, int iItemID, int iUserID, bool bHide);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="Quoter/HideNewsItem", ReplyAction="*")]
        System.IAsyncResult BeginHideNewsItem(string sCompanyUniqueID, int iItemID, int iUserID, bool bHide, System.AsyncCallback callback, object asyncState);
        
        bool EndHideNewsItem(System.IAsyncResult result);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DataChangingNewsFeedItem))]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class NewsFeedItem : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int iIDField;
        
        private string sCompanyUniqueIDField;
        
        private string sItemTypeField;
        
        private System.DateTime dtDateField;
        
        private string sAuthorNameField;
        
        private string sContentField;
        
        private bool bLikedField;
        
        private bool bCanLikeField;
        
        private int iAuthorIDField;
        
        private int iCommentCountField;
        
        private bool bPrivateField;
        
        private bool bHiddenField;
        
        private int iOriginalUserField;
        
        private string sOriginalUserNameField;
        
        private int iPrimaryDataIDField;
        
        private int nLikesField;
        
        private string sAuthorEmailField;
        
        private string sOriginalUserEmailField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public int iID {
            get {
                return this.iIDField;
            }
            set {
                this.iIDField = value;
                this.RaisePropertyChanged("iID");
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public string sCompanyUniqueID {
            get {
                return this.sCompanyUniqueIDField;
            }
            set {
                this.sCompanyUniqueIDField = value;
                this.RaisePropertyChanged("sCompanyUniqueID");
            }
        }
        
        [System.ComponentModel.DisplayNameAttribute("Type")]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=2)]
        public string sItemType {
            get {
                return this.sItemTypeField;
            }
            set {
                this.sItemTypeField = value;
                this.RaisePropertyChanged("sItemType");
            }
        }
        
        [System.ComponentModel.DisplayNameAttribute("Date")]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=3)]
        public System.DateTime dtDate {
            get {
                return this.dtDateField;
            }
            set {
                this.dtDateField = value;
                this.RaisePropertyChanged("dtDate");
            }
        }
        
        [System.ComponentModel.DisplayNameAttribute("Name")]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=4)]
        public string sAuthorName {
            get {
                return this.sAuthorNameField;
            }
            set {
                this.sAuthorNameField = value;
                this.RaisePropertyChanged("sAuthorName");
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=5)]
        public string sContent {
            get {
                return this.sContentField;
            }
            set {
                this.sContentField = value;
                this.RaisePropertyChanged("sContent");
            }
        }
        
        [System.ComponentModel.DisplayNameAttribute("Like")]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=6)]
        public bool bLiked {
            get {
                return this.bLikedField;
            }
            set {
                this.bLikedField = value;
                this.RaisePropertyChanged("bLiked");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=17)]
        public bool bCanLike {
            get {
                return this.bCanLikeField;
            }
            set {
                this.bCanLikeField = value;
                this.RaisePropertyChanged("bCanLike");
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=7)]
        public int iAuthorID {
            get {
                return this.iAuthorIDField;
            }
            set {
                this.iAuthorIDField = value;
                this.RaisePropertyChanged("iAuthorID");
            }
        }
        
        [System.ComponentModel.DisplayNameAttribute("Comments")]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=8)]
        public int iCommentCount {
            get {
                return this.iCommentCountField;
            }
            set {
                this.iCommentCountField = value;
                this.RaisePropertyChanged("iCommentCount");
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=9)]
        public bool bPrivate {
            get {
                return this.bPrivateField;
            }
            set {
                this.bPrivateField = value;
                this.RaisePropertyChanged("bPrivate");
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=10)]
        public bool bHidden {
            get {
                return this.bHiddenField;
            }
            set {
                this.bHiddenField = value;
                this.RaisePropertyChanged("bHidden");
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=11)]
        public int iOriginalUser {
            get {
                return this.iOriginalUserField;
            }
            set {
                this.iOriginalUserField = value;
                this.RaisePropertyChanged("iOriginalUser");
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=12)]
        public string sOriginalUserName {
            get {
                return this.sOriginalUserNameField;
            }
            set {
                this.sOriginalUserNameField = value;
                this.RaisePropertyChanged("sOriginalUserName");
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=13)]
        public int iPrimaryDataID {
            get {
                return this.iPrimaryDataIDField;
            }
            set {
                this.iPrimaryDataIDField = value;
                this.RaisePropertyChanged("iPrimaryDataID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=14)]
        public int nLikes {
            get {
                return this.nLikesField;
            }
            set {
                this.nLikesField = value;
                this.RaisePropertyChanged("nLikes");
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=15)]
        public string sAuthorEmail {
            get {
                return this.sAuthorEmailField;
            }
            set {
                this.sAuthorEmailField = value;
                this.RaisePropertyChanged("sAuthorEmail");
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=16)]
        public string sOriginalUserEmail {
            get {
                return this.sOriginalUserEmailField;
            }
            set {
                this.sOriginalUserEmailField = value;
                this.RaisePropertyChanged("sOriginalUserEmail");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class DataChangingNewsFeedItem : NewsFeedItem {
        
        private string sPropertyField;
        
        private string sPropertyDescriptionField;
        
        private string sOldValueField;
        
        private string sOldValueDescriptionField;
        
        private string sNewValueField;
        
        private string sNewValueDescriptionField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public string sProperty {
            get {
                return this.sPropertyField;
            }
            set {
                this.sPropertyField = value;
                this.RaisePropertyChanged("sProperty");
            }
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public string sPropertyDescription {
            get {
                return this.sPropertyDescriptionField;
            }
            set {
                this.sPropertyDescriptionField = value;
                this.RaisePropertyChanged("sPropertyDescription");
            }
        }
        
        [System.ComponentModel.DisplayNameAttribute("Old Value")]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=2)]
        public string sOldValue {
            get {
                return this.sOldValueField;
            }
            set {
                this.sOldValueField = value;
                this.RaisePropertyChanged("sOldValue");
            }
        }
        
        [System.ComponentModel.DisplayNameAttribute("Old Value")]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=3)]
        public string sOldValueDescription {
            get {
                return this.sOldValueDescriptionField;
            }
            set {
                this.sOldValueDescriptionField = value;
                this.RaisePropertyChanged("sOldValueDescription");
            }
        }
        
        [System.ComponentModel.DisplayNameAttribute("New Value")]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=4)]
        public string sNewValue {
            get {
                return this.sNewValueField;
            }
            set {
                this.sNewValueField = value;
                this.RaisePropertyChanged("sNewValue");
            }
        }
        
        [System.ComponentModel.DisplayNameAttribute("New Value")]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=5)]
        public string sNewValueDescription {
            get {
                return this.sNewValueDescriptionField;
            }
            set {
                this.sNewValueDescriptionField = value;
                this.RaisePropertyChanged("sNewValueDescription");
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface NewsFeedSoapChannel : NewsFeedSoap, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class AddNewsItemCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AddNewsItemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetNewsItemsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetNewsItemsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Quoter.NewsFeedService.NewsFeedList Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((Quoter.NewsFeedService.NewsFeedList)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetNewFeedTypesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetNewFeedTypesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Quoter.NewsFeedService.NewsFeedType[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((Quoter.NewsFeedService.NewsFeedType[])(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class LikeItemCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LikeItemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetUsersWhoLikeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetUsersWhoLikeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class CommentOnItemCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal CommentOnItemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class RemoveCommentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal RemoveCommentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class HideNewsItemCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal HideNewsItemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class NewsFeedSoapClient : System.ServiceModel.ClientBase<Quoter.NewsFeedService.NewsFeedSoap>, Quoter.NewsFeedService.NewsFeedSoap {
        
        private BeginOperationDelegate onBeginAddNewsItemDelegate;
        
        private EndOperationDelegate onEndAddNewsItemDelegate;
        
        private System.Threading.SendOrPostCallback onAddNewsItemCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetNewsItemsDelegate;
        
        private EndOperationDelegate onEndGetNewsItemsDelegate;
        
        private System.Threading.SendOrPostCallback onGetNewsItemsCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetNewFeedTypesDelegate;
        
        private EndOperationDelegate onEndGetNewFeedTypesDelegate;
        
        private System.Threading.SendOrPostCallback onGetNewFeedTypesCompletedDelegate;
        
        private BeginOperationDelegate onBeginLikeItemDelegate;
        
        private EndOperationDelegate onEndLikeItemDelegate;
        
        private System.Threading.SendOrPostCallback onLikeItemCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetUsersWhoLikeDelegate;
        
        private EndOperationDelegate onEndGetUsersWhoLikeDelegate;
        
        private System.Threading.SendOrPostCallback onGetUsersWhoLikeCompletedDelegate;
        
        private BeginOperationDelegate onBeginCommentOnItemDelegate;
        
        private EndOperationDelegate onEndCommentOnItemDelegate;
        
        private System.Threading.SendOrPostCallback onCommentOnItemCompletedDelegate;
        
        private BeginOperationDelegate onBeginRemoveCommentDelegate;
        
        private EndOperationDelegate onEndRemoveCommentDelegate;
        
        private System.Threading.SendOrPostCallback onRemoveCommentCompletedDelegate;
        
        private BeginOperationDelegate onBeginHideNewsItemDelegate;
        
        private EndOperationDelegate onEndHideNewsItemDelegate;
        
        private System.Threading.SendOrPostCallback onHideNewsItemCompletedDelegate;
        
        public NewsFeedSoapClient() : 
                base(NewsFeedSoapClient.GetDefaultBinding(), NewsFeedSoapClient.GetDefaultEndpointAddress()) {
        }
        
        public NewsFeedSoapClient(string endpointConfigurationName) : 
                base(NewsFeedSoapClient.GetBindingForEndpoint(endpointConfigurationName), NewsFeedSoapClient.GetEndpointAddress(endpointConfigurationName)) {
        }
        
        public NewsFeedSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(NewsFeedSoapClient.GetBindingForEndpoint(endpointConfigurationName), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        public NewsFeedSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(NewsFeedSoapClient.GetBindingForEndpoint(endpointConfigurationName), remoteAddress) {
        }
        
        public NewsFeedSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return new System.ServiceModel.BasicHttpBinding();
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return new System.ServiceModel.EndpointAddress("http://localhost:2575/newsfeed.asmx");
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(string endpointConfigurationName) {
            if (string.IsNullOrEmpty(endpointConfigurationName)) {
                return NewsFeedSoapClient.GetDefaultBinding();
            }
            return new System.ServiceModel.BasicHttpBinding();
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(string endpointConfigurationName) {
            return NewsFeedSoapClient.GetDefaultEndpointAddress();
        }

        public event System.EventHandler<AddNewsItemCompletedEventArgs> AddNewsItemCompleted;
        
        public event System.EventHandler<GetNewsItemsCompletedEventArgs> GetNewsItemsCompleted;
        
        public event System.EventHandler<GetNewFeedTypesCompletedEventArgs> GetNewFeedTypesCompleted;
        
        public event System.EventHandler<LikeItemCompletedEventArgs> LikeItemCompleted;
        
        public event System.EventHandler<GetUsersWhoLikeCompletedEventArgs> GetUsersWhoLikeCompleted;
        
        public event System.EventHandler<CommentOnItemCompletedEventArgs> CommentOnItemCompleted;
        
        public event System.EventHandler<RemoveCommentCompletedEventArgs> RemoveCommentCompleted;
        
        public event System.EventHandler<HideNewsItemCompletedEventArgs> HideNewsItemCompleted;
        
        public string AddNewsItem(string sCompanyUniqueID, string sUserEmail, string sItemType, string sContent, int iPrimaryDataID, bool bPrivate, int iOriginalUser) {
            return base.Channel.AddNewsItem(sCompanyUniqueID, sUserEmail, sItemType, sContent, iPrimaryDataID, bPrivate, iOriginalUser);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAddNewsItem(string sCompanyUniqueID, string sUserEmail, string sItemType, string sContent, int iPrimaryDataID, bool bPrivate, int iOriginalUser, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddNewsItem(sCompanyUniqueID, sUserEmail, sItemType, sContent, iPrimaryDataID, bPrivate, iOriginalUser, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string EndAddNewsItem(System.IAsyncResult result) {
            return base.Channel.EndAddNewsItem(result);
        }
        
        private System.IAsyncResult OnBeginAddNewsItem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sCompanyUniqueID = ((string)(inValues[0]));
            string sUserEmail = ((string)(inValues[1]));
            string sItemType = ((string)(inValues[2]));
            string sContent = ((string)(inValues[3]));
            int iPrimaryDataID = ((int)(inValues[4]));
            bool bPrivate = ((bool)(inValues[5]));
            int iOriginalUser = ((int)(inValues[6]));
            return this.BeginAddNewsItem(sCompanyUniqueID, sUserEmail, sItemType, sContent, iPrimaryDataID, bPrivate, iOriginalUser, callback, asyncState);
        }
        
        private object[] OnEndAddNewsItem(System.IAsyncResult result) {
            string retVal = this.EndAddNewsItem(result);
            return new object[] {
                    retVal};
        }
        
        private void OnAddNewsItemCompleted(object state) {
            if ((this.AddNewsItemCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.AddNewsItemCompleted(this, new AddNewsItemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void AddNewsItemAsync(string sCompanyUniqueID, string sUserEmail, string sItemType, string sContent, int iPrimaryDataID, bool bPrivate, int iOriginalUser) {
            this.AddNewsItemAsync(sCompanyUniqueID, sUserEmail, sItemType, sContent, iPrimaryDataID, bPrivate, iOriginalUser, null);
        }
        
        public void AddNewsItemAsync(string sCompanyUniqueID, string sUserEmail, string sItemType, string sContent, int iPrimaryDataID, bool bPrivate, int iOriginalUser, object userState) {
            if ((this.onBeginAddNewsItemDelegate == null)) {
                this.onBeginAddNewsItemDelegate = new BeginOperationDelegate(this.OnBeginAddNewsItem);
            }
            if ((this.onEndAddNewsItemDelegate == null)) {
                this.onEndAddNewsItemDelegate = new EndOperationDelegate(this.OnEndAddNewsItem);
            }
            if ((this.onAddNewsItemCompletedDelegate == null)) {
                this.onAddNewsItemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddNewsItemCompleted);
            }
            base.InvokeAsync(this.onBeginAddNewsItemDelegate, new object[] {
                        sCompanyUniqueID,
                        sUserEmail,
                        sItemType,
                        sContent,
                        iPrimaryDataID,
                        bPrivate,
                        iOriginalUser}, this.onEndAddNewsItemDelegate, this.onAddNewsItemCompletedDelegate, userState);
        }

        public Quoter.NewsFeedService.NewsFeedList GetNewsItems(string sCompanyUniqueID, int iUserID, System.DateTime dtFrom, System.DateTime dtTo, int iLimit) {
            return base.Channel.GetNewsItems(sCompanyUniqueID, iUserID, dtFrom, dtTo, iLimit);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetNewsItems(string sCompanyUniqueID, int iUserID, System.DateTime dtFrom, System.DateTime dtTo, int iLimit, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetNewsItems(sCompanyUniqueID, iUserID, dtFrom, dtTo, iLimit, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Quoter.NewsFeedService.NewsFeedList EndGetNewsItems(System.IAsyncResult result) {
            return base.Channel.EndGetNewsItems(result);
        }
        
        private System.IAsyncResult OnBeginGetNewsItems(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sCompanyUniqueID = ((string)(inValues[0]));
            int iUserID = ((int)(inValues[1]));
            System.DateTime dtFrom = ((System.DateTime)(inValues[2]));
            System.DateTime dtTo = ((System.DateTime)(inValues[3]));
            int iLimit = ((int)(inValues[4]));
            return this.BeginGetNewsItems(sCompanyUniqueID, iUserID, dtFrom, dtTo, iLimit, callback, asyncState);
        }
        
        private object[] OnEndGetNewsItems(System.IAsyncResult result) {
            Quoter.NewsFeedService.NewsFeedList retVal = this.EndGetNewsItems(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetNewsItemsCompleted(object state) {
            if ((this.GetNewsItemsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetNewsItemsCompleted(this, new GetNewsItemsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetNewsItemsAsync(string sCompanyUniqueID, int iUserID, System.DateTime dtFrom, System.DateTime dtTo, int iLimit) {
            this.GetNewsItemsAsync(sCompanyUniqueID, iUserID, dtFrom, dtTo, iLimit, null);
        }
        
        public void GetNewsItemsAsync(string sCompanyUniqueID, int iUserID, System.DateTime dtFrom, System.DateTime dtTo, int iLimit, object userState) {
            if ((this.onBeginGetNewsItemsDelegate == null)) {
                this.onBeginGetNewsItemsDelegate = new BeginOperationDelegate(this.OnBeginGetNewsItems);
            }
            if ((this.onEndGetNewsItemsDelegate == null)) {
                this.onEndGetNewsItemsDelegate = new EndOperationDelegate(this.OnEndGetNewsItems);
            }
            if ((this.onGetNewsItemsCompletedDelegate == null)) {
                this.onGetNewsItemsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetNewsItemsCompleted);
            }
            base.InvokeAsync(this.onBeginGetNewsItemsDelegate, new object[] {
                        sCompanyUniqueID,
                        iUserID,
                        dtFrom,
                        dtTo,
                        iLimit}, this.onEndGetNewsItemsDelegate, this.onGetNewsItemsCompletedDelegate, userState);
        }
        
        public Quoter.NewsFeedService.NewsFeedType[] GetNewFeedTypes(string sCompanyUniqueID) {
            return base.Channel.GetNewFeedTypes(sCompanyUniqueID);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetNewFeedTypes(string sCompanyUniqueID, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetNewFeedTypes(sCompanyUniqueID, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Quoter.NewsFeedService.NewsFeedType[] EndGetNewFeedTypes(System.IAsyncResult result) {
            return base.Channel.EndGetNewFeedTypes(result);
        }
        
        private System.IAsyncResult OnBeginGetNewFeedTypes(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sCompanyUniqueID = ((string)(inValues[0]));
            return this.BeginGetNewFeedTypes(sCompanyUniqueID, callback, asyncState);
        }
        
        private object[] OnEndGetNewFeedTypes(System.IAsyncResult result) {
            Quoter.NewsFeedService.NewsFeedType[] retVal = this.EndGetNewFeedTypes(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetNewFeedTypesCompleted(object state) {
            if ((this.GetNewFeedTypesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetNewFeedTypesCompleted(this, new GetNewFeedTypesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetNewFeedTypesAsync(string sCompanyUniqueID) {
            this.GetNewFeedTypesAsync(sCompanyUniqueID, null);
        }
        
        public void GetNewFeedTypesAsync(string sCompanyUniqueID, object userState) {
            if ((this.onBeginGetNewFeedTypesDelegate == null)) {
                this.onBeginGetNewFeedTypesDelegate = new BeginOperationDelegate(this.OnBeginGetNewFeedTypes);
            }
            if ((this.onEndGetNewFeedTypesDelegate == null)) {
                this.onEndGetNewFeedTypesDelegate = new EndOperationDelegate(this.OnEndGetNewFeedTypes);
            }
            if ((this.onGetNewFeedTypesCompletedDelegate == null)) {
                this.onGetNewFeedTypesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetNewFeedTypesCompleted);
            }
            base.InvokeAsync(this.onBeginGetNewFeedTypesDelegate, new object[] {
                        sCompanyUniqueID}, this.onEndGetNewFeedTypesDelegate, this.onGetNewFeedTypesCompletedDelegate, userState);
        }
        
        public bool LikeItem(string sCompanyUniqueID, int iItemID, int iUserID, bool bLike) {
            return base.Channel.LikeItem(sCompanyUniqueID, iItemID, iUserID, bLike);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginLikeItem(string sCompanyUniqueID, int iItemID, int iUserID, bool bLike, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLikeItem(sCompanyUniqueID, iItemID, iUserID, bLike, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndLikeItem(System.IAsyncResult result) {
            return base.Channel.EndLikeItem(result);
        }
        
        private System.IAsyncResult OnBeginLikeItem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sCompanyUniqueID = ((string)(inValues[0]));
            int iItemID = ((int)(inValues[1]));
            int iUserID = ((int)(inValues[2]));
            bool bLike = ((bool)(inValues[3]));
            return this.BeginLikeItem(sCompanyUniqueID, iItemID, iUserID, bLike, callback, asyncState);
        }
        
        private object[] OnEndLikeItem(System.IAsyncResult result) {
            bool retVal = this.EndLikeItem(result);
            return new object[] {
                    retVal};
        }
        
        private void OnLikeItemCompleted(object state) {
            if ((this.LikeItemCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.LikeItemCompleted(this, new LikeItemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LikeItemAsync(string sCompanyUniqueID, int iItemID, int iUserID, bool bLike) {
            this.LikeItemAsync(sCompanyUniqueID, iItemID, iUserID, bLike, null);
        }
        
        public void LikeItemAsync(string sCompanyUniqueID, int iItemID, int iUserID, bool bLike, object userState) {
            if ((this.onBeginLikeItemDelegate == null)) {
                this.onBeginLikeItemDelegate = new BeginOperationDelegate(this.OnBeginLikeItem);
            }
            if ((this.onEndLikeItemDelegate == null)) {
                this.onEndLikeItemDelegate = new EndOperationDelegate(this.OnEndLikeItem);
            }
            if ((this.onLikeItemCompletedDelegate == null)) {
                this.onLikeItemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLikeItemCompleted);
            }
            base.InvokeAsync(this.onBeginLikeItemDelegate, new object[] {
                        sCompanyUniqueID,
                        iItemID,
                        iUserID,
                        bLike}, this.onEndLikeItemDelegate, this.onLikeItemCompletedDelegate, userState);
        }

        public string GetUsersWhoLike(string sCompanyUniqueID, int iItemID) {
            return base.Channel.GetUsersWhoLike(sCompanyUniqueID, iItemID);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetUsersWhoLike(string sCompanyUniqueID, int iItemID, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetUsersWhoLike(sCompanyUniqueID, iItemID, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string EndGetUsersWhoLike(System.IAsyncResult result) {
            return base.Channel.EndGetUsersWhoLike(result);
        }
        
        private System.IAsyncResult OnBeginGetUsersWhoLike(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sCompanyUniqueID = ((string)(inValues[0]));
            int iItemID = ((int)(inValues[1]));
            return this.BeginGetUsersWhoLike(sCompanyUniqueID, iItemID, callback, asyncState);
        }
        
        private object[] OnEndGetUsersWhoLike(System.IAsyncResult result) {
            string retVal = this.EndGetUsersWhoLike(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetUsersWhoLikeCompleted(object state) {
            if ((this.GetUsersWhoLikeCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetUsersWhoLikeCompleted(this, new GetUsersWhoLikeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetUsersWhoLikeAsync(string sCompanyUniqueID, int iItemID) {
            this.GetUsersWhoLikeAsync(sCompanyUniqueID, iItemID, null);
        }
        
        public void GetUsersWhoLikeAsync(string sCompanyUniqueID, int iItemID, object userState) {
            if ((this.onBeginGetUsersWhoLikeDelegate == null)) {
                this.onBeginGetUsersWhoLikeDelegate = new BeginOperationDelegate(this.OnBeginGetUsersWhoLike);
            }
            if ((this.onEndGetUsersWhoLikeDelegate == null)) {
                this.onEndGetUsersWhoLikeDelegate = new EndOperationDelegate(this.OnEndGetUsersWhoLike);
            }
            if ((this.onGetUsersWhoLikeCompletedDelegate == null)) {
                this.onGetUsersWhoLikeCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetUsersWhoLikeCompleted);
            }
            base.InvokeAsync(this.onBeginGetUsersWhoLikeDelegate, new object[] {
                        sCompanyUniqueID,
                        iItemID}, this.onEndGetUsersWhoLikeDelegate, this.onGetUsersWhoLikeCompletedDelegate, userState);
        }

        public int CommentOnItem(string sCompanyUniqueID, int iItemID, int iUserID, string sComment) {
            return base.Channel.CommentOnItem(sCompanyUniqueID, iItemID, iUserID, sComment);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCommentOnItem(string sCompanyUniqueID, int iItemID, int iUserID, string sComment, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCommentOnItem(sCompanyUniqueID, iItemID, iUserID, sComment, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public int EndCommentOnItem(System.IAsyncResult result) {
            return base.Channel.EndCommentOnItem(result);
        }
        
        private System.IAsyncResult OnBeginCommentOnItem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sCompanyUniqueID = ((string)(inValues[0]));
            int iItemID = ((int)(inValues[1]));
            int iUserID = ((int)(inValues[2]));
            string sComment = ((string)(inValues[3]));
            return this.BeginCommentOnItem(sCompanyUniqueID, iItemID, iUserID, sComment, callback, asyncState);
        }
        
        private object[] OnEndCommentOnItem(System.IAsyncResult result) {
            int retVal = this.EndCommentOnItem(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCommentOnItemCompleted(object state) {
            if ((this.CommentOnItemCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CommentOnItemCompleted(this, new CommentOnItemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CommentOnItemAsync(string sCompanyUniqueID, int iItemID, int iUserID, string sComment) {
            this.CommentOnItemAsync(sCompanyUniqueID, iItemID, iUserID, sComment, null);
        }
        
        public void CommentOnItemAsync(string sCompanyUniqueID, int iItemID, int iUserID, string sComment, object userState) {
            if ((this.onBeginCommentOnItemDelegate == null)) {
                this.onBeginCommentOnItemDelegate = new BeginOperationDelegate(this.OnBeginCommentOnItem);
            }
            if ((this.onEndCommentOnItemDelegate == null)) {
                this.onEndCommentOnItemDelegate = new EndOperationDelegate(this.OnEndCommentOnItem);
            }
            if ((this.onCommentOnItemCompletedDelegate == null)) {
                this.onCommentOnItemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCommentOnItemCompleted);
            }
            base.InvokeAsync(this.onBeginCommentOnItemDelegate, new object[] {
                        sCompanyUniqueID,
                        iItemID,
                        iUserID,
                        sComment}, this.onEndCommentOnItemDelegate, this.onCommentOnItemCompletedDelegate, userState);
        }

        public bool RemoveComment(string sCompanyUniqueID, int iCommentID, int iItemID, int iUserID) {
            return base.Channel.RemoveComment(sCompanyUniqueID, iCommentID, iItemID, iUserID);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRemoveComment(string sCompanyUniqueID, int iCommentID, int iItemID, int iUserID, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRemoveComment(sCompanyUniqueID, iCommentID, iItemID, iUserID, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndRemoveComment(System.IAsyncResult result) {
            return base.Channel.EndRemoveComment(result);
        }
        
        private System.IAsyncResult OnBeginRemoveComment(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sCompanyUniqueID = ((string)(inValues[0]));
            int iCommentID = ((int)(inValues[1]));
            int iItemID = ((int)(inValues[2]));
            int iUserID = ((int)(inValues[3]));
            return this.BeginRemoveComment(sCompanyUniqueID, iCommentID, iItemID, iUserID, callback, asyncState);
        }
        
        private object[] OnEndRemoveComment(System.IAsyncResult result) {
            bool retVal = this.EndRemoveComment(result);
            return new object[] {
                    retVal};
        }
        
        private void OnRemoveCommentCompleted(object state) {
            if ((this.RemoveCommentCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RemoveCommentCompleted(this, new RemoveCommentCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RemoveCommentAsync(string sCompanyUniqueID, int iCommentID, int iItemID, int iUserID) {
            this.RemoveCommentAsync(sCompanyUniqueID, iCommentID, iItemID, iUserID, null);
        }
        
        public void RemoveCommentAsync(string sCompanyUniqueID, int iCommentID, int iItemID, int iUserID, object userState) {
            if ((this.onBeginRemoveCommentDelegate == null)) {
                this.onBeginRemoveCommentDelegate = new BeginOperationDelegate(this.OnBeginRemoveComment);
            }
            if ((this.onEndRemoveCommentDelegate == null)) {
                this.onEndRemoveCommentDelegate = new EndOperationDelegate(this.OnEndRemoveComment);
            }
            if ((this.onRemoveCommentCompletedDelegate == null)) {
                this.onRemoveCommentCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRemoveCommentCompleted);
            }
            base.InvokeAsync(this.onBeginRemoveCommentDelegate, new object[] {
                        sCompanyUniqueID,
                        iCommentID,
                        iItemID,
                        iUserID}, this.onEndRemoveCommentDelegate, this.onRemoveCommentCompletedDelegate, userState);
        }

        public bool HideNewsItem(string sCompanyUniqueID, int iItemID, int iUserID, bool bHide) {
            return base.Channel.HideNewsItem(sCompanyUniqueID, iItemID, iUserID, bHide);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginHideNewsItem(string sCompanyUniqueID, int iItemID, int iUserID, bool bHide, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginHideNewsItem(sCompanyUniqueID, iItemID, iUserID, bHide, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndHideNewsItem(System.IAsyncResult result) {
            return base.Channel.EndHideNewsItem(result);
        }
        
        private System.IAsyncResult OnBeginHideNewsItem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sCompanyUniqueID = ((string)(inValues[0]));
            int iItemID = ((int)(inValues[1]));
            int iUserID = ((int)(inValues[2]));
            bool bHide = ((bool)(inValues[3]));
            return this.BeginHideNewsItem(sCompanyUniqueID, iItemID, iUserID, bHide, callback, asyncState);
        }
        
        private object[] OnEndHideNewsItem(System.IAsyncResult result) {
            bool retVal = this.EndHideNewsItem(result);
            return new object[] {
                    retVal};
        }
        
        private void OnHideNewsItemCompleted(object state) {
            if ((this.HideNewsItemCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.HideNewsItemCompleted(this, new HideNewsItemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void HideNewsItemAsync(string sCompanyUniqueID, int iItemID, int iUserID, bool bHide) {
            this.HideNewsItemAsync(sCompanyUniqueID, iItemID, iUserID, bHide, null);
        }
        
        public void HideNewsItemAsync(string sCompanyUniqueID, int iItemID, int iUserID, bool bHide, object userState) {
            if ((this.onBeginHideNewsItemDelegate == null)) {
                this.onBeginHideNewsItemDelegate = new BeginOperationDelegate(this.OnBeginHideNewsItem);
            }
            if ((this.onEndHideNewsItemDelegate == null)) {
                this.onEndHideNewsItemDelegate = new EndOperationDelegate(this.OnEndHideNewsItem);
            }
            if ((this.onHideNewsItemCompletedDelegate == null)) {
                this.onHideNewsItemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnHideNewsItemCompleted);
            }
            base.InvokeAsync(this.onBeginHideNewsItemDelegate, new object[] {
                        sCompanyUniqueID,
                        iItemID,
                        iUserID,
                        bHide}, this.onEndHideNewsItemDelegate, this.onHideNewsItemCompletedDelegate, userState);
        }
    }
}
