/*
 * Draws a value item as a box filled with Color, with its text inset 5 px on each side and an
 * optional black border drawn after the text. Its list entry gives the register but no bit number.
 */
using System.Drawing;

namespace Codepad
{
	internal class ChartValueItem : ChartPageItem
	{
		public ValueItemProperties ValueProperties { get; set; } = new ValueItemProperties("0.000");

		public ChartValueItem(ChartEditor editor) : base(editor)
		{
			HelpKey = "Value";
			ItemProperties = ValueProperties;
			ItemProperties.Top += Parent.VerticalScroll.Value;
			ItemProperties.Left += Parent.HorizontalScroll.Value;
		}

		public override string ToString()
		{
			var str = "Value," + base.ToString();
			if (ValueProperties.Register > 0)
			{
				// Unlike buttons, images and shapes, the register suffix has no bit number.
				str += "|Regs[" + ValueProperties.Register + "]";
			}

			return str;
		}

		public override string WriteToString()
		{
			var properties = ValueProperties.WriteToString();
			return "Value{\r\n" + properties + "}\r\n";
		}

		public override void DrawItem(Graphics graphics, Rectangle bounds)
		{
			using Brush framebrush = new SolidBrush(ValueProperties.Color);
			using var sf = new StringFormat();
			var r = new Rectangle(bounds.Left + Position.X, bounds.Top + Position.Y, ValueProperties.Width, ValueProperties.Height);
			using Brush textbrush = new SolidBrush(ValueProperties.FontColor);
			using var pen = new Pen(Color.Black, 1.5f);
			var rr = r;
			rr.Inflate(-5, 0);
			sf.Alignment = ValueProperties.Align;
			sf.LineAlignment = StringAlignment.Center;
			graphics.FillRectangle(framebrush, r);
			using var textfont = ValueProperties.Font;
			graphics.DrawString(ValueProperties.Text, textfont, textbrush, rr, sf);
			// The border is drawn last so that it stays visible over text near the edges.
			if (ValueProperties.Border)
			{
				graphics.DrawRectangle(pen, r);
			}

			base.DrawItem(graphics, bounds);
		}
	}
}
