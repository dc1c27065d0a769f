/*
 * Wraps an error message for fault events; it is empty when none is given.
 */
using System;

namespace Connections
{
    // error event arguments:
    public class FaultEventArgs : EventArgs
    {
        public string Error;

        public FaultEventArgs(string error = "")
        {
            // constructor:
            Error = error;
        }
    }
}
