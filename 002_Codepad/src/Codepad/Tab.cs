/*
 * A flat, auto-sizing button that serves as a tab header in an EditorTabs strip and carries the
 * Editor it stands for. A mouse press on it calls the parent's OnTabSelect. It starts hidden until
 * the owner shows it.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Codepad
{
    public class Tab : Button
    {
        public Editor Editor;
        public Tab(EditorTabs parent, string name, Editor editor = null)
        {
            Dock = DockStyle.Left;
            FlatStyle = FlatStyle.Flat;
            ForeColor = SystemColors.Window;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = parent.BackColor;
            // Matching the border to the parent's background hides the flat button's outline.
            FlatAppearance.BorderColor = parent.BackColor;
            FlatAppearance.MouseOverBackColor = Color.Empty;
            FlatAppearance.MouseDownBackColor = Color.Empty;
            MouseDown += new MouseEventHandler(parent.OnTabSelect);
            AutoSize = true;
            Visible = false;
            Parent = parent;
            Editor = editor;
            Text = name;
        }
    }
}
