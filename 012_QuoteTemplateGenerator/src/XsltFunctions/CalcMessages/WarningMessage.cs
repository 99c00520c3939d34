/*
 * Declares the warning-message XSLT extension function. It takes three to five arguments: a node,
 * then strings for message id, message text, and optionally a help page and group id.
 * MakeFunctionCall gives each new WarningMessageCall the message service that this definition
 * holds.
 */
using QuoteTemplateGenerator.Services;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.CalcMessages
{
	public class WarningMessage : ExtensionFunctionDefinition
	{
		#region private variables
		private ICalcMessageService _calcMessageService;
		#endregion
		#region construction

		public WarningMessage(ICalcMessageService calcMessageService)
		{
			_calcMessageService = calcMessageService;
		}

		#endregion
		#region ExtensionFunctionDefinition overrides

		public override ExtensionFunctionCall MakeFunctionCall()
		{
			return new WarningMessageCall(_calcMessageService);
		}

		public override QName FunctionName => new QName(ExtensionRegistration.Namespace, "warning-message");

		public override int MaximumNumberOfArguments => 5;

		public override int MinimumNumberOfArguments => 3;

		/// <summary>
		/// One item per slot. WarningMessageCall reads the arguments by these positions, so the
		/// order here and the order there must stay in step.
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
