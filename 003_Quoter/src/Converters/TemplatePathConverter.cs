using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Quoter.Converters;

/// <summary>
/// Converts path to be storable by replacing the TemplateFolder with a place holder and then converting back to a full path
/// </summary>
public class TemplatePathConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		string valstr = value as string;
		if (valstr != null)
		{
			// Replace the template folder path with %templatefolder%
			string templateFolder = Global.TemplateFolder;

			// Only a leading match is replaced, e.g. TemplateFolder + "\\a.docx" becomes
			// "%templatefolder%\\a.docx"; paths elsewhere pass through unchanged.
			if (valstr.StartsWith(templateFolder))
			{
				valstr = valstr.Substring(templateFolder.Length);
				valstr = "%templatefolder%" + valstr;
			}
		}
		return valstr;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		string valstr = value as string;
		if (valstr != null)
		{
			// Restores the full path from the folder current at read time, so stored paths follow
			// a moved template folder.
			if (valstr.StartsWith("%templatefolder%"))
			{
				string templateFolder = Global.TemplateFolder;
				valstr = valstr.Substring("%templatefolder%".Length);
				valstr = templateFolder + valstr;
			}
		}
		return valstr;
	}
}
