using QuoteTemplateGenerator.Services;

namespace QuoteTemplateGenerator.XsltFunctions
{
    /// <summary>
    /// Context object that holds services needed for calculation message extension function calls.
    /// This context is passed to CalcMessageExtensionFunctionCall instances.
    /// </summary>
    public class CalcMessageFunctionContext
    {
        /// <summary>
        /// Get-only, so the service cannot be swapped after the context is handed to calls.
        /// </summary>
        public ICalcMessageService CalcMessageService { get; }

        /// <summary>
        /// A null service fails here with ArgumentNullException rather than later inside a
        /// transform.
        /// </summary>
        public CalcMessageFunctionContext(ICalcMessageService calcMessageService)
        {
            CalcMessageService = calcMessageService ?? throw new ArgumentNullException(nameof(calcMessageService));
        }
    }
}
