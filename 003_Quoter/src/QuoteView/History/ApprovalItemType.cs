/*
 * Quote history approval entries: request, approval or rejection.
 */
using DataObjects;
using LazyCache;
using Newtonsoft.Json;
using NLog;
using Quoter.QuoteView.History;

namespace Quoter.QuoteView.History
{
    public enum ApprovalItemType
    {
        Request, Approval, Rejection
    }
}
