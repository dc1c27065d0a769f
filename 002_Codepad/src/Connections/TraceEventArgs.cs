/*
 * Holds one trace message for trace events, empty unless one is given.
 */
using System;

namespace Connections
{
    public class TraceEventArgs : EventArgs
    {
        public string TraceMessage;

        public TraceEventArgs(string message = "")
        {
            // constructor:
            TraceMessage = message;
        }
    }
}
