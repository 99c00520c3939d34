namespace Quoter.ImportExport;

/// <summary>
/// Product import/export columns whose header is not a qtProduct property name (see
/// ProductExporter's header list), so the importer maps them by hand.
/// </summary>
public enum ProductColumn
{
	ProductNumber,
	Level,
	Name,
	FixedUnitCount
}
