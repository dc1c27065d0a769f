using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Codepad
{
    /// <summary>
    /// Asks for one value between Min and Max. With seconds the text is a time in seconds with
    /// up to three decimals and Value holds thousandths ("1.5" gives 1500), as SetTimer shows
    /// them. Without signed no minus sign is taken, and hex also takes "$" followed by hex digits.
    /// </summary>
    public class ValueDialog : DialogForm
    {
        public int Max { get; set; } = int.MaxValue;
        public int Min { get; set; }

        private bool Seconds;
        private bool Signed;
        private bool Hex;
        private TextBox ValueTextBox;

        public ValueDialog(bool seconds, bool signed, bool hex)
        {
            Seconds = seconds;
            Signed = signed;
            Hex = hex;

            var label = new Label { Text = "Value:", AutoSize = true, Location = new Point(12, 17) };
            ValueTextBox = new TextBox { Location = new Point(80, 14), Size = new Size(160, 23), TextAlign = HorizontalAlignment.Right };
            ValueTextBox.TextChanged += OnValueTextChanged;

            Controls.AddRange(new Control[] { label, ValueTextBox });
            AddButtons(new Point(74, 52), new Size(80, 28));
            ClientSize = new Size(254, 92);
            Font = new Font("Segoe UI", 9F);
        }

        /// <summary>
        /// The value shown at first; "..." (not read yet) leaves the box empty.
        /// </summary>
        public string Init
        {
            get { return ValueTextBox.Text; }
            set
            {
                ValueTextBox.Text = value != "..." ? value : "";
                ValueTextBox.SelectAll();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            // Min and Max are set after Init, so the check runs again here.
            base.OnShown(e);
            OnValueTextChanged(ValueTextBox, e);
        }

        public int[] Value
        {
            get
            {
                TryParseValue(ValueTextBox.Text, out int value);
                return new int[] { value };
            }
        }

        private bool TryParseValue(string text, out int value)
        {
            value = 0;
            var sign = Signed ? NumberStyles.AllowLeadingSign : NumberStyles.None;
            if (Hex && text.StartsWith("$"))
            {
                return int.TryParse(text.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
            }
            if (Seconds)
            {
                if (double.TryParse(text, sign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double seconds)
                    && Math.Abs(seconds * 1000) <= int.MaxValue)
                {
                    value = (int)Math.Round(seconds * 1000);
                    return true;
                }
                return false;
            }
            return int.TryParse(text, sign, CultureInfo.InvariantCulture, out value);
        }

        private void OnValueTextChanged(object sender, EventArgs e)
        {
            // Like RegisterDialog: a value that doesn't parse or lies outside Min..Max turns the
            // box orange and disables OK.
            bool valid = TryParseValue(ValueTextBox.Text, out int value) && value >= Min && value <= Max;
            ValueTextBox.BackColor = valid ? SystemColors.Window : Color.Orange;
            OKBtn.Enabled = valid;
        }
    }
}
