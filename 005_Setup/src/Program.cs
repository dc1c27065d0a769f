/*
 * Runs the setup form and returns, as the process exit code, the value last passed to Exit, or
 * zero when Exit is never called.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace Setup
{
	internal static class Program
	{
		private static int ExitCode = 0;

		/// <summary>
		/// The main entry point for the application
		/// </summary>
		[STAThread]
		private static int Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new SetupForm());

			return ExitCode;
		}

		public static void Exit(int code)
		{
			ExitCode = code;
			Application.Exit();
		}
	}
}
