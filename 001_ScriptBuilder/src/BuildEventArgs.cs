/*
 * Immutable event data for one build message, optionally tied to a file, line and position.
 */
using System;

namespace ScriptBuilder
{
	public class BuildEventArgs : EventArgs
	{
		public readonly string MessageText;
		public readonly string FileName;
		public readonly int Line;
		public readonly int Pos;

		/// <summary>
		/// Omitted location arguments become an empty file name and zero line and position.
		/// </summary>
		public BuildEventArgs(string message, string filename = "", int line = 0, int pos = 0)
		{
			MessageText = message;
			FileName = filename;
			Line = line;
			Pos = pos;
		}
	}
}
