/*
 * Carries an error message for a fault event, empty by default.
 */
using System;

namespace Connections
{
	//Fault information
	public class FaultEventArgs : EventArgs
	{
		public string Error;

		public FaultEventArgs(string error = "")
		{
			Error = error;
		}
	}
}
