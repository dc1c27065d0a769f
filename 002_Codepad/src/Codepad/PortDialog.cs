/*
 * Edits a 16-bit port value and a 16-bit mask in two text boxes and returns them packed in one
 * int. Both boxes are checked by TryParseWord on every change; an entry that does not parse turns
 * its box orange, and OK stays disabled until both parse.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Codepad
{
    /// <summary>
    /// Asks for a port's 16 bits and the mask of the bits to change. Both take "$hex", "%binary"
    /// (spaces allowed, as SetPort shows it) or decimal. Value packs the mask into the upper and
    /// the bits into the lower 16 bits, the layout SetPort reads back.
    /// </summary>
    public class PortDialog : DialogForm
    {
        private TextBox ValueTextBox;
        private TextBox MaskTextBox;

        public PortDialog()
        {
            var valueLabel = new Label { Text = "Value:", AutoSize = true, Location = new Point(12, 17) };
            ValueTextBox = new TextBox { Location = new Point(80, 14), Size = new Size(180, 23), TextAlign = HorizontalAlignment.Right };
            var maskLabel = new Label { Text = "Mask:", AutoSize = true, Location = new Point(12, 50) };
            MaskTextBox = new TextBox { Location = new Point(80, 47), Size = new Size(180, 23), TextAlign = HorizontalAlignment.Right };
            ValueTextBox.TextChanged += OnValueTextChanged;
            MaskTextBox.TextChanged += OnValueTextChanged;

            Controls.AddRange(new Control[] { valueLabel, ValueTextBox, maskLabel, MaskTextBox });
            AddButtons(new Point(94, 86), new Size(80, 28));
            ClientSize = new Size(274, 126);
            Font = new Font("Segoe UI", 9F);
        }

        public string Init
        {
            get { return ValueTextBox.Text; }
            // The text "..." shows as an empty box; any other text is taken as given.
            set { ValueTextBox.Text = value != "..." ? value : ""; }
        }

        public ushort Mask
        {
            get
            {
                TryParseWord(MaskTextBox.Text, out int mask);
                return (ushort)mask;
            }
            // Writes all sixteen binary digits, so 0x00F0 becomes %0000000011110000, a form
            // TryParseWord accepts.
            set { MaskTextBox.Text = "%" + Convert.ToString(value, 2).PadLeft(16, '0'); }
        }

        public int[] Value
        {
            get
            {
                TryParseWord(ValueTextBox.Text, out int value);
                // Mask 0x00FF and value 0x0012 give 0x00FF0012, returned as the only element of
                // the array.
                return new int[] { (Mask << 16) | value };
            }
        }

        private bool TryParseWord(string text, out int value)
        {
            value = 0;
            // Spaces are dropped first, so grouped binary such as "%0000 1111" parses.
            text = text.Replace(" ", "");
            bool ok;
            if (text.StartsWith("$"))
            {
                ok = int.TryParse(text.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
            }
            else if (text.StartsWith("%"))
            {
                // One to sixteen digits after %; Trim strips 0 and 1 from both ends, so any other
                // character is left behind and fails the test.
                ok = text.Length > 1 && text.Length <= 17 && text.Substring(1).Trim('0', '1') == "";
                if (ok) value = Convert.ToInt32(text.Substring(1), 2);
            }
            else
            {
                // NumberStyles.None accepts digits only: no sign, blanks or separators.
                ok = int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value);
            }
            // Every form must land in 0..65535, so "$10000" parses but is rejected.
            return ok && value >= 0 && value <= ushort.MaxValue;
        }

        private void OnValueTextChanged(object sender, EventArgs e)
        {
            var textBox = sender as TextBox;
            bool valid = TryParseWord(textBox.Text, out int value);
            textBox.BackColor = valid ? SystemColors.Window : Color.Orange;
            OKBtn.Enabled = TryParseWord(ValueTextBox.Text, out value) && TryParseWord(MaskTextBox.Text, out value);
        }
    }
}
