using System;
using System.Windows.Forms;

namespace Codepad
{
    // BuildListBox is a list of output lines and supports
    //   coloring files names
    //   clicking on file name to go to file
    //   finding & selecting the first error line
    internal class BuildListBox : ColorListBox
    {
        public BuildListBox(Control parent) : base(parent)
        {
            ClearMenuItem.Text = "&Clear Output";
            this.FileTag = "  ";
            // "): " extends the "):" that ItemSelected parses, so error lines are also jump
            // targets; FileTag colours any line holding two spaces.
            ErrorTag = "): ";
        }

        // add an item to the build list
        delegate void SafeCallDelegate(string text);
        public void AddLine(string line)
        {
            if(line != null)
            {
                // make safe-call to AddLine() if Thread required
                if(this.InvokeRequired)
                {
                    SafeCallDelegate d = new SafeCallDelegate(AddLine);
                    // Invoke blocks the calling thread until the line has been added on the UI
                    // thread.
                    this.Invoke(d, new object[] { line });
                }
                else
                {
                    // The new line is scrolled to sit five lines below the top: added at index 20,
                    // TopIndex becomes 15.
                    this.TopIndex = this.Items.Add(line) - 5;
                }
            }
        }

        // Search for the first error and select it.
        // if not found, select the top of the last Command
        public bool SelectError()
        {
            // With 20 items this is 11, the ninth line from the end; eight or fewer items give 0.
            int commandTop = (Items.Count > 8) ? Items.Count - 9 : 0;   // if no error found, we'll select top of the last command

            for(int i = 0; i < Items.Count; i++)
            {
                if(Items[i].ToString().IndexOf(ErrorTag) >= 0)
                {
                    this.SelectedIndex = i;
                    ItemSelected();
                    return true;
                }
            }
            this.TopIndex = commandTop;
            return false;
        }
    }
}
