using System;
using System.Windows.Forms;

namespace VisuViewer
{
    static class Program
    {
        /// <summary>
        /// The only argument is a page package (.vpg) to open at start.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(args.Length > 0 ? args[0] : ""));
        }
    }
}
