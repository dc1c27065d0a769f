using System;
using System.IO;
using System.Windows.Forms;

namespace DownloadUtility
{
    static class Program
    {
        /// <summary>
        /// Shows the firmware dialog on the updates folder beside the program, with the
        /// connection settings from the registry.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The controller posts its events through a control that has a window handle.
            var owner = new Control();
            var handle = owner.Handle;
            var controller = new Connections.Controller(owner);
            controller.LoadFromRegistry("TargetConnect");

            // Shown modal, as the IDE shows it: its DialogResult closes it.
            new FirmwareDialog(controller, Path.Combine(Application.StartupPath, "updates")).ShowDialog();
        }
    }
}
