/*
 * Draws a text-only chart item with no background or frame; its list entry never gets a register
 * suffix. Like the other items, it shares one properties object with the base class.
 */
using System.Drawing;

namespace Codepad
{
	internal class ChartLabelItem : ChartPageItem
	{
		public LabelItemProperties LabelProperties { get; set; } = new LabelItemProperties("Label");

		public ChartLabelItem(ChartEditor editor) : base(editor)
		{
			HelpKey = "Label";
			ItemProperties = LabelProperties;
			ItemProperties.Top += Parent.VerticalScroll.Value;
			ItemProperties.Left += Parent.HorizontalScroll.Value;
		}

		public override string ToString() { return "Label," + base.ToString(); }

		public override string WriteToString()
		{
			var properties = LabelProperties.WriteToString();
			return "Label{\r\n" + properties + "}\r\n";
		}

		public override void DrawItem(Graphics graphics, Rectangle bounds)
		{
			var sf = new StringFormat();
			var r = new Rectangle(bounds.Left + Position.X, bounds.Top + Position.Y, LabelProperties.Width, LabelProperties.Height);
			Brush textbrush = new SolidBrush(LabelProperties.FontColor);
			// Unlike buttons and values, the text uses the full item rectangle without a 5 px
			// inset; only its horizontal alignment comes from the properties.
			sf.Alignment = LabelProperties.Align;
			sf.LineAlignment = StringAlignment.Center;
			graphics.DrawString(LabelProperties.Text, LabelProperties.Font, textbrush, r, sf);
			base.DrawItem(graphics, bounds);
		}
	}
}
