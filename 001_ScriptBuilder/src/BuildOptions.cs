/*
 * Declares build options as bit flags, one bit per member so they combine with bitwise OR, and the
 * build event delegate.
 */
using System;

namespace ScriptBuilder
{
	#region BuildOptions

	[Flags]
	public enum BuildOptions : int
	{
		EmitSymbolInfo = 0x0001,
		EmitDebugInfo = 0x0002,
		EmitCodeFile = 0x0004,
		EmitListFile = 0x0008,
		EmitHexFile = 0x0010,
		Decompile = 0x0020
		}

	#endregion
  
	#region BuildEventHandler
	
	public delegate void
		BuildEventHandler(object sender, BuildEventArgs e);

	#endregion
}
