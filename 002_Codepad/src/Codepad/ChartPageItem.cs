/*
 * Base class for chart page items. It holds the owning editor, a selection flag and the layout
 * properties that subclasses replace with their own derived object. Position and Size read and
 * write those properties directly, so every change goes through their clamping. The class also
 * wraps the properties in braces for saving, draws the selection marks, and gives two hit tests:
 * corner-in-rectangle for rubber-band selection and point-in-item for clicks.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Codepad
{
	public class ChartPageItem
	{
		public ChartEditor Parent { get; set; }
		/// <summary>
		/// Set by the ChartPageItems selection methods and read by DrawItem.
		/// </summary>
		public bool Selected;
		public PageItemProperties ItemProperties { get; set; } = new PageItemProperties();
		public string HelpKey { get; set; } = "";

		public ChartPageItem(ChartEditor editor)
		{
			Parent = editor;
		}

		public Point Position
		{
			get => new Point(ItemProperties.Left, ItemProperties.Top);

			set
			{
				// Top is set before Left, and each one is clamped against the current Height or
				// Width.
				ItemProperties.Top = value.Y;
				ItemProperties.Left = value.X;
			}
		}

		public Size Size
		{
			get => new Size(ItemProperties.Width, ItemProperties.Height);

			set
			{
				ItemProperties.Width = value.Width;
				ItemProperties.Height = value.Height;
			}
		}

		public override string ToString() { return ItemProperties.Name; }

		public virtual string WriteToString()
		{
			var properties = ItemProperties.WriteToString();
			return "Item{\r\n" + properties + "}\r\n";
		}

		public virtual void ReadFromString(string properties)
		{
			// Takes the text between the first '{' and the last '}', so "Label{Top:5}" gives
			// "Top:5"; with no closing brace, or an empty "{}", nothing is read and the properties
			// keep their values.
			var start = properties.IndexOf('{') + 1;
			var end = properties.LastIndexOf('}');
			if (end > start)
			{
				var fields = properties.Substring(start, end - start);
				ItemProperties.ReadFromString(fields);
			}
		}

		public virtual void DrawItem(Graphics graphics, Rectangle bounds)
		{
			if (Selected)
			{
				var rect = new Rectangle(bounds.Left + Position.X, bounds.Top + Position.Y, ItemProperties.Width, ItemProperties.Height);
				// The selection frame lies 3 px outside the item on each side.
				rect.Inflate(3, 3);
				var mark = new Pen(Color.Black, 2.0f) { DashStyle = DashStyle.Solid };
				var dash = new Pen(Color.Gray) { DashStyle = DashStyle.Dash };
				mark.StartCap = LineCap.Square;
				mark.EndCap = LineCap.Square;
				dash.DashCap = DashCap.Flat;
				graphics.DrawRectangle(dash, rect);
				// Each corner gets two 7 px arms; the arms on the right and bottom corners are
				// placed at Right + 1 and Bottom + 1.
				graphics.DrawLine(mark, rect.Left, rect.Top, rect.Left + 7, rect.Top);
				graphics.DrawLine(mark, rect.Left, rect.Top, rect.Left, rect.Top + 7);
				graphics.DrawLine(mark, rect.Right + 1, rect.Top, rect.Right - 7 + 1, rect.Top);
				graphics.DrawLine(mark, rect.Right + 1, rect.Top, rect.Right + 1, rect.Top + 7);
				graphics.DrawLine(mark, rect.Left, rect.Bottom + 1, rect.Left + 7, rect.Bottom + 1);
				graphics.DrawLine(mark, rect.Left, rect.Bottom + 1, rect.Left, rect.Bottom - 7 + 1);
				graphics.DrawLine(mark, rect.Right + 1, rect.Bottom + 1, rect.Right - 7 + 1, rect.Bottom + 1);
				graphics.DrawLine(mark, rect.Right + 1, rect.Bottom + 1, rect.Right + 1, rect.Bottom - 7 + 1);
			}
		}

		/// <summary>
		/// Only the top-left corner is tested, and Rectangle.Contains leaves out the right and
		/// bottom edges.
		/// </summary>
		public bool Included(Rectangle rectangle)
		{
			if (rectangle.Contains(Position))
			{
				return true;
			}

			return false;
		}

		public bool Overlaps(Point point)
		{
			// Both edges count as inside, so an item at X 100 with width 50 is hit for X 100
			// through 150.
			if (point.X >= Position.X && point.X <= Position.X + Size.Width)
			{
				if (point.Y >= Position.Y && point.Y <= Position.Y + Size.Height)
				{
					return true;
				}
			}

			return false;
		}
	}
}
