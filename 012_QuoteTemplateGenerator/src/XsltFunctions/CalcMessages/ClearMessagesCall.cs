/*
 * Runs clear-messages. It reads the node and the optional message id from the Saxon arguments,
 * then asks a new CalcMessageHandler over the shared service to clear messages for them.
 */
using QuoteTemplateGenerator.Exceptions;
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;
using System;

namespace QuoteTemplateGenerator.XsltFunctions.CalcMessages
{
	public class ClearMessagesCall : ExtensionFunctionCall
	{
		#region private variables
		private ICalcMessageService _calcMessageService;
		#endregion
		#region construction

		public ClearMessagesCall(ICalcMessageService calcMessageService)
		{
			_calcMessageService = calcMessageService;
		}

		#endregion
		#region ExtensionFunctionCall overrides

		public override IXdmEnumerator Call(IXdmEnumerator[] arguments, DynamicContext context)
		{
			try
			{
				XdmNode currentNode = arguments[0].GetNodeFromParam();
				// When only one argument is passed, the handler receives a null id.
				string messageId = arguments.Length > 1 ? arguments[1].GetFirstAtomicParamValue<string>() : null;
				CalcMessageHandler messageHandler = new CalcMessageHandler(_calcMessageService);
				messageHandler.ClearMessages(messageId, currentNode);
			}
			catch (Exception ex)
			{
				// Any failure, including one while reading arguments, is rethrown as
				// XsltProcessingException naming the function, with the original kept as the inner
				// exception.
				throw new XsltProcessingException("Exception during call to cq:clear-messages: " + ex.Message, ex);
			}
			return EmptyEnumerator.INSTANCE;
		}

		#endregion
	}
}
