/*
 * Declares the info-message XSLT extension function for Saxon. It accepts three to five arguments:
 * a node, a message id, message text, and an optional help page and group id. MakeFunctionCall
 * passes this definition's message service on to a new InfoMessageCall.
 */
using QuoteTemplateGenerator.Services;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.CalcMessages
{
	public class InfoMessage : ExtensionFunctionDefinition
	{
		#region private variables
		private ICalcMessageService _calcMessageService;
		#endregion
		#region construction

		public InfoMessage(ICalcMessageService calcMessageService)
		{
			_calcMessageService = calcMessageService;
		}

		#endregion
		#region ExtensionFunctionDefinition overrides

		public override ExtensionFunctionCall MakeFunctionCall()
		{
			return new InfoMessageCall(_calcMessageService);
		}

		public override QName FunctionName => new QName(ExtensionRegistration.Namespace, "info-message");

		public override int MaximumNumberOfArguments => 5;

		public override int MinimumNumberOfArguments => 3;

		/// <summary>
		/// Exactly one item per argument; InfoMessageCall relies on this positional order when it
		/// reads them.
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
