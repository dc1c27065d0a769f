/*
 * Edits the four integer values of a drive, each in its own right-aligned text box. Every text
 * change re-checks its box, colours it orange when it isn't an integer, and enables OK only while
 * all four parse. Value returns the parsed numbers in box order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Codepad
{
    /// <summary>
    /// Asks for all four values of a drive; Value lists them in the order of the drive's rows:
    /// move, speed, slope, position.
    /// </summary>
    public class DriveDialog : DialogForm
    {
        private TextBox[] ValueTextBoxes = new TextBox[4];

        public DriveDialog()
        {
            string[] names = { "Move:", "Speed:", "Slope:", "Position:" };
            for (int i = 0; i < 4; i++)
            {
                Controls.Add(new Label { Text = names[i], AutoSize = true, Location = new Point(12, 17 + i * 33) });
                // Rows are 33 pixels apart, and each text box sits 3 pixels above its label.
                ValueTextBoxes[i] = new TextBox { Location = new Point(90, 14 + i * 33), Size = new Size(160, 23), TextAlign = HorizontalAlignment.Right };
                ValueTextBoxes[i].TextChanged += OnValueTextChanged;
                Controls.Add(ValueTextBoxes[i]);
            }
            AddButtons(new Point(84, 150), new Size(80, 28));
            ClientSize = new Size(264, 190);
            Font = new Font("Segoe UI", 9F);
        }

        // A value not read yet ("...") starts as 0.
        public new string Move { get { return ValueTextBoxes[0].Text; } set { ValueTextBoxes[0].Text = value != "..." ? value : "0"; } }
        public string Speed { get { return ValueTextBoxes[1].Text; } set { ValueTextBoxes[1].Text = value != "..." ? value : "0"; } }
        public string Slope { get { return ValueTextBoxes[2].Text; } set { ValueTextBoxes[2].Text = value != "..." ? value : "0"; } }
        public string Position { get { return ValueTextBoxes[3].Text; } set { ValueTextBoxes[3].Text = value != "..." ? value : "0"; } }

        public int[] Value
        {
            get
            {
                var values = new int[4];
                for (int i = 0; i < 4; i++)
                {
                    // A box that doesn't parse yields 0, since TryParse sets its output to 0 on
                    // failure.
                    int.TryParse(ValueTextBoxes[i].Text, out values[i]);
                }
                return values;
            }
        }

        private void OnValueTextChanged(object sender, EventArgs e)
        {
            var textBox = sender as TextBox;
            textBox.BackColor = int.TryParse(textBox.Text, out int value) ? SystemColors.Window : Color.Orange;
            // Null entries of the array, boxes not created yet, count as valid.
            OKBtn.Enabled = Array.TrueForAll(ValueTextBoxes, t => t == null || int.TryParse(t.Text, out value));
        }
    }
}
