/*
 * Holds the layout and name fields shared by all chart page items, and writes and reads them as
 * "Key:" fields with helpers from ItemProperties. The setters for Top, Left, Width and Height keep
 * each item inside a 2000x1500 page, and each limit depends on the opposite field, so the order of
 * assignment changes the result. The ShouldSerialize methods return false, so the component model
 * finds no value to persist and these properties are saved only through WriteToString. The
 * Category attributes group them when shown in a property grid.
 */
using System.ComponentModel;

namespace Codepad
{
	/// <summary>
	///  These properties are presented in objects selected on the chart
	/// </summary>
	public class PageItemProperties : ItemProperties
	{
		/// <summary>
		/// Clamps value to the range from min to max, testing min first.
		/// </summary>
		public int Limits(int value, int min, int max)
		{
			if (value < min)
			{
				return min;
			}

			if (value > max)
			{
				return max;
			}

			return value;
		}

		public float Limits(float value, float min, float max)
		{
			if (value < min)
			{
				return min;
			}

			if (value > max)
			{
				return max;
			}

			return value;
		}

		/// <summary>
		/// A new item starts at 100,100 with a size of 100x50.
		/// </summary>
		private int _Top = 100;
		[Category("Layout")]
		public int Top
		{
			get => _Top;
			// The maximum Top depends on the current Height: with Height 50, Top can be at most
			// 1450.
			set => _Top = Limits(value, 0, 1500 - Height);
		}

		private bool ShouldSerializeTop()
		{
			return false;
		}

		private int _Left = 100;
		[Category("Layout")]
		public int Left
		{
			get => _Left;
			// The maximum Left is 2000 - Width.
			set => _Left = Limits(value, 0, 2000 - Width);
		}

		private bool ShouldSerializeLeft()
		{
			return false;
		}

		private int _Width = 100;
		[Category("Layout")]
		public int Width
		{
			get => _Width;
			// The maximum Width is 2000 - Left: with Left 1950, Width can be at most 50.
			set => _Width = Limits(value, 0, 2000 - Left);
		}

		private bool ShouldSerializeWidth()
		{
			return false;
		}

		private int _Height = 50;
		[Category("Layout")]
		public int Height
		{
			get => _Height;
			set => _Height = Limits(value, 0, 1500 - Top);
		}

		private bool ShouldSerializeHeight()
		{
			return false;
		}

		[Category("Layout")]
		public bool Locked { get; set; } = false;
		private bool ShouldSerializeLocked()
		{
			return false;
		}

		[Category("Identifier")]
		public string Name { get; set; } = "";
		private bool ShouldSerializeName()
		{
			return false;
		}

		[Category("Identifier")]
		public string Comment { get; set; } = "";
		private bool ShouldSerializeComment()
		{
			return false;
		}

		public PageItemProperties()
		{ }

		/// <summary>
		/// Locked items do not move. Each axis is clamped, so a drag past the page edge stops at
		/// the edge.
		/// </summary>
		public void Move(int dx, int dy)
		{
			if (!Locked)
			{
				Top += dy;
				Left += dx;
			}
		}

		public virtual string WriteToString()
		{
			var fields = "";
			fields += WriteIntProperty("Top:", Top);
			fields += WriteIntProperty("Left:", Left);
			fields += WriteIntProperty("Width:", Width);
			fields += WriteIntProperty("Height:", Height);
			fields += WriteBoolProperty("Locked:", Locked);
			fields += WriteStringProperty("Name:", Name);
			fields += WriteStringProperty("Comment:", Comment);
			return fields;
		}

		public virtual void ReadFromString(string fields)
		{

			// Top and Left are read while the size is 0, so only the page bounds them; Width and
			// Height are then clamped to the room left. For example, Top 1480 stays, and then
			// Height 50 is cut to 20. The defaults match the field initialisers.
			_Width = 0;
			_Height = 0;
			Top = ReadIntProperty(fields, "Top:", 100);
			Left = ReadIntProperty(fields, "Left:", 100);
			Width = ReadIntProperty(fields, "Width:", 100);
			Height = ReadIntProperty(fields, "Height:", 50);
			Locked = ReadBoolProperty(fields, "Locked:", false);
			Name = ReadStringProperty(fields, "Name:", "");
			Comment = ReadStringProperty(fields, "Comment:", "");
		}
	}
}
