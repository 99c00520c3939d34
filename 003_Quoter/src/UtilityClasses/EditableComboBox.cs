using System.Windows.Controls;

namespace Quoter.UtilityClasses;

/// <summary>
/// The editable combo box of the product editor (category and tree category); EditableComboBoxLength
/// limits the length of its text.
/// </summary>
public class EditableComboBox : ComboBox
{
}
