/*
 * Supplies no auto-complete values: every field request gets null.
 */
namespace Quoter.Integration
{
    class DefaultAutoCompleteProvider : IAutoCompleteProvider
    {
        public string[] GetAutoCompleteValues(object sender, string field)
        {
            return null;
        }
    }
}
