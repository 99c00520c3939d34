/*
 * Holds one imported field change (the property, its display name, the new value and the kind of
 * change) and formats it as "Property = Value".
 */
namespace Quoter.ImportExport
{
	public class ImportChangeItem
	{
		public enum ImportChangeType
		{
			Changed = 0,
			New = 1,
			Deleted = 2,
			ParentChanged = 3
		}
		public ImportChangeItem() { }
		public string Property { get; set; }
		public string PropertyName { get; set; }
		public string Value { get; set; }
		public ImportChangeType ChangeType { get; set; }
		public override string ToString()
		{
			return string.Format("{0} = {1}", Property, Value);
		}
	}
}
