/*
 * Builds one source file from the command line. Each argument is split at its first '=' into an
 * option and a value: options set the compiler's paths and output flags, and anything else is
 * taken as the file name. Build messages print as they arrive, and the error count sets the exit
 * code.
 */
using System;

namespace ScriptBuilder
{
	static class Program
	{
		/// <summary>
		/// cscript "file" [-modules="dir"] [-target=NAME] [-list=1] [-hex=1] [-debug=1] [-symbols=1]
		/// Every build message goes to standard output; the exit code is 1 when errors were found.
		/// </summary>
		static int Main(string[] args)
		{
			Compiler compiler = new Compiler();
			string filename = string.Empty;

			compiler.BuildEvent += (sender, e) => Console.WriteLine(e.MessageText);

			foreach (string arg in args)
			{
				int pos = arg.IndexOf('=');
				string option = pos > 0 ? arg.Substring(0, pos).ToLower() : arg;
				string value = pos > 0 ? arg.Substring(pos + 1).Trim('"') : string.Empty;
				// Only the value "0" switches a flag off, so "-list=1", "-list=" and a bare
				// "-list" all turn it on.
				bool on = value != "0";

				switch (option)
				{
					case "-modules": compiler.ModulesPath = value; break;
					case "-target": compiler.TargetName = value; break;
					case "-list": if (on) compiler.BuildOptions |= BuildOptions.EmitListFile; break;
					case "-hex": if (on) compiler.BuildOptions |= BuildOptions.EmitHexFile; break;
					case "-debug": if (on) compiler.BuildOptions |= BuildOptions.EmitDebugInfo; break;
					case "-symbols": if (on) compiler.BuildOptions |= BuildOptions.EmitSymbolInfo; break;
					// Unknown options land here as well, and the last such argument is the file
					// that gets built.
					default: filename = arg; break;
				}
			}

			if (filename == string.Empty)
			{
				Console.WriteLine("Usage: cscript.exe <file> [-modules=\"dir\"] [-target=NAME] [-list=1] [-hex=1] [-debug=1] [-symbols=1]");
				return 1;
			}

			compiler.Build(filename);
			return compiler.Errors > 0 ? 1 : 0;
		}
	}
}
