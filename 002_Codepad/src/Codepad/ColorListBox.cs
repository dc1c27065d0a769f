using System;
using System.Drawing;
using System.Windows.Forms;

namespace Codepad
{
    // ColorListBox is a list box of file names with colors & line numbers
    internal class ColorListBox : FastListBox
    {
        // colors all items in the box based on an identifying tag
        protected ToolStripMenuItem ClearMenuItem;
        protected ToolStripMenuItem GotoMenuItem;
        public string ErrorTag { get; set; }
        /// <summary>
        /// Both tags are matched as plain substrings of an item's text, and null turns that
        /// colouring off.
        /// </summary>
        public string FileTag { get; set; }
        public event FileSelectHandler FileSelected;

        public ColorListBox(Control parent)
        {
            Parent = parent;
            Dock = DockStyle.Fill;
            // Variable owner drawing makes the list call OnMeasureItem for each item and
            // OnDrawItem when painting.
            DrawMode = DrawMode.OwnerDrawVariable;
            BackColor = SystemColors.Window;
            this.BorderStyle = BorderStyle.None;
            HorizontalScrollbar = true;

            GotoMenuItem = new ToolStripMenuItem("&Goto Source");
            GotoMenuItem.Click += OnGotoSourceClick;
            GotoMenuItem.ImageTransparentColor = System.Drawing.Color.White;
            GotoMenuItem.Padding = new Padding(0, 1, 0, 1);
            GotoMenuItem.Margin = new Padding(0, 1, 0, 1);

            ClearMenuItem = new ToolStripMenuItem("&Clear All", Properties.Resources.Delete);
            ClearMenuItem.Click += OnClearAllClick;
            ClearMenuItem.ImageTransparentColor = System.Drawing.Color.White;
            ClearMenuItem.Padding = new Padding(0, 1, 0, 1);
            ClearMenuItem.Margin = new Padding(0, 1, 0, 1);

            // Prepare context menu
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Items.Add(GotoMenuItem);
            // A "-" entry becomes a separator between the two commands.
            ContextMenuStrip.Items.Add("-");
            ContextMenuStrip.Items.Add(ClearMenuItem);
            ContextMenuStrip.Opening += OnContextMenuOpening;
            ContextMenuStrip.Renderer = new ToolStripProfessionalRenderer(new Themes.ThemeColorTable());
            ContextMenuStrip.ImageScalingSize = new System.Drawing.Size(16, 16);
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            // work out what size the item should be
            string text = Items[e.Index].ToString() + " ";
            // ToSize drops fractions, so a width of 120.7 becomes 120; the appended space adds
            // width beyond the text itself.
            System.Drawing.Size size = e.Graphics.MeasureString(text, Font).ToSize();

            // if necessary make the bars of the listbox wider so as not to hide any text
            if(HorizontalExtent < size.Width)
            {
                // The extent only ever grows here, to the widest item measured; ClearAll resets
                // it.
                HorizontalExtent = size.Width;
            }
            // add some extra height to the item
            e.ItemHeight = size.Height + 1;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // Zero-width or zero-height bounds draw nothing, and index -1 draws an empty row.
            if(e.Bounds.Width > 0)
            {
                if(e.Bounds.Height > 0)
                {
                    // Drawing goes into a buffer the size of the item and reaches the screen
                    // through Render.
                    using BufferedGraphics bG = BufferedGraphicsManager.Current.Allocate(e.Graphics, e.Bounds);
                    // Mono's buffer doesn't shift its drawing to the bounds as .NET's does.
                    if (Type.GetType("Mono.Runtime") != null) bG.Graphics.TranslateTransform(-e.Bounds.X, -e.Bounds.Y);

                    System.Drawing.Rectangle itemRect = new System.Drawing.Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                    using SolidBrush foreBrush = new SolidBrush(System.Drawing.Color.Navy);
                    using SolidBrush backBrush = new SolidBrush(BackColor);

                    // string of the text to draw
                    string text = e.Index >= 0 ? Items[e.Index].ToString() : "";

                    // Override items that are errors
                    if(ErrorTag != null && text.IndexOf(ErrorTag) >= 0)
                    {
                        // Error lines take precedence over file lines: red text, or white on red
                        // when selected.
                        if((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                        {
                            backBrush.Color = System.Drawing.Color.Red;
                            foreBrush.Color = System.Drawing.Color.White;
                        }
                        else
                        {
                            foreBrush.Color = System.Drawing.Color.Red;
                        }
                    }
                    else // Otherwise require selection
                    {
                        if((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                        {
                            backBrush.Color = System.Drawing.Color.DarkGray;
                            foreBrush.Color = System.Drawing.Color.White;
                        }
                        else
                        {
                            // file names (with a path)
                            if(FileTag != null && text.IndexOf(FileTag) >= 0)
                            {
                                // Unselected file lines turn black, and lines matching neither tag
                                // keep the navy default.
                                foreBrush.Color = System.Drawing.Color.Black;
                            }
                        }
                    }

                    // draw text
                    bG.Graphics.FillRectangle(backBrush, itemRect);
                    bG.Graphics.DrawString(text, e.Font, foreBrush, itemRect.Left + 2, itemRect.Top + 1);
                    bG.Render();
                    // Mono draws the buffer only once the target is flushed.
                    e.Graphics.Flush();
                }
            }
        }

        // Does the selected line contain a file name and line number?
        private bool IsFileItem(string item)
        {
            int indexOpenParan = item.IndexOf("(");
            int indexCloseParan = item.IndexOf("):");
            // Goto is enabled for "main.c(12): x", but also when the bracketed part is not a
            // number, in which case ItemSelected does nothing.
            return (indexOpenParan >= 0 && indexCloseParan > indexOpenParan); // General pattern "File(Line)"
        }

        // Called when a selection is selected, perhaps open file
        protected void ItemSelected()
        {
            if(this.SelectedIndex >= 0 && this.SelectedIndex < Items.Count)
            {
                // remove spaces from beginning of item
                string selected = Items[this.SelectedIndex].ToString().TrimStart(new char[] { ' ' });

                // see if there is a filename and a line number (bracketed)
                int indexOpenParan = selected.IndexOf("(");
                int indexCloseParan = selected.IndexOf("):");
                if(indexOpenParan >= 0 && indexCloseParan > indexOpenParan)
                {
                    string filename = selected.Substring(0, indexOpenParan); // File name is before "("
                    int lineNumber;     // Line nubmer is within "(" & ")"

                    bool isNumber = int.TryParse(selected.Substring(indexOpenParan + 1, indexCloseParan - indexOpenParan - 1), out lineNumber);

                    if(isNumber == true && FileSelected != null)
                    {
                        // The column is always 1, and nothing is raised without a subscriber.
                        FileSelected(this, new FilePosEventArgs(filename, lineNumber, 1));
                    }
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // If clicking right mouse, select the item too
            if(e.Button == MouseButtons.Right)
            {
                // Below the last item IndexFromPoint returns -1, which passes the check and clears
                // the selection, so Goto is then disabled.
                int index = this.IndexFromPoint(e.Location);
                if(index < Items.Count)
                    this.SelectedIndex = index;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            ItemSelected();
            base.OnMouseDoubleClick(e);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Return jumps to the source after the base handler has run.
            base.OnKeyDown(e);
            if(e.KeyCode == Keys.Return)
            {
                ItemSelected();
            }
        }

        private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool hasItems = Items.Count > 0;
            bool hasFile = false;
            if(this.SelectedIndex >= 0)
            {
                string text = Items[this.SelectedIndex].ToString();
                hasFile = IsFileItem(text);
            }
            ClearMenuItem.Enabled = hasItems;
            GotoMenuItem.Enabled = hasFile;
        }
        private void OnGotoSourceClick(object sender, EventArgs e) { ItemSelected(); }
        private void OnClearAllClick(object sender, EventArgs e) { ClearAll(); }

        public void ClearAll()
        {
            this.Items.Clear();
            // Reset here because OnMeasureItem never shrinks the extent.
            HorizontalExtent = 0;
        }
    }
}
