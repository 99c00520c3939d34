/*
 * Returns the Description attribute text declared on an ApiType enum member, or an empty string
 * when it has none.
 */
namespace DocuSign.SDK;

public static class ApiTypeExtensions
{
    public static string ToKeywordString(this ApiType val)
    {
        var attributes = (System.ComponentModel.DescriptionAttribute[])val.GetType().GetField(val.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
        return attributes.Length > 0 ? attributes[0].Description : string.Empty;
    }
}
