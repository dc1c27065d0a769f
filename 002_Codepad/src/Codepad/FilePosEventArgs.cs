using System;

namespace Codepad
{
	/// <summary>
	/// A file and a position in it, as picked from a build or find result line.
	/// </summary>
	public class FilePosEventArgs : EventArgs
	{
		public string Filename { get; }
		public int Line { get; }
		public int Pos { get; }

		public FilePosEventArgs(string filename, int line, int pos)
		{
			Filename = filename;
			Line = line;
			Pos = pos;
		}
	}
}
