/*
 * Declares the clear-messages XSLT extension function, which takes a node and, optionally, a
 * message id string. MakeFunctionCall hands this definition's message service to a new
 * ClearMessagesCall, and that object does the work.
 */
using QuoteTemplateGenerator.Services;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.CalcMessages
{
	public class ClearMessages : ExtensionFunctionDefinition
	{
		#region private variables
		private ICalcMessageService _calcMessageService;
		#endregion
		#region construction

		public ClearMessages(ICalcMessageService calcMessageService)
		{
			_calcMessageService = calcMessageService;
		}

		#endregion
		#region ExtensionFunctionDefinition overrides

		public override ExtensionFunctionCall MakeFunctionCall()
		{
			return new ClearMessagesCall(_calcMessageService);
		}

		public override QName FunctionName => new QName(ExtensionRegistration.Namespace, "clear-messages");

		public override int MaximumNumberOfArguments => 2;

		public override int MinimumNumberOfArguments => 1;

		/// <summary>
		/// The ' ' occurrence indicator means exactly one item per argument. This order fixes the
		/// positions that ClearMessagesCall reads: the node first, then the id.
		/// </summary>
		public override XdmSequenceType[] ArgumentTypes => new XdmSequenceType[]
		{
			new XdmSequenceType(XdmAnyNodeType.Instance, ' '),
			new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), ' ')
		};

		public override XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes)
		{
			return new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), '?');
		}

		#endregion
	}
}
