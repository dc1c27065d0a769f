/*
 * Draws an image item whose picture file is named relative to the folder of the editor's chart
 * file. The decoded image is cached along with its path and last write time, so the file is read
 * again only when the path changes or the file gets newer. If the file is missing, the cache is
 * cleared. If the item has no file name, a white placeholder box with a hint text is drawn
 * instead.
 */
using System.Drawing;
using System.IO;

namespace Codepad
{
	internal class ChartImageItem : ChartPageItem
	{
		public ImageItemProperties ImageProperties { get; set; } = new ImageItemProperties();
		/// <summary>
		/// PictureData, PictureFileName and PictureFileTime make up the cache, and DrawItem keeps
		/// all three in step.
		/// </summary>
		private Image PictureData;
		private System.DateTime PictureFileTime = System.DateTime.Now;
		private string PictureFileName = "";

		public ChartImageItem(ChartEditor editor) : base(editor)
		{
			HelpKey = "Image";
			ItemProperties = ImageProperties;
			ItemProperties.Top += Parent.VerticalScroll.Value;
			ItemProperties.Left += Parent.HorizontalScroll.Value;
		}

		public override string ToString()
		{
			var str = "Image," + base.ToString();
			if (ImageProperties.Register > 0)
			{
				str += "|Regs[" + ImageProperties.Register + "]." + ImageProperties.Bitnum;
			}

			return str;
		}

		public override string WriteToString()
		{
			var properties = ImageProperties.WriteToString();
			return "Image{\r\n" + properties + "}\r\n";
		}

		public override void DrawItem(Graphics graphics, Rectangle bounds)
		{
			var r = new Rectangle(bounds.Left + Position.X, bounds.Top + Position.Y, ImageProperties.Width, ImageProperties.Height);
			if (ImageProperties.Image != "")
			{
				// A file name that is not rooted is resolved against the chart file's folder.
				string picturefile = Path.Combine(Path.GetDirectoryName(Parent.FileName), ImageProperties.Image);
				if (File.Exists(picturefile))
				{
					var lasttime = File.GetLastWriteTime(picturefile);
					// A different path always reloads, whatever its time stamp.
					if (picturefile != PictureFileName)
					{
						// The image reads from its stream while drawn, so it gets a copy of its own.
						var stream = new MemoryStream(File.ReadAllBytes(picturefile));
						PictureData?.Dispose();
						PictureData = Image.FromStream(stream);
						PictureFileName = picturefile;
						PictureFileTime = lasttime;
					}
					else if (lasttime > PictureFileTime)
					{
						// Same path but a newer write time: the file has changed on disk, so it is
						// decoded again.
						var stream = new MemoryStream(File.ReadAllBytes(picturefile));
						PictureData?.Dispose();
						PictureData = Image.FromStream(stream);
						PictureFileName = picturefile;
						PictureFileTime = lasttime;
					}
				}
				else
				{
					// Clearing the name makes the file load as a new path if it reappears later.
					PictureData = null;
					PictureFileName = "";
				}

				// Nothing is drawn if no image could be loaded.
				if (PictureData != null)
				{
					graphics.DrawImage(PictureData, r);
				}
			}
			else
			{
				var sf = new StringFormat();
				Brush textbrush = new SolidBrush(Color.Silver);
				Brush fill = new SolidBrush(Color.White);
				var pen = new Pen(Color.Silver, 1.5f);
				var defaultfont = new Font ("Arial", 10f);
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				graphics.FillRectangle(fill, r);
				graphics.DrawRectangle(pen, r);
				graphics.DrawString("load image file", defaultfont, textbrush, r, sf);
			}

			// The base class draws the selection marks over the picture or the placeholder.
			base.DrawItem(graphics, bounds);
		}
	}
}
