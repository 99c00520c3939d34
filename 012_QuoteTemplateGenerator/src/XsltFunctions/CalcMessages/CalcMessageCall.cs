/*
 * Runtime side of the "message" extension function. It reads the positional arguments, passing
 * null for description and group when they are omitted, and hands them to a fresh
 * CalcMessageHandler. Any exception is rewrapped as XsltProcessingException with the function
 * prefix. Exceptions from the handler already carry that prefix, so their messages show it twice.
 * The call always returns an empty sequence.
 */
using QuoteTemplateGenerator.Exceptions;
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;
using System;

namespace QuoteTemplateGenerator.XsltFunctions.CalcMessages
{

    public class CalcMessageCall : ExtensionFunctionCall
    {        
        private ICalcMessageService _calcMessageService;

        public CalcMessageCall( ICalcMessageService calcMessageService)
        {
            _calcMessageService = calcMessageService;
        }

        public override IXdmEnumerator Call(IXdmEnumerator[] arguments, DynamicContext context)
        {
            // With zero arguments nothing is read or recorded. The definition's minimum of three
            // means Saxon should not make such a call.
            if (arguments.Length > 0)
            {
                try
                {
                    XdmNode node = arguments[0].GetNodeFromParam();
                    string type = arguments[1].GetFirstAtomicParamValue<string>();
                    string key = arguments[2].GetFirstAtomicParamValue<string>();
                    string message = arguments[3].GetFirstAtomicParamValue<string>();
                    // Optional arguments: when absent, the saved message has a null Description or
                    // Group.
                    string description = arguments.Length > 4 ? arguments[4].GetFirstAtomicParamValue<string>() : null;
                    string group = arguments.Length > 5 ? arguments[5].GetFirstAtomicParamValue<string>() : null;

                    CalcMessageHandler calcMessage = new CalcMessageHandler( _calcMessageService );
                    calcMessage.AddMessage(type, key, message, description, group, node);
                }
                catch (Exception ex)
                {
                    throw new XsltProcessingException("Exception during call to cq:message: " + ex.Message, ex);
                }
            }
            // Reached after a successful save, because any failure above throws.
            return EmptyEnumerator.INSTANCE;
        }
    }
}
