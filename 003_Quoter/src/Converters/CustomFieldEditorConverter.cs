/*
 * Two XAML converters for custom field editors: one turns a decimal-place count into a numeric
 * input mask, the other shows an editor only when the field's type belongs to the editor group
 * named in ConverterParameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Quoter.Converters;

public class NumericCustomFieldToMaskConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		int decimals = 2;

		if (value != null)
		{
			// Unboxing cast; a value that is not a boxed int throws here.
			decimals = (int)value;

			// Clamps to 0..20, so 25 gives "#15.20" and -1 gives "#15.0".
			if (decimals > 20) decimals = 20;
			else if (decimals < 0) decimals = 0;
		}
		else
		{
			// With no value, two decimals are used.
			return "#15.2";
		}
		return $"#15.{decimals}";
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}

public class CustomFieldDefaultEditorVisibilityConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		CustomFieldTypeEnum customFieldType;
		// A value that isn't the enum, or a missing parameter, always collapses the editor.
		if (value is CustomFieldTypeEnum && parameter != null)
		{
			customFieldType = (CustomFieldTypeEnum)value;
		}
		else
		{
			return Visibility.Collapsed;
		}


		bool result;
		// One editor group can cover several types: a Date field with "DateTime" is Visible, with
		// "Text" Collapsed; an unknown parameter collapses everything.
		switch (parameter.ToString())
		{
			case "Text":
				result = customFieldType switch
				{
					CustomFieldTypeEnum.Text => true,
					CustomFieldTypeEnum.MultiLine => true,
					CustomFieldTypeEnum.Combo => true,
					_ => false,
				};
				break;

			case "Numeric":
				result = customFieldType switch
				{
					CustomFieldTypeEnum.Numeric => true,
					_ => false,
				};
				break;

			case "DateTime":
				result = customFieldType switch
				{
					CustomFieldTypeEnum.DateTime => true,
					CustomFieldTypeEnum.Date => true,
					CustomFieldTypeEnum.Time => true,
					_ => false,
				};
				break;

			case "Check":
				result = customFieldType switch
				{
					CustomFieldTypeEnum.Check => true,
					_ => false,
				};
				break;

			default:
				result = false;
				break;
		}
		return result ? Visibility.Visible : Visibility.Collapsed;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}
