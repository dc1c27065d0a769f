/*
 * Carries a debug event kind plus either a text identifier and value or an integer array with an
 * index. Each constructor fills one of the two field groups and leaves the other at its defaults.
 */
using System;

namespace Connections
{
	//Args for debug events
	public class DebugEventArgs : EventArgs
	{
		public DebugEvent Kind = DebugEvent.Empty;
		public string Ident = string.Empty;
		public string Value = string.Empty;

		public int[] Values = null;
		public int Index = 0;

		//Constructor
		public DebugEventArgs(DebugEvent kind = DebugEvent.Empty, string ident = "", string value = "")
		{
			Kind = kind;
			Ident = ident;
			Value = value;
		}

		public DebugEventArgs(DebugEvent kind = DebugEvent.Empty, int index = 0, int[] values = null)
		{
			Kind = kind;
			Index = index;
			Values = values;
		}
	}
}
