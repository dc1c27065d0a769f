using System;

namespace Connections
{
	//Information on indication of progress
	public class ProgressEventArgs : EventArgs
	{
		//Indications of progress bar progresses.
		public int Progress;

		//Constructor
		public ProgressEventArgs(int progress)
		{
			// No range check is made; callers choose the scale.
			Progress = progress;
		}
	}
}
