using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Quoter.Converters;

/// <summary>
/// Leaves the shown value as it is; a selection cleared to null is written back as an empty string
/// to string properties.
/// </summary>
public class NullStringConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return value;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value == null && targetType == typeof(string))
			return string.Empty;
		return value;
	}
}

/// <summary>
/// The client mode as the toggle's checked state: a bool as it is, an enum value as true when it is
/// not its zero member. Back, the checked state becomes the enum's 1 or 0 member.
/// </summary>
public class ClientModeConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is bool b)
			return b;
		if (value is Enum)
			return System.Convert.ToInt64(value) != 0;
		return false;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is bool b && targetType.IsEnum)
			return Enum.ToObject(targetType, b ? 1 : 0);
		return value;
	}
}

/// <summary>
/// values[0]: the view model's IsClientNameEditMode; values[1]: the client mode as a bool. The
/// button that edits the picked client's name shows while the name is not being edited, unless the
/// client mode is false.
/// </summary>
public class ActClientEditVisibilityConverter : IMultiValueConverter
{
	public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
	{
		bool editMode = values.Length > 0 && values[0] is true;
		bool clientMode = !(values.Length > 1 && values[1] is false);
		return !editMode && clientMode ? Visibility.Visible : Visibility.Collapsed;
	}

	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}

/// <summary>
/// values[0]: the view model's IsClientNameEditMode; values[1]: the client mode as a bool. The
/// button that confirms the edited name shows while the name is being edited, unless the client
/// mode is false.
/// </summary>
public class ClientNameEditVisibilityConverter : IMultiValueConverter
{
	public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
	{
		bool editMode = values.Length > 0 && values[0] is true;
		bool clientMode = !(values.Length > 1 && values[1] is false);
		return editMode && clientMode ? Visibility.Visible : Visibility.Collapsed;
	}

	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}
