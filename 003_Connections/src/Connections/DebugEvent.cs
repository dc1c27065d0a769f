/*
 * Lists the kinds of debugger event, numbered in declaration order from Empty as zero. Declares
 * the handler delegates for debug, trace, fault and progress events, each with its own argument
 * type.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace Connections
{
	/* Debuger events */
	public enum DebugEvent
	{
		Empty=0, Adc, Pwm, Port, Drive, Timer, Counter, Trigger, Register, DateTime, Confirmed, ChannelA, ChannelB, ChannelC, ChannelD, Expression
	}

	/* Debuger EventHandler */
	public delegate void DebugEventHandler(object sender, DebugEventArgs e);
	public delegate void TraceEventHandler(object sender, TraceEventArgs e);
	public delegate void FaultEventHandler(object sender, FaultEventArgs e);
	public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}
