/*
 * Records a message of kind "detail". The node, id and text arguments are required, while help
 * page and group id are read only when Saxon passed them. A fresh CalcMessageHandler over the
 * shared service then adds the message.
 */
using QuoteTemplateGenerator.Exceptions;
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;
using System;

namespace QuoteTemplateGenerator.XsltFunctions.CalcMessages
{
	public class DetailMessageCall : ExtensionFunctionCall
	{
		#region private variables
		private ICalcMessageService _calcMessageService;
		#endregion
		#region construction

		public DetailMessageCall(ICalcMessageService calcMessageService)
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
				string messageId = arguments[1].GetFirstAtomicParamValue<string>();
				string messageText = arguments[2].GetFirstAtomicParamValue<string>();
				// Omitted optional arguments reach AddMessage as null; with four arguments, only
				// groupId is null.
				string helpPage = arguments.Length > 3 ? arguments[3].GetFirstAtomicParamValue<string>() : null;
				string groupId = arguments.Length > 4 ? arguments[4].GetFirstAtomicParamValue<string>() : null;
				CalcMessageHandler messageHandler = new CalcMessageHandler(_calcMessageService);
				messageHandler.AddMessage("detail", messageId, messageText, helpPage, groupId, currentNode);
			}
			catch (Exception ex)
			{
				// Errors from reading arguments or from the handler become an
				// XsltProcessingException naming cq:detail-message; the original stays as the
				// inner exception.
				throw new XsltProcessingException("Exception during call to cq:detail-message: " + ex.Message, ex);
			}
			return EmptyEnumerator.INSTANCE;
		}

		#endregion
	}
}
