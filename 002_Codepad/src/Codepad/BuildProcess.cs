/*
 * Runs an external compiler from the application folder on a file and streams its standard output
 * into a build list box while the UI stays responsive. Compile chooses cvisu.exe for .vis files
 * and cscript.exe otherwise, starts it and begins asynchronous line reads. OnOutput posts each
 * line to the list box, and OnExit signals an event that WaitForExit polls.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.IO;

namespace Codepad
{
	internal class BuildProcess : System.Diagnostics.Process
	{
		private BuildListBox BuildOutput { get; set; }
		private AutoResetEvent CompletedEvent { get; set; }
		public string BuildOptions { get; set; } = string.Empty;
		
		public BuildProcess(BuildListBox output)
		{
			this.OutputDataReceived+=OnOutput;
			this.Exited+=OnExit;
			// Without this the Exited event never fires, so WaitForExit would always time out.
			this.EnableRaisingEvents=true;
			CompletedEvent=new AutoResetEvent(false);
			BuildOutput=output;
		}
		
		void OnOutput(object sender, DataReceivedEventArgs e)
		{
			if(e.Data!=null)
			{
				string text = e.Data.TrimStart('\n');
				// Output arrives on a worker thread, so the add is marshalled to the list box's
				// thread, and setting TopIndex scrolls to the new line.
				BuildOutput.BeginInvoke(new MethodInvoker(()=>
				{
					BuildOutput.TopIndex=BuildOutput.Items.Add(text);
				}
				));
			}
		}
		
		void OnExit(object sender,EventArgs e)
		{
			CompletedEvent.Set();
		}
		
		bool WaitForExit(int timeout=10*1000)
		{
			// Each pass waits up to 10 ms, so the default 10000 passes allow roughly 100 seconds.
			for(int i=0;i<timeout;i++)
			{
				Application.DoEvents();
				if(CompletedEvent.WaitOne(10))
				{
					// Pumps messages once more so output lines already queued reach the list box
					// before returning.
					Application.DoEvents();
					return true;
				}
			}
			return false;
		}
		
		public void Compile(string filename)
		{
			if(Path.GetExtension(filename).ToLower()==".vis")
			{
				string cvisu=Application.StartupPath+"\\cvisu.exe";
				if(File.Exists(cvisu))
				{
					StartInfo=new ProcessStartInfo()
					{
						FileName=cvisu,
						Arguments="\""+filename+"\"",
						CreateNoWindow=true,
						UseShellExecute=false,
						RedirectStandardOutput=true
					};
				}
			}
			else
			{
				string cscript=Application.StartupPath+"\\cscript.exe";
				if(File.Exists(cscript))
				{
					StartInfo=new ProcessStartInfo()
					{
						FileName=cscript,
						Arguments="\""+filename+"\""+BuildOptions,
						CreateNoWindow=true,
						UseShellExecute=false,
						RedirectStandardOutput=true
					};
				}
			}
			Start();
			BeginOutputReadLine();
			if(!WaitForExit())
			{
				MessageDlg.Show("Internal error!","The compiler did not completed in time.",MessageDlgButtons.OK,MessageDlgIcon.Error);
			}
		}
	}
}
