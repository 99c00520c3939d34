/*
 * Clamps a bound value to a lower bound (MaxConverter) or an upper bound (MinConverter), taking
 * the bound from ConverterParameter when it converts to double and otherwise from the property;
 * for example, MaxConverter with value 5 and parameter "10" gives 10.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TB.ComponentModel;

namespace Quoter.Converters;

public class MaxConverter : IValueConverter
{
	public double MinValue { get; set; } = double.MinValue;

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// A value that can't be converted counts as 0, so MaxConverter then returns max(0, bound).
		double val = 0;
		double minVal;
		
		if (value.IsConvertibleTo<double>())
			val = value.To<double>();

		if (parameter.IsConvertibleTo<double>())
			minVal = parameter.To<double>();
		else
			minVal = MinValue;

		return Math.Max(val, minVal);
	}

	/// <summary>
	/// Passes the value back unchanged; the clamp is not undone.
	/// </summary>
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
}

public class MinConverter : IValueConverter
{
	/// <summary>
	/// Used only when ConverterParameter can't be converted to double.
	/// </summary>
	public double MaxValue { get; set; } = double.MaxValue;

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		double val = 0;
		double maxVal;
		
		if (value.IsConvertibleTo<double>())
			val = value.To<double>();

		if (parameter.IsConvertibleTo<double>())
			maxVal = parameter.To<double>();
		else
			maxVal = MaxValue;

		return Math.Min(val, maxVal);
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
}
