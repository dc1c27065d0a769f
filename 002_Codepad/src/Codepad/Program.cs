using System;
using System.Windows.Forms;

namespace Codepad
{
	static class Program
	{
		/// <summary>
		/// The main window reads the command line itself when it loads.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
	}
}
