using System;
using System.Windows.Forms;
using Emulator.Properties;

namespace Emulator
{
    internal static class Program
    {
        /// <summary>
        /// An optional first argument sets the server port, so several emulators can run side by
        /// side; without it the port comes from the settings (1024).
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            int port = (args.Length > 0) ? int.Parse(args[0]) : Settings.Default.Port;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(port));
        }
    }
}
