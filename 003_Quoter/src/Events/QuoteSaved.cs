/*
 * Prism event whose payload reports the outcome of saving a quote, built with the static Success
 * and Error helpers.
 */
using Prism.Events;

namespace Quoter.Events
{
    public class QuoteSaved : PubSubEvent<QuoteSaved.QuoteSaveDetails>
    {
        public class QuoteSaveDetails
        {
            public bool Success;
            public string Message;
            public qtQuote Quote;
        }

        /// <summary>
        /// Builds a successful result with no message, so Message stays null.
        /// </summary>
        public static QuoteSaveDetails Success(qtQuote quote)
        {
            return new QuoteSaveDetails { Quote = quote, Success = true };
        }

        /// <summary>
        /// Builds a failed result that keeps the quote together with the error message describing
        /// the failure.
        /// </summary>
        public static QuoteSaveDetails Error(qtQuote quote, string message)
        {
            return new QuoteSaveDetails { Quote = quote, Success = false, Message = message };
        }


    }

}
