/*
 * Wraps a PropertyGrid in a borderless panel that fills its parent. It hides the grid's help pane,
 * toolbar and left gutter, and passes its color and selection properties through to the grid.
 * Edits made in the grid are reported as a plain PropertyChanged event.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Codepad
{
	public class PropertyView: Panel
	{
		public PropertyView( Control parent)
		{
			this.Parent = parent;
			this.Dock = DockStyle.Fill;
			this.BorderStyle = BorderStyle.None;

			PropertyGrid = new PropertyGrid();
			PropertyGrid.Top = -1;
			// The grid sits GutterWidth+1 pixels to the left and one pixel up. OnResize makes it
			// that much larger, so its gutter and border fall outside the panel and are clipped.
			PropertyGrid.Left = -GutterWidth-1;
			PropertyGrid.Parent = this;
			PropertyGrid.HelpVisible = false;
			PropertyGrid.ToolbarVisible = false;
			// Mono's PropertyGrid lacks the three members set in SetGridStyle; there they are skipped.
			try { SetGridStyle(); } catch (MissingMethodException) { }
			PropertyGrid.PropertySort = PropertySort.Categorized;
			PropertyGrid.LineColor = Color.FromArgb(210, 210, 210);
			PropertyGrid.CategoryForeColor = Color.FromArgb(250, 250, 255);
			PropertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(OnPropertyChanged);
		}

		/// <summary>
		/// NoInlining keeps SetGridStyle's member references from being resolved while the
		/// constructor is compiled. A missing member then throws MissingMethodException at the
		/// call, inside the try.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void SetGridStyle()
		{
			PropertyGrid.CanShowVisualStyleGlyphs = false;
			PropertyGrid.CategorySplitterColor = Color.FromArgb(210, 210, 210);
			PropertyGrid.SelectedItemWithFocusBackColor = Color.DarkGray;
		}

		protected override void OnResize( EventArgs eventargs)
		{
			base.OnResize( eventargs);
			if (PropertyGrid != null)
			{
				// The extra GutterWidth+2 in width and 2 in height match the negative offsets set
				// in the constructor, so the grid's right and bottom edges still reach the
				// panel's.
				PropertyGrid.Size = new Size(ClientSize.Width+GutterWidth+2, ClientSize.Height+2);
			}
		}

		public override Color BackColor
		{
			get
			{
				// While the grid field is still null, before the constructor assigns it, the
				// panel's own color is reported and sets are ignored.
				if (PropertyGrid != null)
				{
					return PropertyGrid.ViewBackColor;
				}
				else return base.BackColor;
			}
			set
			{
				if (PropertyGrid != null)
				{
					PropertyGrid.ViewBackColor = value;
					// Category text takes the background color too, replacing the near-white set
					// in the constructor.
					PropertyGrid.CategoryForeColor = value;
				}
			}
		}

		public event EventHandler PropertyChanged;

		public object SelectedObject
		{
			get
			{
				if (PropertyGrid != null)
				{
					return PropertyGrid.SelectedObject;
				}
				else return null;
			}
			set
			{
				if (PropertyGrid != null)
				{
					PropertyGrid.SelectedObject = value;
				}
			}
		}

		public object[] SelectedObjects
		{
			get
			{
				if (PropertyGrid != null)
				{
					return PropertyGrid.SelectedObjects;
				}
				else return null;
			}
			set
			{
				if (PropertyGrid != null)
				{
					PropertyGrid.SelectedObjects = value;
				}
			}
		}

		private void OnPropertyChanged(object s, PropertyValueChangedEventArgs e)
		{
			// Which property changed and its old value are dropped, and subscribers get only the
			// sender.
			if (PropertyChanged != null) PropertyChanged(this, EventArgs.Empty);
		}

		private PropertyGrid PropertyGrid;
		private const int GutterWidth = 15;
	}
}
