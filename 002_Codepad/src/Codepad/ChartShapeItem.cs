/*
 * Draws a shape item as a filled rectangle in OffColor whose corners are rounded by Radius. The
 * rounding diameter is limited to the item's width and height. The rounded form is built from four
 * corner circles and two overlapping rectangles; with no rounding, a plain outlined and filled
 * rectangle is drawn.
 */
using System.Drawing;

namespace Codepad
{
	internal class ChartShapeItem : ChartPageItem
	{
		public ShapeItemProperties ShapeProperties { get; set; } = new ShapeItemProperties();

		public ChartShapeItem(ChartEditor editor) : base(editor)
		{
			HelpKey = "Shape";
			ItemProperties = ShapeProperties;
			ItemProperties.Top += Parent.VerticalScroll.Value;
			ItemProperties.Left += Parent.HorizontalScroll.Value;
		}

		public override string ToString()
		{
			var str = "Shape," + base.ToString();
			if (ShapeProperties.Register > 0)
			{
				str += "|Regs[" + ShapeProperties.Register + "]." + ShapeProperties.Bitnum;
			}

			return str;
		}

		public override string WriteToString()
		{
			var properties = ShapeProperties.WriteToString();
			return "Shape{\r\n" + properties + "}\r\n";
		}

		public override void DrawItem(Graphics graphics, Rectangle bounds)
		{
			var r = new Rectangle(bounds.Left + Position.X, bounds.Top + Position.Y, ShapeProperties.Width, ShapeProperties.Height);
			using Brush offbrush = new SolidBrush(ShapeProperties.OffColor);
			using Pen offpen = new Pen(offbrush, 1.5f);
			// For example, radius 10 on a 100x30 item gives diameter 20, while radius 30 gives 60,
			// which is cut to 30 by the height.
			var diameter = ShapeProperties.Radius * 2;
			if (diameter > r.Width)
			{
				diameter = r.Width;
			}

			if (diameter > r.Height)
			{
				diameter = r.Height;
			}

			if (diameter > 0)
			{
				var c0 = new Rectangle(r.Left, r.Top, diameter, diameter);
				// The right and bottom circles are placed 1 px further in from the edge.
				var c1 = new Rectangle(r.Right - diameter - 1, r.Top, diameter, diameter);
				var c2 = new Rectangle(r.Left, r.Bottom - diameter - 1, diameter, diameter);
				var c3 = new Rectangle(r.Right - diameter - 1, r.Bottom - diameter - 1, diameter, diameter);
				graphics.FillEllipse(offbrush, c0);
				graphics.FillEllipse(offbrush, c1);
				graphics.FillEllipse(offbrush, c2);
				graphics.FillEllipse(offbrush, c3);
				// One rectangle keeps the full height and is narrowed by diameter/2 on each side;
				// the other keeps the full width and is shortened by diameter/2 - 1 at the top and
				// bottom. With diameter 20 on 100x30, these are 80x30 and 100x12.
				r.Inflate(-diameter / 2, 0);
				graphics.FillRectangle(offbrush, r);
				r.Inflate(diameter / 2, (-diameter / 2) + 1);
				graphics.FillRectangle(offbrush, r);
			}
			else
			{
				// A zero or negative diameter gives square corners.
				graphics.DrawRectangle(offpen, r);
				graphics.FillRectangle(offbrush, r);
			}

			base.DrawItem(graphics, bounds);
		}
	}
}
