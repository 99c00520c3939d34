namespace Quoter.QuoterWebService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.quotevendor.example/", ConfigurationName="QuoterWebService.ServiceSoap")]
    public interface ServiceSoap {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/HandleTransaction", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam HandleTransaction(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/HandleTransaction", ReplyAction="*")]
        System.IAsyncResult BeginHandleTransaction(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndHandleTransaction(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SaveRecord", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SaveRecord(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SaveRecord", ReplyAction="*")]
        System.IAsyncResult BeginSaveRecord(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndSaveRecord(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/DeleteRecord", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam DeleteRecord(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/DeleteRecord", ReplyAction="*")]
        System.IAsyncResult BeginDeleteRecord(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndDeleteRecord(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SetProductPrice", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SetProductPrice(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SetProductPrice", ReplyAction="*")]
        System.IAsyncResult BeginSetProductPrice(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndSetProductPrice(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SetPartNumberPrice", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SetPartNumberPrice(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SetPartNumberPrice", ReplyAction="*")]
        System.IAsyncResult BeginSetPartNumberPrice(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndSetPartNumberPrice(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SaveQuote", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SaveQuote(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SaveQuote", ReplyAction="*")]
        System.IAsyncResult BeginSaveQuote(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndSaveQuote(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SetQuoteStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SetQuoteStatus(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SetQuoteStatus", ReplyAction="*")]
        System.IAsyncResult BeginSetQuoteStatus(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndSetQuoteStatus(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/RequestApproval", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam RequestApproval(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/RequestApproval", ReplyAction="*")]
        System.IAsyncResult BeginRequestApproval(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndRequestApproval(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/ApproveQuote", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam ApproveQuote(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/ApproveQuote", ReplyAction="*")]
        System.IAsyncResult BeginApproveQuote(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndApproveQuote(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/RejectQuote", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam RejectQuote(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/RejectQuote", ReplyAction="*")]
        System.IAsyncResult BeginRejectQuote(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndRejectQuote(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SetQuoteClosurePercent", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SetQuoteClosurePercent(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SetQuoteClosurePercent", ReplyAction="*")]
        System.IAsyncResult BeginSetQuoteClosurePercent(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndSetQuoteClosurePercent(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SetQuoteClosureDate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SetQuoteClosureDate(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SetQuoteClosureDate", ReplyAction="*")]
        System.IAsyncResult BeginSetQuoteClosureDate(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndSetQuoteClosureDate(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SendFeedback", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SendFeedback(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SendFeedback", ReplyAction="*")]
        System.IAsyncResult BeginSendFeedback(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndSendFeedback(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetQuote", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetQuote(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetQuote", ReplyAction="*")]
        System.IAsyncResult BeginGetQuote(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetQuote(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SaveAttachment", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SaveAttachment(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SaveAttachment", ReplyAction="*")]
        System.IAsyncResult BeginSaveAttachment(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndSaveAttachment(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/LinkAttachmentToQuote", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam LinkAttachmentToQuote(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/LinkAttachmentToQuote", ReplyAction="*")]
        System.IAsyncResult BeginLinkAttachmentToQuote(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndLinkAttachmentToQuote(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/ClearAttachments", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam ClearAttachments(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/ClearAttachments", ReplyAction="*")]
        System.IAsyncResult BeginClearAttachments(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndClearAttachments(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetAttachment", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetAttachment(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetAttachment", ReplyAction="*")]
        System.IAsyncResult BeginGetAttachment(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetAttachment(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/PrepareAttachmentDownload", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam PrepareAttachmentDownload(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/PrepareAttachmentDownload", ReplyAction="*")]
        System.IAsyncResult BeginPrepareAttachmentDownload(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndPrepareAttachmentDownload(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/ListQuotes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam ListQuotes(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/ListQuotes", ReplyAction="*")]
        System.IAsyncResult BeginListQuotes(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndListQuotes(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetPipelineQuotes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetPipelineQuotes(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetPipelineQuotes", ReplyAction="*")]
        System.IAsyncResult BeginGetPipelineQuotes(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetPipelineQuotes(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetQuotesForApproval", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetQuotesForApproval(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetQuotesForApproval", ReplyAction="*")]
        System.IAsyncResult BeginGetQuotesForApproval(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetQuotesForApproval(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetQuoteVersions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetQuoteVersions(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetQuoteVersions", ReplyAction="*")]
        System.IAsyncResult BeginGetQuoteVersions(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetQuoteVersions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SaveTargets", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SaveTargets(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SaveTargets", ReplyAction="*")]
        System.IAsyncResult BeginSaveTargets(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndSaveTargets(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetTarget", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetTarget(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetTarget", ReplyAction="*")]
        System.IAsyncResult BeginGetTarget(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetTarget(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetTargetValue", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetTargetValue(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetTargetValue", ReplyAction="*")]
        System.IAsyncResult BeginGetTargetValue(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetTargetValue(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetSecurity", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetSecurity(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetSecurity", ReplyAction="*")]
        System.IAsyncResult BeginGetSecurity(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetSecurity(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SaveSecurity", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SaveSecurity(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SaveSecurity", ReplyAction="*")]
        System.IAsyncResult BeginSaveSecurity(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndSaveSecurity(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/AddLead", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam AddLead(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/AddLead", ReplyAction="*")]
        System.IAsyncResult BeginAddLead(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndAddLead(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetLeads", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetLeads(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetLeads", ReplyAction="*")]
        System.IAsyncResult BeginGetLeads(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetLeads(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/AssignLead", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam AssignLead(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/AssignLead", ReplyAction="*")]
        System.IAsyncResult BeginAssignLead(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndAssignLead(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/DeleteLead", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam DeleteLead(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/DeleteLead", ReplyAction="*")]
        System.IAsyncResult BeginDeleteLead(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndDeleteLead(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/AssignQuote", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam AssignQuote(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/AssignQuote", ReplyAction="*")]
        System.IAsyncResult BeginAssignQuote(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndAssignQuote(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/InterestedInDocumentGeneration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam InterestedInDocumentGeneration(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/InterestedInDocumentGeneration", ReplyAction="*")]
        System.IAsyncResult BeginInterestedInDocumentGeneration(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndInterestedInDocumentGeneration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/StoreGeneratedDocument", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam StoreGeneratedDocument(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/StoreGeneratedDocument", ReplyAction="*")]
        System.IAsyncResult BeginStoreGeneratedDocument(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndStoreGeneratedDocument(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/RoutingQuery", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam RoutingQuery(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/RoutingQuery", ReplyAction="*")]
        System.IAsyncResult BeginRoutingQuery(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndRoutingQuery(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/Echo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string Echo();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/Echo", ReplyAction="*")]
        System.IAsyncResult BeginEcho(System.AsyncCallback callback, object asyncState);
        
        string EndEcho(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/UpdateUserDetails", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam UpdateUserDetails(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/UpdateUserDetails", ReplyAction="*")]
        System.IAsyncResult BeginUpdateUserDetails(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndUpdateUserDetails(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/AttachUserToCompany", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam AttachUserToCompany(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/AttachUserToCompany", ReplyAction="*")]
        System.IAsyncResult BeginAttachUserToCompany(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndAttachUserToCompany(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/AttachUserByEmail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam AttachUserByEmail(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/AttachUserByEmail", ReplyAction="*")]
        System.IAsyncResult BeginAttachUserByEmail(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndAttachUserByEmail(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/DetachUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam DetachUser(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/DetachUser", ReplyAction="*")]
        System.IAsyncResult BeginDetachUser(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndDetachUser(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SetUserImage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SetUserImage(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SetUserImage", ReplyAction="*")]
        System.IAsyncResult BeginSetUserImage(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndSetUserImage(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetUserImage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetUserImage(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetUserImage", ReplyAction="*")]
        System.IAsyncResult BeginGetUserImage(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetUserImage(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/TrackLogin", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam TrackLogin(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/TrackLogin", ReplyAction="*")]
        System.IAsyncResult BeginTrackLogin(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndTrackLogin(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetConfig", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetConfig(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetConfig", ReplyAction="*")]
        System.IAsyncResult BeginGetConfig(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetConfig(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SetConfig", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SetConfig(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SetConfig", ReplyAction="*")]
        System.IAsyncResult BeginSetConfig(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndSetConfig(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/ResendWelcomeEmail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam ResendWelcomeEmail(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/ResendWelcomeEmail", ReplyAction="*")]
        System.IAsyncResult BeginResendWelcomeEmail(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndResendWelcomeEmail(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/ResetPassword", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam ResetPassword(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/ResetPassword", ReplyAction="*")]
        System.IAsyncResult BeginResetPassword(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndResetPassword(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/LogTrace", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam LogTrace(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/LogTrace", ReplyAction="*")]
        System.IAsyncResult BeginLogTrace(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndLogTrace(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/CreateCompany", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam CreateCompany(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/CreateCompany", ReplyAction="*")]
        System.IAsyncResult BeginCreateCompany(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndCreateCompany(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/UpdateCompanyDetails", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam UpdateCompanyDetails(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/UpdateCompanyDetails", ReplyAction="*")]
        System.IAsyncResult BeginUpdateCompanyDetails(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndUpdateCompanyDetails(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/UpdateLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam UpdateLicense(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/UpdateLicense", ReplyAction="*")]
        System.IAsyncResult BeginUpdateLicense(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndUpdateLicense(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/QueryServerLicenseStats", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam QueryServerLicenseStats(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/QueryServerLicenseStats", ReplyAction="*")]
        System.IAsyncResult BeginQueryServerLicenseStats(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndQueryServerLicenseStats(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/LoginUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam LoginUser(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/LoginUser", ReplyAction="*")]
        System.IAsyncResult BeginLoginUser(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndLoginUser(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetNextAutoNumber", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetNextAutoNumber(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetNextAutoNumber", ReplyAction="*")]
        System.IAsyncResult BeginGetNextAutoNumber(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndGetNextAutoNumber(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/RequestPasswordReset", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam RequestPasswordReset(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/RequestPasswordReset", ReplyAction="*")]
        System.IAsyncResult BeginRequestPasswordReset(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndRequestPasswordReset(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/ChangePassword", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam ChangePassword(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/ChangePassword", ReplyAction="*")]
        System.IAsyncResult BeginChangePassword(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndChangePassword(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetFullCompanyStructure", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetFullCompanyStructure(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetFullCompanyStructure", ReplyAction="*")]
        System.IAsyncResult BeginGetFullCompanyStructure(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetFullCompanyStructure(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetTeams", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetTeams(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetTeams", ReplyAction="*")]
        System.IAsyncResult BeginGetTeams(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetTeams(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SaveTeams", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SaveTeams(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SaveTeams", ReplyAction="*")]
        System.IAsyncResult BeginSaveTeams(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndSaveTeams(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetUserTeamID", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetUserTeamID(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetUserTeamID", ReplyAction="*")]
        System.IAsyncResult BeginGetUserTeamID(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetUserTeamID(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/ReportQuery", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam ReportQuery(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/ReportQuery", ReplyAction="*")]
        System.IAsyncResult BeginReportQuery(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndReportQuery(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GenericQuery", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GenericQuery(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GenericQuery", ReplyAction="*")]
        System.IAsyncResult BeginGenericQuery(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGenericQuery(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/CheckTableDifferences", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam CheckTableDifferences(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/CheckTableDifferences", ReplyAction="*")]
        System.IAsyncResult BeginCheckTableDifferences(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndCheckTableDifferences(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GrabTable", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GrabTable(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GrabTable", ReplyAction="*")]
        System.IAsyncResult BeginGrabTable(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndGrabTable(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/ClearUserHashes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam ClearUserHashes(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/ClearUserHashes", ReplyAction="*")]
        System.IAsyncResult BeginClearUserHashes(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndClearUserHashes(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/CommitGrabTable", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam CommitGrabTable(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/CommitGrabTable", ReplyAction="*")]
        System.IAsyncResult BeginCommitGrabTable(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndCommitGrabTable(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/AnyHashes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam AnyHashes(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/AnyHashes", ReplyAction="*")]
        System.IAsyncResult BeginAnyHashes(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndAnyHashes(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/UploadCreate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam UploadCreate(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/UploadCreate", ReplyAction="*")]
        System.IAsyncResult BeginUploadCreate(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndUploadCreate(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/UploadSplinter", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam UploadSplinter(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/UploadSplinter", ReplyAction="*")]
        System.IAsyncResult BeginUploadSplinter(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndUploadSplinter(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SetAutoNumberOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SetAutoNumberOptions(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SetAutoNumberOptions", ReplyAction="*")]
        System.IAsyncResult BeginSetAutoNumberOptions(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndSetAutoNumberOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetAutoNumberOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetAutoNumberOptions(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetAutoNumberOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAutoNumberOptions(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetAutoNumberOptions(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SetQuoteDeletion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SetQuoteDeletion(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SetQuoteDeletion", ReplyAction="*")]
        System.IAsyncResult BeginSetQuoteDeletion(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndSetQuoteDeletion(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/PublishQuoteForClient", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam PublishQuoteForClient(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/PublishQuoteForClient", ReplyAction="*")]
        System.IAsyncResult BeginPublishQuoteForClient(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndPublishQuoteForClient(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SubscriptionURLUsed", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SubscriptionURLUsed(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SubscriptionURLUsed", ReplyAction="*")]
        System.IAsyncResult BeginSubscriptionURLUsed(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndSubscriptionURLUsed(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/AddProductSubscriptionCatalog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam AddProductSubscriptionCatalog(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/AddProductSubscriptionCatalog", ReplyAction="*")]
        System.IAsyncResult BeginAddProductSubscriptionCatalog(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndAddProductSubscriptionCatalog(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetProductSubscriptionCatalogs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetProductSubscriptionCatalogs(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetProductSubscriptionCatalogs", ReplyAction="*")]
        System.IAsyncResult BeginGetProductSubscriptionCatalogs(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndGetProductSubscriptionCatalogs(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/RemoveSubscriptionCatalog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam RemoveSubscriptionCatalog(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/RemoveSubscriptionCatalog", ReplyAction="*")]
        System.IAsyncResult BeginRemoveSubscriptionCatalog(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndRemoveSubscriptionCatalog(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/SubscribeToCatalog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam SubscribeToCatalog(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/SubscribeToCatalog", ReplyAction="*")]
        System.IAsyncResult BeginSubscribeToCatalog(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndSubscribeToCatalog(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/RemoveSubscriptionToCatalog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam RemoveSubscriptionToCatalog(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/RemoveSubscriptionToCatalog", ReplyAction="*")]
        System.IAsyncResult BeginRemoveSubscriptionToCatalog(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndRemoveSubscriptionToCatalog(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/GetSubscriptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam GetSubscriptions(Quoter.QuoterWebService.SWWebParam param);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/GetSubscriptions", ReplyAction="*")]
        System.IAsyncResult BeginGetSubscriptions(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);
        
        Quoter.QuoterWebService.SWWebParam EndGetSubscriptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/PublishCatalog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam PublishCatalog(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/PublishCatalog", ReplyAction="*")]
        System.IAsyncResult BeginPublishCatalog(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndPublishCatalog(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.quotevendor.example/CheckForSubscriptionUpdates", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Quoter.QuoterWebService.SWWebParam CheckForSubscriptionUpdates(Quoter.QuoterWebService.SWWebParam param);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.quotevendor.example/CheckForSubscriptionUpdates", ReplyAction="*")]
        System.IAsyncResult BeginCheckForSubscriptionUpdates(Quoter.QuoterWebService.SWWebParam param, System.AsyncCallback callback, object asyncState);

        Quoter.QuoterWebService.SWWebParam EndCheckForSubscriptionUpdates(System.IAsyncResult result);
    }
}
