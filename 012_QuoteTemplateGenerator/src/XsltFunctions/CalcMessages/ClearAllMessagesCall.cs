/*
 * Call object that ignores its arguments, asks the service to clear all calculation messages, and
 * returns an empty sequence.
 */
using QuoteTemplateGenerator.Services;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.CalcMessages
{
    public class ClearAllMessagesCall : ExtensionFunctionCall
    {
        private ICalcMessageService _calcMessageService;

        public ClearAllMessagesCall( ICalcMessageService calcMessageService)
        {
            _calcMessageService = calcMessageService;
        }

        public override IXdmEnumerator Call(IXdmEnumerator[] arguments, DynamicContext context)
        {
            _calcMessageService.ClearAllMessages();
            return EmptyEnumerator.INSTANCE;
        }
    }
}
