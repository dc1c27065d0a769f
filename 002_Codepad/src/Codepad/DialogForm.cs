using System.Drawing;
using System.Windows.Forms;

namespace Codepad
{
    /// <summary>
    /// The frame the IDE's dialogs share: a fixed border without maximize and minimize boxes, not
    /// in the taskbar, centred on the owner. AddButtons puts OK and Cancel side by side as the
    /// Enter and Escape buttons, AddRow a label with its control.
    /// </summary>
    public class DialogForm : Form
    {
        protected Button OKBtn;

        public DialogForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// OK at location and Cancel 6 pixels to the right of it, both of the given size.
        /// </summary>
        protected void AddButtons(Point location, Size size)
        {
            OKBtn = new Button { Text = "OK", Location = location, Size = size, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Location = new Point(location.X + size.Width + 6, location.Y), Size = size, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { OKBtn, cancel });
            AcceptButton = OKBtn;
            CancelButton = cancel;
        }

        /// <summary>
        /// The label at the left edge and the control, width wide, at x 142, both at top.
        /// </summary>
        protected void AddRow(string text, Control control, int top, int width)
        {
            Controls.Add(new Label { Text = text, Location = new Point(12, top + 3), AutoSize = true });
            control.Location = new Point(142, top);
            control.Width = width;
            Controls.Add(control);
        }
    }
}
