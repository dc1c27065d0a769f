/*
 * Holds the time-stamped samples of one curve of its Scope and draws them as a line. Samples come
 * in through AddValue, which widens the vertical range while autoscaling and keeps at most 10000
 * points. DrawCurve maps each sample to pixels using the owner's StartTime and TotalTime and this
 * channel's Minimum and Maximum.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Codepad
{
	public struct Data
	{
		public long Time;
		public double Value;

		public Data( long time, double value)
		{
			Time = time;
			Value = value;
		}
	}

	public class Channel: List<Data>
	{
		public int Number
		{
			get;
			set;
		}

		public bool Enabled
		{
			get;
			set;
		}

		public bool ShowDots
		{
			get;
			set;
		}
		public double Minimum
		{
			get;
			set;
		}
		public double Maximum
		{
			get;
			set;
		}
		public Color LineColor
		{
			get;
			set;
		}

		public Channel( Scope owner, int number, Color color)
		{
			Parent = owner;
			Number = number;
			LineColor = color;
			AutoScale = true;
			Enabled = true;
			Minimum = 0;
			Maximum = 1;
		}

		/// <summary>
		/// Declared with new, so it runs only through a Channel reference. It restores the 0..1
		/// range only in autoscale mode and leaves a manual range alone.
		/// </summary>
		public new void Clear()
		{
			base.Clear();
			if (AutoScale)
			{
				Minimum = 0;
				Maximum = 1;
			}
		}

		public bool AutoScale
		{
			get
			{
				return Scaling;
			}
			set
			{
				Scaling = value;
				// Turning autoscale on rescans every sample from a 0..1 start, so the range always
				// covers that span. Unlike ScaleValue, it takes the exact extremes without
				// rounding.
				if (Scaling)
				{
					Minimum = 0;
					Maximum = 1;
					foreach (var d in this)
					{
						if (d.Value > Maximum) Maximum = d.Value;
						if (d.Value < Minimum) Minimum = d.Value;
					}
				}
			}
		}

		private void ScaleValue( double value)
		{
			if (AutoScale)
			{
				// Widens outward to a whole number. A value of 3.2 over a maximum of 1 gives
				// Math.Round(3.7) = 4, and a value of -2.3 gives a minimum of Math.Round(-2.8) =
				// -3. The range never shrinks here.
				if (Maximum < value) Maximum = Math.Round( value + 0.5);
				if (Minimum > value) Minimum = Math.Round( value - 0.5);
			}
		}

		public void AddValue( long time, double value)
		{
			var d = new Data(time, value);
			Add( d);
			ScaleValue( value);
			// Past 10000 samples the oldest is dropped, and the range is not narrowed when it
			// goes.
			if (Count > 10000) RemoveAt( 0);
		}

		public string MinValue
		{
			get
			{
				// Replacing the comma gives a dot as the decimal separator whatever the culture's
				// separator is.
				return Minimum.ToString("##0.00").Replace(',', '.');
			}
		}

		public string MaxValue
		{
			get
			{
				return Maximum.ToString("##0.00").Replace(',', '.');
			}
		}

		public double GetValue( long time)
		{
			// FindLast returns default(Data) when no sample lies at or before time, so the result
			// is then 0.
			return FindLast( x => (x.Time <= time)).Value;
		}

		private Point GetPoint( int index, Rectangle rect)
		{
			// An index past the end yields the bottom-left corner. With Top 0, Bottom 102, range
			// 0..1 and value 0.5, the offset is 100*0.5 + 1 = 51, so Y = 51. A zero range leaves Y
			// at the bottom.
			var point = new Point( rect.Left, rect.Bottom);
			if (index < Count)
			{
				var value = this[index].Value;
				var time = this[index].Time;
				point.X += (int)((rect.Right-rect.Left)*(time-Parent.StartTime)/Parent.TotalTime);
				if (Maximum - Minimum > 0) point.Y -= (int)( (rect.Bottom-rect.Top-2)*(value - Minimum) / (Maximum - Minimum))+1;
			}
			return point;
		}

		public void DrawCurve( Graphics graphics, Rectangle bounds)
		{
			if (Enabled)
			{
				var pen = new Pen( LineColor, 2.0f);
				var previous = new Point(0, 0);
				var start = true;
				for (int i = 0; i < Count; i++)
				{
					var next = GetPoint(i, bounds);
					// Points left of, above or below the rectangle are skipped and break the line,
					// so the next visible point starts a new piece. A piece's first point is drawn
					// as a zero-length line.
					if (next.X >= bounds.Left && next.Y <= bounds.Bottom && next.Y >= bounds.Top)
					{
						if (start)
						{
							if (ShowDots) graphics.DrawEllipse( pen, next.X-2, next.Y-2, 4, 4);
							graphics.DrawLine( pen, next, next);
							start = false;
						}
						else
						{
							if (ShowDots) graphics.DrawEllipse( pen, next.X-2, next.Y-2, 4, 4);
							graphics.DrawLine( pen, previous, next);
						}
						previous = next;
					}
					else start = true;
				}
			}
		}

		private Scope Parent;
		private bool Scaling;
	}
}
