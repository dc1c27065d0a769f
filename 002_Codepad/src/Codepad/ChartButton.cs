/*
 * Draws a rounded button with a centred caption onto a caller's Graphics, and tracks whether the
 * mouse is over it. Draw places the button at its Left/Top offset inside the bounds it is given.
 * Contains and MouseOver test points against Left/Top alone, so hit-test points must be relative
 * to the same origin as those bounds. MouseOver flips Highlight and reports the change so the
 * caller can repaint, and Draw then swaps in the highlight brush and pen.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Codepad
{
    public class ChartButton
    {
        private readonly Control Parent;

        public int Top { get; set; }
        public int Left { get; set; }
        public int Width { get; set; } = 50;
        public int Height { get; set; } = 50;

        public bool Highlight { get; set; }
        public string Caption { get; set; } = "";
        public System.Drawing.Font Font { get; set; } = new System.Drawing.Font("Segoe UI", 9.0f);

        public ChartButton(Control parent, int top, int left, int width, int height, string text = "")
        {
            Parent = parent;
            Top = top;
            Left = left;
            Width = width;
            Height = height;
            Caption = text;
        }

        /// <summary>
        /// Builds the outline from four quarter arcs, each drawn in a square of side 2*radius
        /// placed in one corner, going clockwise from the top-left. CloseFigure adds the closing
        /// edge. With radius 4, each corner square is 8x8. A negative radius gives a plain
        /// rectangle instead.
        /// </summary>
        private GraphicsPath RoundRect(System.Drawing.Rectangle bounds, int radius)
        {
            int diameter = radius * 2;
            System.Drawing.Size size = new System.Drawing.Size(diameter, diameter);
            System.Drawing.Rectangle arc = new System.Drawing.Rectangle(bounds.Location, size);
            GraphicsPath path = new GraphicsPath();
            if (diameter >= 0)
            {
                // top left arc  
                path.AddArc(arc, 180f, 90f);
                // top right arc  
                arc.X = bounds.Right - diameter;
                path.AddArc(arc, 270f, 90f);
                // bottom right arc  
                arc.Y = bounds.Bottom - diameter;
                path.AddArc(arc, 0f, 90f);
                // bottom left arc 
                arc.X = bounds.Left;
                path.AddArc(arc, 90f, 90f);
                path.CloseFigure();
            }
            else
                path.AddRectangle(bounds);
            return path;
        }

        public void Draw(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds)
        {
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(bounds.Left + Left, bounds.Top + Top, Width, Height);
            using System.Drawing.StringFormat stringFormat = new System.Drawing.StringFormat();
            using GraphicsPath roundRect = RoundRect(rect, 4);
            // The default fill is near-white with alpha 0xAF, so the background shows through.
            // This brush and the pen below can be reassigned for highlighting, and a using
            // variable cannot be reassigned, so both are disposed by hand at the end.
            System.Drawing.Brush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(0xAF, 0xF5, 0xF5, 0xF5));
            using System.Drawing.Brush fontBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.LightGray, 1.5f); 

            // Centres the caption both horizontally and vertically inside rect.
            stringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
            stringFormat.Alignment = System.Drawing.StringAlignment.Center;

            if (Highlight)
            {
                // The default pair is disposed before the variables are overwritten with the
                // highlight brush and pen.
                brush.Dispose();
                pen.Dispose();
                brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(0xAF, System.Drawing.SystemColors.GradientInactiveCaption));
                pen = new System.Drawing.Pen(System.Drawing.SystemColors.HotTrack);
            }

            graphics.FillPath(brush, roundRect);
            graphics.DrawPath(pen, roundRect);
            graphics.DrawString(Caption, Font, fontBrush, rect, stringFormat);
            brush.Dispose();
            pen.Dispose();
        }

        public bool Contains(System.Drawing.Point point)
        {
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(Left, Top, Width, Height);
            return rect.Contains(point);
        }

        /// <summary>
        /// Returns true only when Highlight changes: entering sets it and leaving clears it.
        /// Staying inside or staying outside returns false, so callers need to redraw only on a
        /// change.
        /// </summary>
        public bool MouseOver(System.Drawing.Point point)
        {
            if (Contains(point))
            {
                if (!Highlight)
                {
                    Highlight = true;
                    return true;
                }
            }
            else if (Highlight)
            {
                Highlight = false;
                return true;
            }
            return false;
        }
    }
}
