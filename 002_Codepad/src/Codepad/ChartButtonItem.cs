/*
 * Draws a chart page item as a button with text, and describes it for the item list and the saved
 * page. The constructor points the base class's ItemProperties at ButtonProperties, so both always
 * refer to the same object, and the base's Position, Size and selection marks use the button's own
 * layout. DrawItem paints a frame chosen by the style, then the text, and then lets the base class
 * add the selection marks on top.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Codepad
{
	internal class ChartButtonItem : ChartPageItem
	{
		public ButtonItemProperties ButtonProperties { get; set; } = new ButtonItemProperties("Button");

		public ChartButtonItem(ChartEditor editor) : base(editor)
		{
			HelpKey = "Button";
			ItemProperties = ButtonProperties;
			// The editor's current scroll offset is added, so a new item is placed relative to the
			// scrolled view instead of the page origin.
			ItemProperties.Top += Parent.VerticalScroll.Value;
			ItemProperties.Left += Parent.HorizontalScroll.Value;
			ButtonProperties.TextAlign = ItemTextAlign.Center;
		}

		public override string ToString()
		{
			var str = "Button," + base.ToString();
			// The register suffix is added only when a register is set; PageItemsView splits the
			// string at "|R" and draws that part in its own colour.
			if (ButtonProperties.Register > 0)
			{
				str += "|Regs[" + ButtonProperties.Register + "]." + ButtonProperties.Bitnum;
			}

			return str;
		}

		public override string WriteToString()
		{
			var properties = ButtonProperties.WriteToString();
			return "Button{\r\n" + properties + "}\r\n";
		}

		public override void DrawItem(Graphics graphics, Rectangle bounds)
		{
			var r = new Rectangle(bounds.Left + Position.X, bounds.Top + Position.Y, ButtonProperties.Width, ButtonProperties.Height);
			using Brush textbrush = new SolidBrush(ButtonProperties.FontColor);
			using Brush backbrush = new SolidBrush(ButtonProperties.Color);
			using var sf = new StringFormat();
			// The text box sits 1 px lower than the frame and 5 px in from each side, so a 100 px
			// wide button lays out its text in 90 px.
			var rr = r;
			rr.Y += 1;
			rr.Inflate(-5, 0);
			sf.Alignment = ButtonProperties.Align;
			sf.LineAlignment = StringAlignment.Center;

			// Button draws a bevel: light lines on top and left, dark lines on bottom and right,
			// inside a black border.
			if (ButtonProperties.Style == ItemButtonStyle.Button)
			{
				using var brightpen = new Pen(ControlPaint.Light(ButtonProperties.Color, 1.4f), 1.5f);
				using var shadepen = new Pen(ControlPaint.Dark(ButtonProperties.Color, 0.2f), 1.5f);
				using var borderpen = new Pen(Color.Black, 1.5f);
				graphics.FillRectangle(backbrush, r);
				graphics.DrawRectangle(borderpen, r);
				graphics.DrawLine(brightpen, r.X + 1, r.Y + 1, r.Right - 1, r.Y + 1);
				graphics.DrawLine(brightpen, r.X + 1, r.Y + 1, r.X + 1, r.Bottom - 1);
				graphics.DrawLine(shadepen, r.X + 1, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
				// The right shading line stops at r.Y + 2 and does not cover the bright top line.
				graphics.DrawLine(shadepen, r.Right - 1, r.Bottom - 1, r.Right - 1, r.Y + 2);
			}
			else if (ButtonProperties.Style == ItemButtonStyle.Modern)
			{
				using var shadepen = new Pen(ControlPaint.Dark(ButtonProperties.Color, 0.2f), 1.5f);
				graphics.FillRectangle(backbrush, r);
				graphics.DrawRectangle(shadepen, r);
			}
			else if (ButtonProperties.Style == ItemButtonStyle.Borderless)
			{
				graphics.FillRectangle(backbrush, r);
			}
			else
			{
				// Any other style gets a faint dashed silver outline, drawn with silver at alpha
				// 20.
				using var backbrush2 = new SolidBrush(Color.FromArgb(20, Color.Silver));
				using var dashpen = new Pen(Color.Silver, 1.5f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash };
				graphics.FillRectangle(backbrush2, r);
				graphics.DrawRectangle(dashpen, r);
			}

			using var textfont = ButtonProperties.Font;
			graphics.DrawString(ButtonProperties.Text, textfont, textbrush, rr, sf);
			// The base call comes last, so the selection marks are drawn over the frame and the
			// text.
			base.DrawItem(graphics, bounds);
		}
	}
}
