using System;

namespace Connections
{
	//Data structure for receive event.
	public class DataReceivedEventArgs : EventArgs
	{
		/// <summary>
		/// Never assigned, so this field stays null and handlers receive a null argument.
		/// </summary>
		public static new readonly DataReceivedEventArgs Empty;

		public DataReceivedEventArgs() { }
	}
}
