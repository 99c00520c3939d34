/*
 * Links one spreadsheet column to the client field it imports into.
 */
namespace Quoter.ImportExport.Clients;

public class FieldMapItem
{
    public string SourceField { get; set; }
    public string DestinationField { get; set; }
    public int SourceColumnIndex { get; set; }
}
