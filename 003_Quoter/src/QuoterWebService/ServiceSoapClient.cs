/*
 * Client proxy for a SOAP web service reached over HTTP. It inherits WCF's ClientBase for the
 * ServiceSoap contract and also implements that contract, so callers can hold it as the service
 * interface. Each remote operation has three private delegate fields: a begin step, an end step
 * and a completion callback, of the types ClientBase uses for its event-based asynchronous calls.
 * Each also has a public Completed event through which results reach subscribers. The
 * parameterless constructor takes a default HTTP binding and a fixed local endpoint from two
 * static helpers, while the other constructors take them from the caller.
 */
namespace Quoter.QuoterWebService {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class ServiceSoapClient : System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>, Quoter.QuoterWebService.ServiceSoap {
        /// <summary>
        /// Begin step for HandleTransaction. A BeginOperationDelegate takes the packed argument
        /// array, an AsyncCallback and a state object, and returns an IAsyncResult.
        /// ClientBase.InvokeAsync calls it to start the remote call without blocking the calling
        /// thread.
        /// </summary>
        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginHandleTransactionDelegate;

        /// <summary>
        /// End step for HandleTransaction. An EndOperationDelegate takes the IAsyncResult produced
        /// by the begin step and returns the reply values as an object array. A SOAP fault or
        /// transport exception from the call surfaces when this step runs, not when the begin step
        /// returns.
        /// </summary>
        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndHandleTransactionDelegate;

        /// <summary>
        /// Completion callback for HandleTransaction. A SendOrPostCallback takes a single state
        /// object. InvokeAsync posts its completion through the SynchronizationContext that was
        /// current when the call started, so a call made from a UI thread completes back on that
        /// thread, and one made with no context completes on a thread-pool thread.
        /// </summary>
        private System.Threading.SendOrPostCallback onHandleTransactionCompletedDelegate;

        /// <summary>
        /// The same begin, end and completion triple repeats for every operation that follows,
        /// named onBegin&lt;Op&gt;Delegate, onEnd&lt;Op&gt;Delegate and
        /// on&lt;Op&gt;CompletedDelegate. Adding an operation means adding all three fields along
        /// with a matching &lt;Op&gt;Completed event, keeping the names aligned so each step can be
        /// found by operation name.
        /// </summary>
        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSaveRecordDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSaveRecordDelegate;

        private System.Threading.SendOrPostCallback onSaveRecordCompletedDelegate;

        /// <summary>
        /// These are instance fields. Two separate clients hold separate delegates, but threads
        /// that share one client also share these fields and its events.
        /// </summary>
        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginDeleteRecordDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndDeleteRecordDelegate;

        private System.Threading.SendOrPostCallback onDeleteRecordCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSetProductPriceDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSetProductPriceDelegate;

        private System.Threading.SendOrPostCallback onSetProductPriceCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSetPartNumberPriceDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSetPartNumberPriceDelegate;

        private System.Threading.SendOrPostCallback onSetPartNumberPriceCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSaveQuoteDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSaveQuoteDelegate;

        private System.Threading.SendOrPostCallback onSaveQuoteCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSetQuoteStatusDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSetQuoteStatusDelegate;

        private System.Threading.SendOrPostCallback onSetQuoteStatusCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginRequestApprovalDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndRequestApprovalDelegate;

        private System.Threading.SendOrPostCallback onRequestApprovalCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginApproveQuoteDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndApproveQuoteDelegate;

        private System.Threading.SendOrPostCallback onApproveQuoteCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginRejectQuoteDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndRejectQuoteDelegate;

        private System.Threading.SendOrPostCallback onRejectQuoteCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSetQuoteClosurePercentDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSetQuoteClosurePercentDelegate;

        private System.Threading.SendOrPostCallback onSetQuoteClosurePercentCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSetQuoteClosureDateDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSetQuoteClosureDateDelegate;

        private System.Threading.SendOrPostCallback onSetQuoteClosureDateCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSendFeedbackDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSendFeedbackDelegate;

        private System.Threading.SendOrPostCallback onSendFeedbackCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetQuoteDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetQuoteDelegate;

        private System.Threading.SendOrPostCallback onGetQuoteCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSaveAttachmentDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSaveAttachmentDelegate;

        private System.Threading.SendOrPostCallback onSaveAttachmentCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginLinkAttachmentToQuoteDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndLinkAttachmentToQuoteDelegate;

        private System.Threading.SendOrPostCallback onLinkAttachmentToQuoteCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginClearAttachmentsDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndClearAttachmentsDelegate;

        private System.Threading.SendOrPostCallback onClearAttachmentsCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetAttachmentDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetAttachmentDelegate;

        private System.Threading.SendOrPostCallback onGetAttachmentCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginPrepareAttachmentDownloadDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndPrepareAttachmentDownloadDelegate;

        private System.Threading.SendOrPostCallback onPrepareAttachmentDownloadCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginListQuotesDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndListQuotesDelegate;

        private System.Threading.SendOrPostCallback onListQuotesCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetPipelineQuotesDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetPipelineQuotesDelegate;

        private System.Threading.SendOrPostCallback onGetPipelineQuotesCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetQuotesForApprovalDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetQuotesForApprovalDelegate;

        private System.Threading.SendOrPostCallback onGetQuotesForApprovalCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetQuoteVersionsDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetQuoteVersionsDelegate;

        private System.Threading.SendOrPostCallback onGetQuoteVersionsCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSaveTargetsDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSaveTargetsDelegate;

        private System.Threading.SendOrPostCallback onSaveTargetsCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetTargetDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetTargetDelegate;

        private System.Threading.SendOrPostCallback onGetTargetCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetTargetValueDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetTargetValueDelegate;

        private System.Threading.SendOrPostCallback onGetTargetValueCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetSecurityDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetSecurityDelegate;

        private System.Threading.SendOrPostCallback onGetSecurityCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSaveSecurityDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSaveSecurityDelegate;

        private System.Threading.SendOrPostCallback onSaveSecurityCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginAddLeadDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndAddLeadDelegate;

        private System.Threading.SendOrPostCallback onAddLeadCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetLeadsDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetLeadsDelegate;

        private System.Threading.SendOrPostCallback onGetLeadsCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginAssignLeadDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndAssignLeadDelegate;

        private System.Threading.SendOrPostCallback onAssignLeadCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginDeleteLeadDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndDeleteLeadDelegate;

        private System.Threading.SendOrPostCallback onDeleteLeadCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginAssignQuoteDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndAssignQuoteDelegate;

        private System.Threading.SendOrPostCallback onAssignQuoteCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginInterestedInDocumentGenerationDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndInterestedInDocumentGenerationDelegate;

        private System.Threading.SendOrPostCallback onInterestedInDocumentGenerationCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginStoreGeneratedDocumentDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndStoreGeneratedDocumentDelegate;

        private System.Threading.SendOrPostCallback onStoreGeneratedDocumentCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginRoutingQueryDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndRoutingQueryDelegate;

        private System.Threading.SendOrPostCallback onRoutingQueryCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginEchoDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndEchoDelegate;

        private System.Threading.SendOrPostCallback onEchoCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginUpdateUserDetailsDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndUpdateUserDetailsDelegate;

        private System.Threading.SendOrPostCallback onUpdateUserDetailsCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginAttachUserToCompanyDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndAttachUserToCompanyDelegate;

        private System.Threading.SendOrPostCallback onAttachUserToCompanyCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginAttachUserByEmailDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndAttachUserByEmailDelegate;

        private System.Threading.SendOrPostCallback onAttachUserByEmailCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginDetachUserDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndDetachUserDelegate;

        private System.Threading.SendOrPostCallback onDetachUserCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSetUserImageDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSetUserImageDelegate;

        private System.Threading.SendOrPostCallback onSetUserImageCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetUserImageDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetUserImageDelegate;

        private System.Threading.SendOrPostCallback onGetUserImageCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginTrackLoginDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndTrackLoginDelegate;

        private System.Threading.SendOrPostCallback onTrackLoginCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetConfigDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetConfigDelegate;

        private System.Threading.SendOrPostCallback onGetConfigCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSetConfigDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSetConfigDelegate;

        private System.Threading.SendOrPostCallback onSetConfigCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginResendWelcomeEmailDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndResendWelcomeEmailDelegate;

        private System.Threading.SendOrPostCallback onResendWelcomeEmailCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginResetPasswordDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndResetPasswordDelegate;

        private System.Threading.SendOrPostCallback onResetPasswordCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginLogTraceDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndLogTraceDelegate;

        private System.Threading.SendOrPostCallback onLogTraceCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginCreateCompanyDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndCreateCompanyDelegate;

        private System.Threading.SendOrPostCallback onCreateCompanyCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginUpdateCompanyDetailsDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndUpdateCompanyDetailsDelegate;

        private System.Threading.SendOrPostCallback onUpdateCompanyDetailsCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginUpdateLicenseDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndUpdateLicenseDelegate;

        private System.Threading.SendOrPostCallback onUpdateLicenseCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginQueryServerLicenseStatsDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndQueryServerLicenseStatsDelegate;

        private System.Threading.SendOrPostCallback onQueryServerLicenseStatsCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginLoginUserDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndLoginUserDelegate;

        private System.Threading.SendOrPostCallback onLoginUserCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetNextAutoNumberDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetNextAutoNumberDelegate;

        private System.Threading.SendOrPostCallback onGetNextAutoNumberCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginRequestPasswordResetDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndRequestPasswordResetDelegate;

        private System.Threading.SendOrPostCallback onRequestPasswordResetCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginChangePasswordDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndChangePasswordDelegate;

        private System.Threading.SendOrPostCallback onChangePasswordCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetFullCompanyStructureDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetFullCompanyStructureDelegate;

        private System.Threading.SendOrPostCallback onGetFullCompanyStructureCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetTeamsDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetTeamsDelegate;

        private System.Threading.SendOrPostCallback onGetTeamsCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSaveTeamsDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSaveTeamsDelegate;

        private System.Threading.SendOrPostCallback onSaveTeamsCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetUserTeamIDDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetUserTeamIDDelegate;

        private System.Threading.SendOrPostCallback onGetUserTeamIDCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginReportQueryDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndReportQueryDelegate;

        private System.Threading.SendOrPostCallback onReportQueryCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGenericQueryDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGenericQueryDelegate;

        private System.Threading.SendOrPostCallback onGenericQueryCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginCheckTableDifferencesDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndCheckTableDifferencesDelegate;

        private System.Threading.SendOrPostCallback onCheckTableDifferencesCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGrabTableDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGrabTableDelegate;

        private System.Threading.SendOrPostCallback onGrabTableCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginClearUserHashesDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndClearUserHashesDelegate;

        private System.Threading.SendOrPostCallback onClearUserHashesCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginCommitGrabTableDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndCommitGrabTableDelegate;

        private System.Threading.SendOrPostCallback onCommitGrabTableCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginAnyHashesDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndAnyHashesDelegate;

        private System.Threading.SendOrPostCallback onAnyHashesCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginUploadCreateDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndUploadCreateDelegate;

        private System.Threading.SendOrPostCallback onUploadCreateCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginUploadSplinterDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndUploadSplinterDelegate;

        private System.Threading.SendOrPostCallback onUploadSplinterCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSetAutoNumberOptionsDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSetAutoNumberOptionsDelegate;

        private System.Threading.SendOrPostCallback onSetAutoNumberOptionsCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetAutoNumberOptionsDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetAutoNumberOptionsDelegate;

        private System.Threading.SendOrPostCallback onGetAutoNumberOptionsCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSetQuoteDeletionDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSetQuoteDeletionDelegate;

        private System.Threading.SendOrPostCallback onSetQuoteDeletionCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginPublishQuoteForClientDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndPublishQuoteForClientDelegate;

        private System.Threading.SendOrPostCallback onPublishQuoteForClientCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSubscriptionURLUsedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSubscriptionURLUsedDelegate;

        private System.Threading.SendOrPostCallback onSubscriptionURLUsedCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginAddProductSubscriptionCatalogDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndAddProductSubscriptionCatalogDelegate;

        private System.Threading.SendOrPostCallback onAddProductSubscriptionCatalogCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetProductSubscriptionCatalogsDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetProductSubscriptionCatalogsDelegate;

        private System.Threading.SendOrPostCallback onGetProductSubscriptionCatalogsCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginRemoveSubscriptionCatalogDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndRemoveSubscriptionCatalogDelegate;

        private System.Threading.SendOrPostCallback onRemoveSubscriptionCatalogCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginSubscribeToCatalogDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndSubscribeToCatalogDelegate;

        private System.Threading.SendOrPostCallback onSubscribeToCatalogCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginRemoveSubscriptionToCatalogDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndRemoveSubscriptionToCatalogDelegate;

        private System.Threading.SendOrPostCallback onRemoveSubscriptionToCatalogCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginGetSubscriptionsDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndGetSubscriptionsDelegate;

        private System.Threading.SendOrPostCallback onGetSubscriptionsCompletedDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginPublishCatalogDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndPublishCatalogDelegate;

        private System.Threading.SendOrPostCallback onPublishCatalogCompletedDelegate;

        /// <summary>
        /// Final triple. The Completed events further down are declared in the same operation order
        /// as these triples, from HandleTransaction onward, which makes it easy to match each event
        /// to its fields.
        /// </summary>
        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.BeginOperationDelegate onBeginCheckForSubscriptionUpdatesDelegate;

        private System.ServiceModel.ClientBase<Quoter.QuoterWebService.ServiceSoap>.EndOperationDelegate onEndCheckForSubscriptionUpdatesDelegate;

        private System.Threading.SendOrPostCallback onCheckForSubscriptionUpdatesCompletedDelegate;

        /// <summary>
        /// Uses the default binding and endpoint address from the two static helpers below. The
        /// helpers must be static because a constructor initializer runs before the instance exists
        /// and cannot reach instance members. No network connection is made here: the channel opens
        /// on the first operation call or on an explicit Open, so a wrong address only shows up as
        /// an error on that first call.
        /// </summary>
        public ServiceSoapClient() : 
                base(Quoter.QuoterWebService.ServiceSoapClient.GetDefaultBinding(), Quoter.QuoterWebService.ServiceSoapClient.GetDefaultEndpointAddress()) {
        }

        /// <summary>
        /// Takes the binding, address and contract description together from one ServiceEndpoint,
        /// despite the parameter's name. This suits endpoints built in code, for example with
        /// behaviors added before the client exists. Once a call faults, a ClientBase instance
        /// enters the Faulted state and cannot be used again; Abort it and construct a new client.
        /// </summary>
        public ServiceSoapClient(System.ServiceModel.Description.ServiceEndpoint remoteAddress) : 
                base(remoteAddress) {
        }

        /// <summary>
        /// Lets the caller replace both defaults, such as pointing at a deployed server instead of
        /// the local address. It can also pass a BasicHttpBinding with a larger
        /// MaxReceivedMessageSize and reader quotas when replies can exceed the default limit. An
        /// oversize reply fails the whole call rather than arriving truncated.
        /// </summary>
        public ServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Returns a new BasicHttpBinding on every call, so each client built by the parameterless
        /// constructor gets its own binding object, and changing one client's settings cannot
        /// affect another. Its defaults send SOAP 1.1 text messages over HTTP and cap a received
        /// message at 65,536 bytes. For example, a 100 KB reply fails with a quota error unless a
        /// larger binding is supplied through the two-argument constructor.
        /// </summary>
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return new System.ServiceModel.BasicHttpBinding();
        }
        
        /// <summary>
        /// Returns a new EndpointAddress for a fixed localhost address on every call. A client
        /// built by the parameterless constructor therefore reaches only a service running on the
        /// same machine. Reaching any other host requires one of the constructors that accept an
        /// address or endpoint.
        /// </summary>
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return new System.ServiceModel.EndpointAddress("http://localhost:2575/service.asmx");
        }

        /// <summary>
        /// Raised with the outcome of an asynchronous HandleTransaction call. It is a field-like
        /// event that stays null until a handler subscribes, and it belongs to this client
        /// instance. Every attached handler therefore receives every completion of that operation
        /// on this client, not only the completion of the call it was attached for, so detach
        /// handlers that were meant for a single call.
        /// </summary>
        public event System.EventHandler<Quoter.QuoterWebService.HandleTransactionCompletedEventArgs> HandleTransactionCompleted;

        /// <summary>
        /// Handlers run in the order they were subscribed, and adding the same handler twice makes
        /// it run twice for each completion.
        /// </summary>
        public event System.EventHandler<Quoter.QuoterWebService.SaveRecordCompletedEventArgs> SaveRecordCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.DeleteRecordCompletedEventArgs> DeleteRecordCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.SetProductPriceCompletedEventArgs> SetProductPriceCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.SetPartNumberPriceCompletedEventArgs> SetPartNumberPriceCompleted;

        /// <summary>
        /// If the event is raised from the posted completion callback, handlers run on the thread
        /// of the context captured when the call began. From a UI thread they can touch controls
        /// directly; from a context-free caller they run on a pool thread and must marshal UI work
        /// themselves.
        /// </summary>
        public event System.EventHandler<Quoter.QuoterWebService.SaveQuoteCompletedEventArgs> SaveQuoteCompleted;

        /// <summary>
        /// Removing a handler that was never added does nothing and throws no exception, so
        /// unsubscribing defensively is harmless.
        /// </summary>
        public event System.EventHandler<Quoter.QuoterWebService.SetQuoteStatusCompletedEventArgs> SetQuoteStatusCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.RequestApprovalCompletedEventArgs> RequestApprovalCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.ApproveQuoteCompletedEventArgs> ApproveQuoteCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.RejectQuoteCompletedEventArgs> RejectQuoteCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.SetQuoteClosurePercentCompletedEventArgs> SetQuoteClosurePercentCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.SetQuoteClosureDateCompletedEventArgs> SetQuoteClosureDateCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.SendFeedbackCompletedEventArgs> SendFeedbackCompleted;

        /// <summary>
        /// An exception thrown inside a handler propagates out of the event raise into whatever
        /// code is running the completion. It is not turned into an error on the event arguments,
        /// so handlers need to catch their own failures.
        /// </summary>
        public event System.EventHandler<Quoter.QuoterWebService.GetQuoteCompletedEventArgs> GetQuoteCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.SaveAttachmentCompletedEventArgs> SaveAttachmentCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.LinkAttachmentToQuoteCompletedEventArgs> LinkAttachmentToQuoteCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.ClearAttachmentsCompletedEventArgs> ClearAttachmentsCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.GetAttachmentCompletedEventArgs> GetAttachmentCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.PrepareAttachmentDownloadCompletedEventArgs> PrepareAttachmentDownloadCompleted;

        /// <summary>
        /// A handler added after a call has started, but before it completes, still receives that
        /// call's completion. The event's handler list is read only at the moment the event is
        /// raised.
        /// </summary>
        public event System.EventHandler<Quoter.QuoterWebService.ListQuotesCompletedEventArgs> ListQuotesCompleted;

        public event System.EventHandler<Quoter.QuoterWebService.GetPipelineQuotesCompletedEventArgs> GetPipelineQuotesCompleted;

        /// <summary>
        /// The final event here follows the same operation order as the delegate triples above.
        /// Each event from HandleTransaction onward can be checked against its begin, end and
        /// completion fields.
        /// </summary>
        public event System.EventHandler<Quoter.QuoterWebService.GetQuotesForApprovalCompletedEventArgs> GetQuotesForApprovalCompleted;
    }
}
