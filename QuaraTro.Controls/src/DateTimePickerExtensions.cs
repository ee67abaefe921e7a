using System;

using WinForms = System.Windows.Forms;


namespace QuaraTro.Controls
{
	public static class DateTimePickerExtensions
	{
		#region Methods

		/// <summary>
		/// Allows setting the min and max date of the date time picker without the individual single exceptions.
		/// </summary>
		/// <param name="a_minDate">minimal date</param>
		/// <param name="a_maxDate">maximal date</param>
		///<exception cref="ArgumentException">min date greater max date or given dates out of allowed range</exception>
		public static void SetDateRange (this WinForms::DateTimePicker a_dateTimePicker, DateTime a_minDate, DateTime a_maxDate)
		{
			if(a_minDate > a_maxDate) {
				throw new ArgumentException("The minimal value must not be larger than the maximal value.", "a_minDate");
			}
			if(a_minDate < WinForms::DateTimePicker.MinimumDateTime) {
				throw new ArgumentException("The given minimal date is less than the allowed total minimum.", "a_minDate");
			}
			if(a_maxDate > WinForms::DateTimePicker.MaximumDateTime) {
				throw new ArgumentException("The given maximal date is greater than the allowed total maximum.", "a_maxDate");
			}

			// Widen MaxDate to the control's ceiling first, so that setting MinDate cannot exceed
			// the current MaxDate and throw. Without this, moving to a range entirely after the
			// old one would fail.
			a_dateTimePicker.MaxDate = WinForms::DateTimePicker.MaximumDateTime;
			// MinDate is set before MaxDate, so MaxDate is never below MinDate. The earlier checks
			// guarantee min <= max, so the final assignment holds.
			a_dateTimePicker.MinDate = a_minDate;
			a_dateTimePicker.MaxDate = a_maxDate;
		}

		/// <summary>
		/// Allows setting the min, max and current date of the date time picker without the individual single exceptions.
		/// </summary>
		/// <param name="a_minDate">minimal date</param>
		/// <param name="a_maxDate">maximal date</param>
		///<exception cref="ArgumentException">min date greater max date or given dates out of allowed range</exception>
		public static void SetDateRangeAndValue (this WinForms::DateTimePicker a_dateTimePicker, DateTime a_minDate, DateTime a_maxDate, DateTime a_value)
		{
			// Checked before any property is touched, so a value outside the range leaves the
			// picker unchanged.
			if(a_value > a_maxDate || a_value < a_minDate) {
				throw new ArgumentException("The given value must be in the given range.", "a_value");
			}

			SetDateRange(a_dateTimePicker, a_minDate, a_maxDate);
			// Value is set only after the new range is in place, so it is accepted.
			a_dateTimePicker.Value = a_value;
		}

		#endregion Methods
	}
}
