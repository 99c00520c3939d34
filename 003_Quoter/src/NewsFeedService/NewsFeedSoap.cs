using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Quoter.NewsFeedService
{
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://www.quoteservice.example/", ConfigurationName = "NewsFeedService.NewsFeedSoap")]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public interface NewsFeedSoap
    {
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.quoteservice.example/AddNewsItem", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        string AddNewsItem(string sCompanyUniqueID, string sUserEmail, string sItemType, string sContent, int iPrimaryDataID, bool bPrivate, int iOriginalUser);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern = true, Action = "http://www.quoteservice.example/AddNewsItem", ReplyAction = "*")]
        System.IAsyncResult BeginAddNewsItem(string sCompanyUniqueID, string sUserEmail, string sItemType, string sContent, int iPrimaryDataID, bool bPrivate, int iOriginalUser, System.AsyncCallback callback, object asyncState);

        string EndAddNewsItem(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action = "http://www.quoteservice.example/GetNewsItems", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataObjectBase))]
        NewsFeedList GetNewsItems(string sCompanyUniqueID, int iUserID, System.DateTime dtFrom, System.DateTime dtTo, int iLimit);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern = true, Action = "http://www.quoteservice.example/GetNewsItems", ReplyAction = "*")]
        System.IAsyncResult BeginGetNewsItems(string sCompanyUniqueID, int iUserID, System.DateTime dtFrom, System.DateTime dtTo, int iLimit, System.AsyncCallback callback, object asyncState);

        NewsFeedList EndGetNewsItems(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action = "http://www.quoteservice.example/GetNewFeedTypes", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataObjectBase))]
        NewsFeedType[] GetNewFeedTypes(string sCompanyUniqueID);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern = true, Action = "http://www.quoteservice.example/GetNewFeedTypes", ReplyAction = "*")]
        System.IAsyncResult BeginGetNewFeedTypes(string sCompanyUniqueID, System.AsyncCallback callback, object asyncState);

        NewsFeedType[] EndGetNewFeedTypes(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action = "http://www.quoteservice.example/LikeItem", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataObjectBase))]
        bool LikeItem(string sCompanyUniqueID, int iItemID, int iUserID, bool bLike);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern = true, Action = "http://www.quoteservice.example/LikeItem", ReplyAction = "*")]
        System.IAsyncResult BeginLikeItem(string sCompanyUniqueID, int iItemID, int iUserID, bool bLike, System.AsyncCallback callback, object asyncState);

        bool EndLikeItem(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action = "http://www.quoteservice.example/GetUsersWhoLike", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataObjectBase))]
        string GetUsersWhoLike(string sCompanyUniqueID, int iItemID);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern = true, Action = "http://www.quoteservice.example/GetUsersWhoLike", ReplyAction = "*")]
        System.IAsyncResult BeginGetUsersWhoLike(string sCompanyUniqueID, int iItemID, System.AsyncCallback callback, object asyncState);

        string EndGetUsersWhoLike(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action = "http://www.quoteservice.example/CommentOnItem", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataObjectBase))]
        int CommentOnItem(string sCompanyUniqueID, int iItemID, int iUserID, string sComment);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern = true, Action = "http://www.quoteservice.example/CommentOnItem", ReplyAction = "*")]
        System.IAsyncResult BeginCommentOnItem(string sCompanyUniqueID, int iItemID, int iUserID, string sComment, System.AsyncCallback callback, object asyncState);

        int EndCommentOnItem(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action = "http://www.quoteservice.example/RemoveComment", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataObjectBase))]
        bool RemoveComment(string sCompanyUniqueID, int iCommentID, int iItemID, int iUserID);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern = true, Action = "http://www.quoteservice.example/RemoveComment", ReplyAction = "*")]
        System.IAsyncResult BeginRemoveComment(string sCompanyUniqueID, int iCommentID, int iItemID, int iUserID, System.AsyncCallback callback, object asyncState);

        bool EndRemoveComment(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action = "http://www.quoteservice.example/HideNewsItem", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataObjectBase))]
        bool HideNewsItem(string sCompanyUniqueID, int iItemID, int iUserID, bool bHide);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern = true, Action = "http://www.quoteservice.example/HideNewsItem", ReplyAction = "*")]
        System.IAsyncResult BeginHideNewsItem(string sCompanyUniqueID, int iItemID, int iUserID, bool bHide, System.AsyncCallback callback, object asyncState);

        bool EndHideNewsItem(System.IAsyncResult result);
    }
}
