using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace VisuViewer
{
    /// <summary>
    /// Draws a page's items and turns clicks into register writes, page requests and value edits.
    /// The requests do nothing here; VisuPage passes them on to its host.
    /// </summary>
    public class VisuPageViewer : Control
    {
        public VisuPageInfo PageInfo { get; set; }

        public VisuPageItems PageItems { get; set; }

        private VisuPageButton PressedButton { get; set; }

        public VisuPageViewer(Control owner)
        {
            Parent = owner;
            Dock = DockStyle.Fill;
            BackColor = Color.White;
            DoubleBuffered = true;

            PageInfo = new VisuPageInfo(this);
            PageItems = new VisuPageItems(this);
        }

        /// <summary>
        /// Reads a page as the builder writes it: the page information, then the Objects[...] list.
        /// </summary>
        public void ReadFromString(string page)
        {
            int index = page.IndexOf("Objects[");

            if (page.StartsWith("FrontendVisuPage") && index > 0)
            {
                PageInfo.ReadFromString(page.Substring(0, index));
                PageItems.RemoveAllItems();
                PageItems.ReadFromString(page.Substring(index));
            }
        }

        public void UpdateItems(long cycletime)
        {
            foreach (VisuPageItem item in PageItems)
            {
                item.UpdateItem(cycletime);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            foreach (VisuPageItem item in PageItems)
            {
                item.DrawItem(e.Graphics, ClientRectangle);
            }
        }

        //
        // Mouse: a button writes its register when pressed and shows its page when released
        //
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            VisuPageItem item = PageItems.FindItem(e.Location);

            if (item is VisuPageButton button)
            {
                ButtonItemProperties properties = button.ButtonProperties;

                PressedButton = button;
                button.Down = true;
                Invalidate();

                if (properties.Register > 0)
                {
                    // Set always sets the bit, Toggle inverts the state last read
                    int value = (properties.Mode == ItemButtonMode.Toggle && button.InternalState) ? 0 : 1;

                    OnWriteRegister(new RegisterRequestArgs(PageInfo.Device, properties.Register, properties.Bitnum, value));
                }
            }
            else if (item is VisuPageValue value && value.ValueProperties.Editor == ItemValueEditor.Keypad)
            {
                EditValue(value);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (PressedButton != null)
            {
                VisuPageButton button = PressedButton;

                PressedButton = null;
                button.Down = false;
                Invalidate();

                if (button.ButtonProperties.Show != "")
                    OnPageRequest(new PageRequestArgs(button.ButtonProperties.Show));
            }
        }

        /// <summary>
        /// Asks for a new value and writes it back through offset and factor, the reverse of the
        /// display: a shown 2.5 with offset 1000 and factor 0.01 writes 1250.
        /// </summary>
        private void EditValue(VisuPageValue value)
        {
            ValueItemProperties properties = value.ValueProperties;
            Form keypad = new Form();
            TextBox input = new TextBox();
            Button ok = new Button();

            keypad.Text = properties.Name;
            keypad.FormBorderStyle = FormBorderStyle.FixedDialog;
            keypad.StartPosition = FormStartPosition.CenterParent;
            keypad.MinimizeBox = false;
            keypad.MaximizeBox = false;
            keypad.ClientSize = new Size(200, 70);
            input.Bounds = new Rectangle(10, 10, 180, 20);
            input.Text = value.Value;
            ok.Bounds = new Rectangle(115, 38, 75, 25);
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            keypad.Controls.Add(input);
            keypad.Controls.Add(ok);
            keypad.AcceptButton = ok;

            if (keypad.ShowDialog(this) == DialogResult.OK &&
                double.TryParse(input.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
            {
                double factor = Convert.ToDouble(properties.Factor, CultureInfo.InvariantCulture);

                value.WriteRegister(properties.Register, (int)Math.Round(number / factor + properties.Offset));
            }
            keypad.Dispose();
        }

        //
        // Requests, answered by the derived page
        //
        public virtual void OnPageRequest(PageRequestArgs e) { }

        public virtual void OnImageRequest(ImageRequestArgs e) { }

        public virtual void OnReadRegister(RegisterRequestArgs e) { }

        public virtual void OnWriteRegister(RegisterRequestArgs e) { }

        protected virtual void OnConnectRequest(ConnectRequestArgs e) { }
    }
}
