/*
 * A drop-down list of the active chart editor's items that also works as a selector. Picking an
 * entry sets the editor's SelectedItem, but only while Active is true. The editor side sets the
 * list's selection through SelectedObject, and setting it to null clears Active. Each entry is
 * drawn by hand from the item's ToString text, "Kind,Name|Regs[..]", with the kind in bold, then
 * the name, then the register part in the hot-track colour, all in an off-screen buffer.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Codepad
{
	public class PageItemsView : ComboBox
	{
		private ChartEditor ChartEditor { get; set; }
		/// <summary>
		/// While false, selection changes are not sent to the editor.
		/// </summary>
		public bool Active { get; set; } = true;
		public PageItemsView()
		{ }

		public ChartEditor ActiveEditor
		{
			get => ChartEditor;
			set
			{
				// A new editor replaces the list contents; a null one only clears the shown
				// selection and disables the box.
				if (value != null)
				{
					RemoveAllItems();
					AddItems(value.ChartItems);
					ChartEditor = value;
					Enabled = true;
				}
				else
				{
					SelectedItem = null;
					Enabled = false;
				}
			}
		}

		public void Add(ChartPageItem item)
		{
			Items.Add(item);
		}

		public void Remove(ChartPageItem item)
		{
			Items.Remove(item);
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
			Items.Clear();
		}

		public void UpdateAllItems(ChartPageItems items)
		{
			RemoveAllItems();
			AddItems(items);
		}

		public ChartPageItem SelectedObject
		{
			get => SelectedItem as ChartPageItem;
			set
			{
				// Only a real change is applied; a null value turns off forwarding until a
				// non-null object is set.
				if (SelectedItem != value)
				{
					SelectedItem = value;
					Active = value != null;
				}
			}
		}

		protected override void OnSelectedIndexChanged(System.EventArgs e)
		{
			// The editor is told about the pick only when Active is set and a real entry is
			// selected.
			if (Active && SelectedIndex >= 0)
			{
				var item = Items[SelectedIndex] as ChartPageItem;
				if (item != null)
				{
					if (ChartEditor != null)
					{
						ChartEditor.SelectedItem = item;
					}
				}
			}

			base.OnSelectedIndexChanged(e);
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			// Measuring "Wg" covers both tall letters and letters that hang below the line; 1 px
			// is added.
			var sz = e.Graphics.MeasureString("Wg", Font).ToSize();
			e.ItemHeight = sz.Height + 1;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (e.Bounds.Width > 0) // check for startup
			{
				if (e.Bounds.Height > 0)
				{
					using var g = BufferedGraphicsManager.Current.Allocate(e.Graphics, e.Bounds);
					// Mono's buffer doesn't shift its drawing to the bounds as .NET's does.
					if (System.Type.GetType("Mono.Runtime") != null) g.Graphics.TranslateTransform(-e.Bounds.X, -e.Bounds.Y);
					using var sb = new SolidBrush(SystemColors.WindowText);
					using var sb2 = new SolidBrush(SystemColors.HotTrack);
					var r = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);

					using var bb = new SolidBrush(BackColor);
					// A selected entry gets a dark grey background with white text for all its
					// parts.
					if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
					{
						bb.Color = Color.DarkGray;
						sb.Color = Color.White;
						sb2.Color = Color.White;
					}

					using var font = new Font(e.Font, FontStyle.Regular);
					using var fonti = new Font(e.Font, FontStyle.Italic);
					using var fontb = new Font(e.Font, FontStyle.Bold);
					var str = e.Index >= 0 ? Items[e.Index].ToString() : "";
					var kind = "";
					var item = "";
					var reg = "";
					// For example, "Button,Start|Regs[3].1" gives kind "Button", name "Start" and
					// register "Regs[3].1". "Label,Title" gives no register, and text with no
					// comma after the first character leaves all three parts empty.
					var k = str.IndexOf(",");
					var j = str.IndexOf("|R");
					if (j > k && k > 0)
					{
						kind = str.Substring(0, k);
						item = str.Substring(k + 1, j - k - 1);
						reg = str.Substring(j + 1);
					}
					else if (k > 0)
					{
						kind = str.Substring(0, k);
						item = str.Substring(k + 1);
					}

					var szn = g.Graphics.MeasureString(kind, fontb);
					var szi = g.Graphics.MeasureString(item, font);
					g.Graphics.FillRectangle(bb, r);
					g.Graphics.DrawString(kind, fontb, sb, r.Left + 2, r.Top + 1);

					// An item with an empty name shows "missing name" in italics.
					if (kind != "" && item == "")
					{
						item = "missing name";
						szi = g.Graphics.MeasureString(item, fonti);
						g.Graphics.DrawString(item, fonti, sb, r.Left + szn.Width + 5, r.Top + 1);
					}
					else
					{
						g.Graphics.DrawString(item, font, sb, r.Left + szn.Width + 5, r.Top + 1);
					}

					if (reg != "")
					{
						// The register text starts 10 px past the combined widths of the kind and
						// the name, which leaves a gap of about 5 px after the name.
						var width = System.Math.Max(szn.Width + szi.Width, 0f);
						g.Graphics.DrawString(reg, font, sb2, r.Left + width + 10, r.Top + 1);
					}

					// Copies the buffered drawing onto the list's own Graphics.
					g.Render();
					// Mono draws the buffer only once the target is flushed.
					e.Graphics.Flush();
				}
			}
		}
	}
}
