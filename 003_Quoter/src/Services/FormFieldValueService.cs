/*
 * Returns the value of the quote form item whose name equals the field name, or null when none
 * matches or when the lookup throws, as it does when two items share that name.
 */
using System;
using System.Linq;
using QuoteTemplateGenerator.Services;

namespace Quoter.Services;

public class FormFieldValueService(qtQuote quote) : IFormFieldValueService
{
    private readonly qtQuote _quote = quote;

    public string FormValue(string fieldName)
    {
        try
        {
            var formItem = _quote.FormItems.SingleOrDefault(item => item?.Name == fieldName);
            return formItem?.Value;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
