using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Codepad
{
    /// <summary>
    /// Asks for the clock's date and time, given and shown as SetDateTime decodes them
    /// ("dd.MM.yyyy", "HH:mm:ss"). Value holds them in the order the clock is read: seconds since
    /// midnight, seconds since 01.01.2000, day of the week (0 is Sunday).
    /// </summary>
    public class DateTimeDialog : DialogForm
    {
        private DateTimePicker DatePicker;
        private DateTimePicker TimePicker;

        public DateTimeDialog()
        {
            var dateLabel = new Label { Text = "Date:", AutoSize = true, Location = new Point(12, 17) };
            DatePicker = new DateTimePicker { Location = new Point(80, 14), Size = new Size(160, 23), Format = DateTimePickerFormat.Custom, CustomFormat = "dd.MM.yyyy" };
            var timeLabel = new Label { Text = "Time:", AutoSize = true, Location = new Point(12, 50) };
            TimePicker = new DateTimePicker { Location = new Point(80, 47), Size = new Size(160, 23), Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm:ss", ShowUpDown = true };

            Controls.AddRange(new Control[] { dateLabel, DatePicker, timeLabel, TimePicker });
            AddButtons(new Point(74, 86), new Size(80, 28));
            ClientSize = new Size(254, 126);
            Font = new Font("Segoe UI", 9F);
        }

        // Text that isn't a date or time ("...", "invalid date") keeps the current one.
        public string Date
        {
            get { return DatePicker.Value.ToString("dd.MM.yyyy"); }
            set
            {
                if (DateTime.TryParseExact(value, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                    DatePicker.Value = date;
            }
        }

        public string Time
        {
            get { return TimePicker.Value.ToString("HH:mm:ss"); }
            set
            {
                if (DateTime.TryParseExact(value, "HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
                    TimePicker.Value = DateTime.Today + time.TimeOfDay;
            }
        }

        public int[] Value
        {
            get
            {
                int time = (int)TimePicker.Value.TimeOfDay.TotalSeconds;
                int date = (int)(DatePicker.Value.Date - new DateTime(2000, 1, 1)).TotalSeconds + time;
                return new int[] { time, date, (int)DatePicker.Value.DayOfWeek };
            }
        }
    }
}
