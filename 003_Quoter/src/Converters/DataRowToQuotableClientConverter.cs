/*
 * Returns a boxed bool telling whether a quote row is one the signed-in user may work on, based on
 * its user and team assignment columns; any value that isn't a FormattingDataRow gives false.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Quoter.Extensions;

namespace Quoter.Converters;

public class DataRowToQuotableClientConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		Integration.FormattingDataRow row = value as Integration.FormattingDataRow;
		if (row != null)
		{
			bool isMyQuote = row["AssignedToUser"].SafeToInt32() == Global.APIClient.Session.User.UserID;
			// With no session team the right side is null, so the comparison is false.
			bool isMyTeam = (row["AssignedToTeam"].SafeToInt32() == Global.APIClient.Session.Team?.idTeam);
			// Both assignment columns must be DBNull for the row to count as unassigned.
			bool isUnassigned = row["AssignedToUser"] == DBNull.Value && row["AssignedToTeam"] == DBNull.Value;
			if (isMyQuote || isMyTeam || isUnassigned) return true;
			else return false;
		}
		else return false;
	}

	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}
