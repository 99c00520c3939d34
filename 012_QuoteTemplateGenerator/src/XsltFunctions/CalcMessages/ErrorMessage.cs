/*
 * Declares the error-message XSLT extension function. It takes a node followed by message id and
 * text, plus an optional help page and group id, so three to five arguments. MakeFunctionCall
 * creates an ErrorMessageCall carrying the same message service that was given to this definition.
 */
using QuoteTemplateGenerator.Services;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.CalcMessages
{
	public class ErrorMessage : ExtensionFunctionDefinition
	{
		#region private variables
		private ICalcMessageService _calcMessageService;
		#endregion
		#region construction

		public ErrorMessage(ICalcMessageService calcMessageService)
		{
			_calcMessageService = calcMessageService;
		}

		#endregion
		#region ExtensionFunctionDefinition overrides

		public override ExtensionFunctionCall MakeFunctionCall()
		{
			return new ErrorMessageCall(_calcMessageService);
		}
		
		public override QName FunctionName => new QName(ExtensionRegistration.Namespace, "error-message");

		public override int MaximumNumberOfArguments => 5;

		public override int MinimumNumberOfArguments => 3;

		/// <summary>
		/// Each slot takes exactly one item. Their order (node, id, text, help page, group id) is
		/// the order in which ErrorMessageCall indexes the arguments.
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
