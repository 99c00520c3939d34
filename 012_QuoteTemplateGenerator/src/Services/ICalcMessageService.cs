using SytaBex.Models.CalculationMessages;

namespace QuoteTemplateGenerator.Services
{
    /// <summary>
    /// Interface that stores the validation messages messages coming out of the calculation module.
    /// </summary>
    public interface ICalcMessageService
    {
        // Validation Message Storers
        void SaveMessageToQuote(CalculationMessage message);
        /// <summary>
        /// Messages are scoped by quote option name, then by payment option name within it.
        /// </summary>
        void SaveMessageToQuoteOption(CalculationMessage message, string quoteOptionName);
        void SaveMessageToPaymentOption(CalculationMessage message, string quoteOptionName, string paymentOptionName);
        /// <summary>
        /// Products are identified by their unique ID rather than by a name.
        /// </summary>
        void SaveMessageToProduct(CalculationMessage message, string productUniqueID);

        // Validation Message Clearers
        void ClearMessagesFromQuote(string group);
        /// <summary>
        /// The group argument limits clearing to messages of one group in that scope.
        /// </summary>
        void ClearMessagesFromQuoteOption(string quoteOptionName, string group);
        void ClearMessagesFromPaymentOption(string quoteOptionName, string paymentOptionName, string group);
        void ClearMessagesFromProduct(string productUniqueID, string group);
        /// <summary>
        /// Removes messages at every level regardless of group.
        /// </summary>
        void ClearAllMessages();
    }
}
