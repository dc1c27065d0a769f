using System.Windows.Forms;

namespace Codepad
{
    // DebugGridView is the list of watch values the program sends (ESC E name=value CR):
    //   one line "name=value" a name, updated in place
    internal class DebugGridView : ColorListBox
    {
        public DebugGridView(Control parent) : base(parent)
        {
            ClearMenuItem.Text = "&Clear Watches";
        }

        public void Add(string ident, string value)
        {
            string line = ident + "=" + value;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].ToString().StartsWith(ident + "="))
                {
                    Items[i] = line;
                    return;
                }
            }
            Items.Add(line);
        }

        public void Clear()
        {
            ClearAll();
        }
    }
}
