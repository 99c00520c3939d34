/*
 * Declares the zero-argument XSLT extension function clear-all-messages in
 * ExtensionRegistration.Namespace for Saxon. MakeFunctionCall builds a ClearAllMessagesCall for
 * each use and passes it the message service this definition received.
 */
using QuoteTemplateGenerator.Services;
using Saxon.Api;
using System;

namespace QuoteTemplateGenerator.XsltFunctions.CalcMessages
{
	public class ClearAllMessages : ExtensionFunctionDefinition
	{
		#region private variables
		private ICalcMessageService _calcMessageService;
		#endregion
		#region construction

		public ClearAllMessages(ICalcMessageService calcMessageService)
		{
			_calcMessageService = calcMessageService;
		}

		#endregion
		#region ExtensionFunctionDefinition overrides

		public override ExtensionFunctionCall MakeFunctionCall()
		{
			return new ClearAllMessagesCall(_calcMessageService);
		}

		public override QName FunctionName => new QName(ExtensionRegistration.Namespace, "clear-all-messages");

		public override int MaximumNumberOfArguments => 0;

		public override int MinimumNumberOfArguments => 0;

		public override XdmSequenceType[] ArgumentTypes => Array.Empty<XdmSequenceType>();

		/// <summary>
		/// The declared result is an optional xs:string ('?'), so an empty sequence is a valid
		/// return.
		/// </summary>
		public override XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes)
		{
			return new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), '?');
		}

		#endregion
	}
}
