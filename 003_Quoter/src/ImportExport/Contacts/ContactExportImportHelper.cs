/*
 * Builds CSV text for client contacts. CSVHeaders gives the header row, ExportFields yields one
 * record's client and contact values in column order, and ExportLine formats those values into one
 * text line.
 */
using System.Collections.Generic;
using System.Text;

namespace Quoter.ImportExport.Contacts;

internal static class ContactExportImportHelper
{
    /// <summary>
    /// These 18 column names must stay in the same order as the values from ExportFields, or the
    /// columns shift.
    /// </summary>
    public static string CSVHeaders() =>
        "ClientID,ClientName,ContactID,ContactFirstName,ContactLastName,Salutation,Email,Phone,MobileNumber,ContactPosition,Department,PhysicalAddress,PostalAddress,DeliveryAddress,Notes,IsPrimary,IsAlternate,IsActive";

    /// <summary>
    /// Yields each value lazily; adding or reordering a value needs a matching change to
    /// CSVHeaders.
    /// </summary>
    public static IEnumerable<object> ExportFields(ClientView.ClientViewModel client, qtClientContact contact)
    {
        yield return client.idClient;
        yield return client.ClientName;
        yield return contact.idClientContact;
        yield return contact.ContactFirstName;
        yield return contact.ContactLastName;
        yield return contact.Salutation;
        yield return contact.Email;
        yield return contact.Phone;
        yield return contact.MobileNumber;
        yield return contact.ContactPosition;
        yield return contact.Department;
        yield return contact.PhysicalAddress;
        yield return contact.PostalAddress;
        yield return contact.DeliveryAddress;
        yield return contact.Notes;
        yield return contact.IsPrimary;
        yield return contact.IsAlternate;
        yield return contact.IsActive;
    }

    public static string ExportLine(ClientView.ClientViewModel client, qtClientContact contact)
    {
        var sb = new StringBuilder();
        foreach (var field in ExportFields(client, contact))
        {
            // A string is quoted with its inner quotes doubled, so a"b becomes "a""b". A boolean
            // becomes TRUE or FALSE. A null fails both type tests and writes nothing before its
            // comma.
            if (field is string s)
                sb.AppendFormat("\"{0}\",", s.Replace("\"", "\"\""));
            else if (field is bool b)
                sb.AppendFormat("{0},", b ? "TRUE" : "FALSE");
            else
                sb.AppendFormat("{0},", field);
        }
        return sb.ToString();
    }
}
