/*
 * Holds one currency's optional buffer percentage and turns buffer text into a culture-independent
 * number string within range. NormalisePercent is shared with the integration item, which uses it
 * for the global buffer too.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using Prism.Commands;

namespace Quoter.Plugins.AutoCurrencyUpdates
{
    public class CurrencyBufferViewModel : ViewModel
    {
        private string _Percent;

        public CurrencyBufferViewModel(string currencyCode, string percent)
        {
            CurrencyCode = currencyCode;
            _Percent = percent;
        }

        public string CurrencyCode { get; }

        /// <summary>
        /// Matches the key LoadSettings reads, so saved and loaded buffers line up.
        /// </summary>
        public string SettingName => CurrencyCode + "_Percent";

        public string Percent
        {
            get => _Percent;
            set => SetValue(ref _Percent, value);
        }

        internal static string NormalisePercent(string value, string label)
        {
            // Current culture is tried first, then invariant; under a comma-decimal culture "2.5"
            // fails the first parse, since thousands separators are not allowed, and the invariant
            // parse gives 2.5. Null or blank text fails both parses.
            if (!decimal.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out var percent)
                && !decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out percent))
                throw new ValidationException(label + " must be a number.");

            // The range is 0 up to but not including 100, so "100" is rejected and "99.9"
            // accepted.
            if (percent < 0 || percent >= 100)
                throw new ValidationException(label + " must be at least 0 and less than 100 percent.");

            // The invariant format stores the value the same way under any user culture.
            return percent.ToString(CultureInfo.InvariantCulture);
        }
    }
}
