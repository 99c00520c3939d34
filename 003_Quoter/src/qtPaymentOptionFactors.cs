/*
 * Maps deal-value brackets to factors: a dictionary keyed by upper bound is loaded from and saved
 * as JSON, and ResolveFactor picks the factor of the smallest bound at or above a deal value,
 * recording or throwing an error when none fits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

using SytaBex.Models.CalculationMessages;
using Newtonsoft.Json.Serialization;
using static System.Net.Mime.MediaTypeNames;

namespace Quoter
{
    public class qtPaymentOptionFactors
    {
        public class FactorLookupException : Exception
        {
            public FactorLookupException(string message) : base(message)
            {}
        }

        private Dictionary<double, double> _factorArray;

        private bool _errorCondition;
        public bool ErrorCondition => _errorCondition;

        private string _errorMessage;
        public string ErrorMessage => _errorMessage;

        public IEnumerable<double> FactorBrackets => _factorArray.Keys.Where(k => k != 0).OrderBy(k => k);

        public IEnumerable<double> FactorValues => _factorArray.Where(k => k.Key != 0).OrderBy(k => k.Key).Select(kvp => kvp.Value);

        public qtPaymentOptionFactors()
        {
            // A single bracket with no upper limit makes every deal value resolve to 1.
            _factorArray = new Dictionary<double, double> { [double.PositiveInfinity] = 1 };
        }

        public qtPaymentOptionFactors(string jsonArray) : this()
        {
            try
            {
                // JSON null keeps the default bracket; a parse failure keeps it too and records
                // the error.
                _factorArray = JsonConvert.DeserializeObject<Dictionary<double, double>>(jsonArray) ?? _factorArray;
            }
            catch (Exception ex)
            {
                _errorCondition = true;
                _errorMessage = "Couldn't load factors: " + ex.Message;
            }
        }

        public double ResolveFactor(double dealValue, bool throwOnError = true)
        {
            _errorCondition = false;
            _errorMessage = null;

            // Example: brackets 10000→1.2, 50000→1.1, infinity→1.0; a deal of 25000 gets 1.1, and
            // exactly 10000 gets 1.2.
            foreach (var kvp in _factorArray.OrderBy(k => k.Key))
            {
                if (kvp.Key >= dealValue)
                    return kvp.Value;
            }

            // Reached only when every bound is below the deal value or the table is empty, as
            // after Clear.
            _errorCondition = true;
            _errorMessage = "Unable to determine factor to use for deal value of " + dealValue.ToString("n2");

            if (throwOnError)
                throw new FactorLookupException(_errorMessage);

            return 0;
        }

        public void Clear()
        {
            _factorArray.Clear();
        }

        public void SetFactor(double level, double factor)
        {
            _factorArray[level] = factor;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(_factorArray);
        }
    }
}
