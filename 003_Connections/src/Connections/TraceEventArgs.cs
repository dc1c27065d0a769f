using System;

namespace Connections
{
	//Data structure for trace event.
	public class TraceEventArgs : EventArgs
	{
		//Trace message
		public string TraceMessage;

		/// <summary>
		/// Defaults to an empty message when none is given.
		/// </summary>
		public TraceEventArgs(string message = "")
		{
			TraceMessage = message;
		}
	}
}
