/*
 * Runs a firmware download on a background worker. OnDoWork reads the file named in FileName: it
 * turns a .esx binary into Intel HEX records and takes any other file as text lines. It then
 * checks the format, resets the controller into download mode at 115200 baud, and sends each
 * record, waiting for a '.' after each one. Progress goes out through ReportProgress, and any
 * failure leaves a message in Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace Connections
{
	public class Download : BackgroundWorker
	{
		private Controller Controller;
		private readonly string[] Sections = {"[Info]", "[Program]", "[Symbols]" };
		private readonly char[] HexLine = { ':', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
		public string FileName = "";
		public string Error = "";

		// constructor
		public Download(Controller parent)
		{
			Controller = parent;
			WorkerReportsProgress = true;
			WorkerSupportsCancellation = true;
		}

		public void Start()
		{
			// Does nothing, and leaves Error untouched, when FileName does not name an existing
			// file.
			if (File.Exists(FileName)) RunWorkerAsync();
		}

		public void Cancel()
		{
			if (IsBusy)
			{
				// Pumps the message loop until the worker has actually stopped, so the worker is
				// finished before this returns.
				CancelAsync();
				while (IsBusy) Application.DoEvents();
			}
		}

		/* Reset controller to DOWNLOAD mode and switch to preset baud-rate */
		private bool Reset(int baudrate)
		{
			int  tries = 3;
			while (tries-- > 0)
			{
				// Each try waits 800 ms at 115200 baud for OK. On failure the caller's rate is
				// restored, so after three failures the controller is back at its original rate.
				Controller.Reset();
				Thread.Sleep(50);
				Controller.Baudrate = 115200;
				if (Controller.WaitForString("OK", 800)) return true;
				Controller.Baudrate = baudrate;
			}
			return false;
		}

		private void Transfer(string[] lines)
		{
			int  index = 0;
			while (index < lines.Length)
			{
				if (!CancellationPending)
				{
					string  line = lines[index++];

					if (line.Length > 0 && line[0] == ':')
					{
						Controller.SendData(line);
						if (!Controller.WaitForString(".", 3000))
						{
							Error = "Response timeout - download aborted!"; return;
						}
						// index is already past the sent line, so the 25th of 50 lines reports 50
						// percent. Lines that do not start with ':' get no report.
						ReportProgress((100 * index) / lines.Length);
					}
				}
				else
				{
					Error = "Download cancelled by user!"; return;
				}
			}
		}

		private string[] ToIntelHex(byte[] binary, int framesize = 32)
		{
			List<string>  records = new List<string>();

			if (binary != null)
			{
				int  upper = 1, pos = 0, offset = 0;

				while (pos < binary.Length)
				{
					int  length = Math.Min(binary.Length - pos, framesize);
					// For bytes 01 02 at offset 0 the sum is 2+1+2=5, and its two's complement 251
					// gives :020000000102FB.
					int  csum = length + (offset >> 8) + (offset & 255);
					string  data = "";

					// Every 64 KiB of output inserts an extended linear address record (type 04)
					// with the block's upper address, 1 for the second block, before the data
					// record, so offsets wrap back to zero.
					if (offset > 0 && (offset % 65536) == 0)
					{
						// 6 is the byte count 2 plus type 4. For upper 1 the sum is 7 and the
						// checksum 249, giving :020000040001F9.
						int  checksum = 6 + (upper >> 8) + (upper & 255);

						checksum = (256 - (checksum % 256)) & 255;
						records.Add(string.Format(":02000004{0:X4}{1:X2}", upper, checksum));
						upper++;
					}
					for (int  n = 0; n < length; n++)
					{
						byte  value = binary[pos + n];
						string  text = string.Format("{0:X2}", value);

						data += text;
						csum += value;
					}
					offset &= 65535;
					csum = (256 - (csum % 256)) & 255;
					records.Add(string.Format(":{0:X2}{1:X4}00{2}{3:X2}", length, offset, data, csum));
					pos += length;
					offset += length;
				}
				records.Add(":00000001FF");
			}
			return records.ToArray();
		}

		private bool CheckFormat(string[] lines)
		{
			int  records = 0;

			foreach (string  line in lines)
			{
				if (line.Length > 0)
				{
					switch (line[0])
					{
						case '[':
							// If the line has no ']', IndexOf returns -1, the section is empty,
							// and the file is rejected.
							string  section = line.Substring(0, line.IndexOf(']') + 1);

							if (!Sections.Contains(section)) return false;
							break;
						case ':':
							foreach (char  c in line)
							{
								// Only ':' and uppercase hex digits pass, so lowercase digits or
								// trailing spaces fail the whole file.
								if (!HexLine.Contains(c)) return false;
							}
							records++;
							break;
					}
				}
			}
			// An empty .esx still yields the end-of-file record, so it passes.
			return (records > 0);
		}

		private void TransferCode(string[] code)
		{
			if (CheckFormat(code))
			{
				int  baudrate = Controller.Baudrate;

				Error = "";
				if (Reset(baudrate))
				{
					Transfer(code);
					Controller.Baudrate = baudrate;
				}
				else Error = "Can't reset controller! Check connection and retry or apply manual reset.";
			}
			else Error = "Not supported file format or file is corrupt!";
		}

		// do the ACTUAL work
		protected override void OnDoWork(DoWorkEventArgs e)
		{
			string  ext = System.IO.Path.GetExtension(FileName);
			
			// The extension match ignores case, and .esx files are cut into 32-byte data records.
			if (ext.ToLower() == ".esx")
			{
				byte[]  data = File.ReadAllBytes(FileName);
				string[]  code = ToIntelHex(data);

				TransferCode(code);
			}
			else
			{
				string[]  code = File.ReadAllLines(FileName);

				TransferCode(code);
			}
		}
	}
}
