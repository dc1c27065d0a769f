/*
 * Passes an integer progress value to handlers of progress events.
 */
using System;

namespace Connections
{
    public class ProgressEventArgs : EventArgs
    {
        public int Progress;

        public ProgressEventArgs(int progress)
        {
            Progress = progress;
        }
    }
}
