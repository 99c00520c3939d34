namespace QuoteTemplateGenerator.Services
{
    /// <summary>
    /// Forms the value for a particular form field
    /// </summary>
    public interface IFormFieldValueService
    {
        /// <summary>
        /// Forms a draft value or return a blank string
        /// </summary>
        /// <param name="fieldName">Field name</param>
        /// <returns>Draft string value or a blank string</returns>
        string FormValue(string fieldName);
    }
}
