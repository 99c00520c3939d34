/*
 * Defines one custom field: its name, default, sort order, target, type, combo items, help text,
 * category and numeric limits. ComboItems is a single string, and MinValue, MaxValue and Decimals
 * are nullable, so any of them may be absent.
 */
namespace SytaBex.Models;

public class CustomField
{
    public int idCustomField { get; set; }    
    public string Name { get; set; }
    public string Default { get; set; }
    public short? Sort { get; set; }
    public string AppliesTo { get; set; }
    public string FieldType { get; set; }
    public string ComboItems { get; set; }
    public string HelpText { get; set; }
    public string Category { get; set; }
    public short? AddsTo { get; set; }
    public decimal? MinValue { get; set; }
    public decimal? MaxValue { get; set; }
    public bool? Protected { get; set; }
    public bool? EditableWhileLocked { get; set; }
    public short? Decimals { get; set; }
}
