using System.Windows.Forms;

namespace Codepad
{
    // FindListBox is a list of matching lines and supports
    //   coloring files names
    //   clicking on line to go to file at that line
    class FindListBox : ColorListBox
    {
        public FindListBox(Control parent) : base(parent)
        {
            ClearMenuItem.Text = "&Clear Results";
            // No ErrorTag is set, so no line is drawn in red.
            this.FileTag = "  ";
        }
    }
}
