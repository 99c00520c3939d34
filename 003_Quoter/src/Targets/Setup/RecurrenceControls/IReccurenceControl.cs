using System;

namespace Quoter.Targets.Setup.RecurrenceControls
{
	/// <summary>
	/// A recurrence pattern editor (weekly, monthly, yearly) inside RecurrenceEditControl.
	/// </summary>
	public interface IReccurenceControl
	{
		/// <summary>
		/// Writes the pattern the user chose, starting at dtStart, into the schedule being edited;
		/// false when the input is incomplete and the edit must not finish.
		/// </summary>
		bool SaveSettings(DateTime dtStart);
	}
}
