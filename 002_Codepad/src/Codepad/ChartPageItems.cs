/*
 * Keeps a chart page's items in order and does selection, hit testing and text save, load and
 * paste on them. The saved form is "Objects[" followed by comma-separated "Kind{fields}" blocks
 * and then "]". Reading strips CRLF, splits the blocks at closing braces outside quotes, builds an
 * item for each known kind with the list's editor, and appends them to this list. Pasting reads in
 * the same way and then moves the new items 25 px, unlocks them and selects them.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Codepad
{
	public class ChartPageItems : List<ChartPageItem>
	{
		/// <summary>
		/// Every item built by ReadFromString gets this editor; SelectedItems returns a list with
		/// no editor.
		/// </summary>
		private ChartEditor Parent { get; set; }

		public ChartPageItems(ChartEditor editor = null)
		{
			Parent = editor;
		}

		public void AddItems(ChartPageItems items)
		{
			foreach (var item in items)
			{
				Add(item);
			}
		}

		public void RemoveItems(ChartPageItems items)
		{
			foreach (var item in items)
			{
				Remove(item);
			}
		}

		public void RemoveAllItems()
		{
			Clear();
		}

		public void SelectAll()
		{
			foreach (var item in this)
			{
				item.Selected = true;
			}
		}

		/// <summary>
		/// The selection is replaced, not added to: items whose top-left corner lies outside the
		/// rectangle are unselected.
		/// </summary>
		public void SelectItems(Rectangle rectangle)
		{
			foreach (var item in this)
			{
				item.Selected = item.Included(rectangle);
			}
		}

		public ChartPageItems SelectedItems()
		{
			var items = new ChartPageItems();
			foreach (var item in this)
			{
				if (item.Selected)
				{
					items.Add(item);
				}
			}

			return items;
		}

		public ChartPageItem FindItem(Point coordinates)
		{
			// Searches from the end, so the most recently added overlapping item wins.
			for (var i = Count - 1; i >= 0; i--)
			{
				var item = this[i];
				if (item.Overlaps(coordinates))
				{
					return item;
				}
			}

			return null;
		}

		public bool HasSelection()
		{
			foreach (var item in this)
			{
				if (item.Selected)
				{
					return true;
				}
			}

			return false;
		}

		public void UnselectItems()
		{
			foreach (var item in this)
			{
				item.Selected = false;
			}
		}

		public string WriteToString()
		{
			var properties = "Objects[\r\n";
			foreach (var item in this)
			{
				var itemprops = item.WriteToString();
				// Each item's trailing line break is dropped so the comma follows its closing
				// brace.
				properties += itemprops.TrimEnd('\r', '\n');
				properties += ",\r\n";
			}

			// Removes the last separator; an empty list gives "Objects[]\r\n".
			properties = properties.TrimEnd(',', '\r', '\n');
			properties += "]\r\n";
			return properties;
		}

		private List<string> ReadObjects(string objects)
		{
			// Returns the index just after the first '}' outside double quotes, or the string's
			// length if there is none.
			int ObjectEnds(int strpos)
			{
				var quote = false;
				while (strpos < objects.Length)
				{
					char k = objects[strpos++];
					if (k == '"')
					{
						quote = !quote;
					}

					if (k == '}' && !quote)
					{
						break;
					}
				}

				return strpos;
			}

			// i is 8 only when the text starts with "Objects["; if it is missing, IndexOf gives -1
			// and i is 7, which is rejected.
			int i = objects.IndexOf("Objects[") + "Objects[".Length;
			if (i == "Objects[".Length && objects.Length > "Objects[".Length)
			{
				// A ']' straight after the bracket means an empty list, and null is returned.
				if (objects[8] != ']')
				{
					var items = new List<string>();
					while (i < objects.Length)
					{
						var p = ObjectEnds(i);
						if (p > i)
						{
							var field = objects.Substring(i, p - i);
							items.Add(field);
						}

						i = p;
						// Stops at the closing bracket; a comma between blocks is skipped. For
						// "Objects[Label{Top:5},Shape{Top:7}]" this gives "Label{Top:5}" and
						// "Shape{Top:7}".
						if (i == objects.Length || objects[i] == ']')
						{
							break;
						}

						if (objects[i] == ',')
						{
							i++;
						}
					}

					return items;
				}
			}

			return null;
		}

		public ChartPageItems ReadFromString(string objects)
		{
			string RemoveLineBreaks(string text)
			{
				if (text.IndexOf("\r\n") >= 0)
				{
					return text.Replace("\r\n", "");
				}

				return text;
			}

			var str = RemoveLineBreaks(objects);
			// Text that does not start with "Objects" gives null; text with no blocks gives an
			// empty list.
			if (str.StartsWith("Objects"))
			{
				var lines = ReadObjects(str);
				var items = new ChartPageItems();
				if (lines != null)
				{
					foreach (var line in lines)
					{
						// Kinds are matched by prefix, and blocks of unknown kinds are skipped.
						// Reading the block resets Top and Left, so the scroll offset added by the
						// constructor does not remain.
						if (line.StartsWith("Label"))
						{
							var l = new ChartLabelItem(Parent);
							l.ReadFromString(line);
							items.Add(l);
						}
						else if (line.StartsWith("Value"))
						{
							var v = new ChartValueItem(Parent);
							v.ReadFromString(line);
							items.Add(v);
						}
						else if (line.StartsWith("Shape"))
						{
							var r = new ChartShapeItem(Parent);
							r.ReadFromString(line);
							items.Add(r);
						}
						else if (line.StartsWith("Image"))
						{
							var p = new ChartImageItem(Parent);
							p.ReadFromString(line);
							items.Add(p);
						}
						else if (line.StartsWith("Button"))
						{
							var b = new ChartButtonItem(Parent);
							b.ReadFromString(line);
							items.Add(b);
						}
					}

					// The new items are appended to this list and also returned, so callers can
					// act on just them.
					AddRange(items);
				}

				return items;
			}

			return null;
		}

		public ChartPageItems PasteFromString(string objects)
		{
			var newitems = ReadFromString(objects);
			if (newitems != null)
			{
				foreach (var item in newitems)
				{
					var p = item.ItemProperties;
					// The shift is clamped by the Top and Left setters, so an item near the page
					// edge may move less than 25 px.
					p.Top += 25;
					p.Left += 25;
					p.Locked = false;
					item.Selected = true;
				}
			}

			return newitems;
		}
	}
}
