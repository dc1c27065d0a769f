using System;
using System.Windows.Forms;

namespace Codepad
{
    // ListBox with DrawMode = OwnerDrawVariable is very slow with lots of items
    // This ListBox will only MeasureItem & DrawItem the items in the update/ClipRectangle
    internal class FastListBox : ListBox
    {
        public FastListBox()
        {
            DoubleBuffered = true;
            // UserPaint makes the control raise OnPaint instead of letting the native list draw
            // itself, and double buffering keeps repaints from flickering.
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Orientation.Horizontal and Vertical are 0 and 1, the same values as SB_HORZ and SB_VERT.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetScrollPos(IntPtr hWnd, Orientation nBar);

        protected override void OnPaint(PaintEventArgs e)
        {
            // OnPaint(): paint background
            //            fill un-updated area & find remaining (update/clip) region
            using System.Drawing.Region updateArea = new System.Drawing.Region(e.ClipRectangle);
            using System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(BackColor);
            // The whole clip rectangle is cleared first, so space below the last item shows the
            // back colour.
            e.Graphics.FillRegion(brush, updateArea);

            if(Items.Count > 0)
            {
                for(int i = 0; i < Items.Count; i++)
                {
                    // OnPaint(): only process the rectangle of the item
                    System.Drawing.Rectangle itemRect = GetItemRectangle(i);
                    if(e.ClipRectangle.IntersectsWith(itemRect))
                    {
                        // X becomes the negative horizontal scroll position, so at position 40
                        // drawing starts at -40 and scrolled-off text falls left of the control.
                        // Mono has no user32 GetScrollPos; there the items are drawn unscrolled.
                        try { itemRect.X = -GetScrollPos(Handle, Orientation.Horizontal); } catch (EntryPointNotFoundException) { }

                        // (draw item) ... like base.OnPaint() DrawItems part, but only for a given item
                        if((SelectionMode == SelectionMode.One && SelectedIndex == i) ||
                            (SelectionMode == SelectionMode.MultiSimple && SelectedIndices.Contains(i)) ||
                            (SelectionMode == SelectionMode.MultiExtended && SelectedIndices.Contains(i)))
                        {
                            // With SelectionMode.None no item is ever drawn as selected.
                            OnDrawItem(new DrawItemEventArgs(e.Graphics, Font, itemRect, i, DrawItemState.Selected, ForeColor, BackColor));
                        }
                        else
                        {
                            OnDrawItem(new DrawItemEventArgs(e.Graphics, Font, itemRect, i, DrawItemState.Default, ForeColor, BackColor));
                        }

                        // OnPaint(): we draw the item but we don't forget about the update area
                        updateArea.Complement(itemRect);
                    }
                }
            }

            base.OnPaint(e);
        }
    }
}
