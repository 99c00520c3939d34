using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Quoter.Converters;

/// <summary>
/// Converts a cron expression string to a human‑readable description using CronExpressionDescriptor.
/// </summary>
public sealed class CronExpressionToHumanReadableConverter : IValueConverter
{
	/// <summary>
	/// Converts the incoming cron expression (string) to a human‑readable description.
	/// If conversion fails, returns the exception message.
	/// </summary>
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Non-string values, including null, produce null.
		if (value is string cron)
		{
			try
			{
				// Parse errors are made to throw so the catch can show the message in place of a
				// description.
				return CronExpressionDescriptor.ExpressionDescriptor.GetDescription(
						cron,
						new CronExpressionDescriptor.Options
						{
							ThrowExceptionOnParseError = true,
						});
			}
			catch (Exception ex)
			{
				// The error text is displayed as the description, so the binding never fails on
				// bad input.
				return ex.Message;
			}
		}
		return null;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}

/// <summary>
/// Converts an indent level (int) to a Thickness margin for hierarchical indentation.
/// </summary>
public sealed class IndentLevelToMarginConverter : IValueConverter
{
	private const double IndentPerLevel = 16; // pixels

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Non-int values count as level 0, e.g. level 3 gives a left margin of 48.
		var indentLevel = value is int i ? i : 0;
		return new Thickness(indentLevel * IndentPerLevel, 0, 0, 0);
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}
