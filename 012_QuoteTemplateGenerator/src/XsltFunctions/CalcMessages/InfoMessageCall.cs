/*
 * Adds a message of kind "info". The node, id and text are read from the first three arguments,
 * the help page and group id from later ones when present, and a new CalcMessageHandler over the
 * shared service stores the result.
 */
using QuoteTemplateGenerator.Exceptions;
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;
using System;

namespace QuoteTemplateGenerator.XsltFunctions.CalcMessages
{
	public class InfoMessageCall : ExtensionFunctionCall
	{
		#region private variables
		private ICalcMessageService _calcMessageService;
		#endregion
		#region construction

		public InfoMessageCall(ICalcMessageService calcMessageService)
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
				// An argument that was not passed becomes null, for example groupId when three or
				// four arguments are given.
				string helpPage = arguments.Length > 3 ? arguments[3].GetFirstAtomicParamValue<string>() : null;
				string groupId = arguments.Length > 4 ? arguments[4].GetFirstAtomicParamValue<string>() : null;
				CalcMessageHandler messageHandler = new CalcMessageHandler(_calcMessageService);
				messageHandler.AddMessage("info", messageId, messageText, helpPage, groupId, currentNode);
			}
			catch (Exception ex)
			{
				// Failures anywhere in the block surface as XsltProcessingException naming
				// cq:info-message, with the cause kept as the inner exception.
				throw new XsltProcessingException("Exception during call to cq:info-message: " + ex.Message, ex);
			}
			return EmptyEnumerator.INSTANCE;
		}

		#endregion
	}
}
