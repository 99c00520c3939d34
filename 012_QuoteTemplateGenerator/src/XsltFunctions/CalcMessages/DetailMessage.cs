/*
 * Declares the detail-message XSLT extension function. It takes three to five arguments: a node,
 * then message id, message text, help page and group id strings, where the last two are optional.
 * MakeFunctionCall builds a DetailMessageCall that shares this definition's message service.
 */
using QuoteTemplateGenerator.Services;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.CalcMessages
{
	public class DetailMessage : ExtensionFunctionDefinition
	{
		#region private variables
		private ICalcMessageService _calcMessageService;
		#endregion
		#region construction

		public DetailMessage(ICalcMessageService calcMessageService)
		{
			_calcMessageService = calcMessageService;
		}

		#endregion
		#region ExtensionFunctionDefinition overrides

		public override ExtensionFunctionCall MakeFunctionCall()
		{
			return new DetailMessageCall(_calcMessageService);
		}

		public override QName FunctionName => new QName(ExtensionRegistration.Namespace, "detail-message");

		public override int MaximumNumberOfArguments => 5;

		public override int MinimumNumberOfArguments => 3;

		/// <summary>
		/// These positions must match the order in which DetailMessageCall reads the arguments;
		/// each slot takes exactly one item.
		/// </summary>
		public override XdmSequenceType[] ArgumentTypes => new XdmSequenceType[]
		{
			new XdmSequenceType(XdmAnyNodeType.Instance, ' '),
			new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), ' '),
			new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), ' '),
			new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), ' '),
			new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), ' ')
		};

		public override XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes)
		{
			return new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), '?');
		}

		#endregion
	}
}
