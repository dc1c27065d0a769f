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
			if (File.Exists(FileName)) RunWorkerAsync();
		}

		public void Cancel()
		{
			if (IsBusy)
			{
				CancelAsync();
				while (IsBusy) Application.DoEvents();
			}
		}

		/* Reset controller to DOWNLOAD mode and switch to preset baud-rate */
		private bool Reset(int baudrate)
		{
			int  e = 3;
			while (e-- > 0)
			{
				Controller.Reset();
				Thread.Sleep(50);
				// Download mode answers "OK" at 115200; on failure the caller's rate is restored
				// before the next of three tries.
				Controller.Baudrate = 115200;
				if (Controller.WaitForString("OK", 800)) return true;
				Controller.Baudrate = baudrate;
			}
			return false;
		}

		private void Transfer(string[] lines)
		{
			int  p = 0;
			while (p < lines.Length)
			{
				if (!CancellationPending)
				{
					string  l = lines[p++];

					if (l.Length > 0 && l[0] == ':')
					{
						Controller.SendData(l);
						// Each record must be acknowledged with "." within 3 s before the next is
						// sent.
						if (!Controller.WaitForString(".", 3000))
						{
							Error = "Response timeout - download aborted!"; return;
						}
						// Progress counts every line read, so non-record lines still advance it.
						ReportProgress((100 * p) / lines.Length);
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
			List<string>  l = new List<string>();

			if (binary != null)
			{
				int  b = 1, a = 0, i = 0;

				while (a < binary.Length)
				{
					int  l2 = Math.Min(binary.Length - a, framesize);
					// Record checksum starts from the byte count and both bytes of the 16-bit
					// offset; the record type 00 adds nothing.
					int  csum = l2 + (i >> 8) + (i & 255);
					string  stext = "";

					// Every 64 KiB of output inserts an extended linear address record (type 04)
					// with the block's upper address, 1 for the second block, before the data
					// record, so offsets wrap back to zero.
					if (i > 0 && (i % 65536) == 0)
					{
						int  h = 6 + (b >> 8) + (b & 255);

						// Two's complement of the byte sum, e.g. sum 0x106 gives 0xFA; a sum that
						// is a multiple of 256 gives 00.
						h = (256 - (h % 256)) & 255;
						l.Add(string.Format(":02000004{0:X4}{1:X2}", b, h));
						b++;
					}
					for (int  n = 0; n < l2; n++)
					{
						byte  k = binary[a + n];
						string  h = string.Format("{0:X2}", k);

						stext += h;
						csum += k;
					}
					// Keeps the offset in 16 bits after the address record has taken over the
					// upper part.
					i &= 65535;
					csum = (256 - (csum % 256)) & 255;
					l.Add(string.Format(":{0:X2}{1:X4}00{2}{3:X2}", l2, i, stext, csum));
					a += l2;
					i += l2;
				}
				// End-of-file record; an empty input still yields this single line.
				l.Add(":00000001FF");
			}
			return l.ToArray();
		}

		private bool CheckFormat(string[] lines)
		{
			int  lc = 0;

			foreach (string  sline in lines)
			{
				if (sline.Length > 0)
				{
					switch (sline[0])
					{
						case '[':
							// A line without ']' gives an empty name, which fails the section
							// check.
							string  s1 = sline.Substring(0, sline.IndexOf(']') + 1);

							if (!Sections.Contains(s1)) return false;
							break;
						case ':':
							foreach (char  c in sline)
							{
								if (!HexLine.Contains(c)) return false;
							}
							lc++;
							break;
					}
				}
			}
			// Lines starting with other characters are ignored; at least one record is required.
			return (lc > 0);
		}

		private void TransferCode(string[] code)
		{
			if (CheckFormat(code))
			{
				int  q = Controller.Baudrate;

				Error = "";
				if (Reset(q))
				{
					Transfer(code);
					// Restores the caller's baud rate after the transfer, whether it ended, timed
					// out or was cancelled.
					Controller.Baudrate = q;
				}
				else Error = "Can't reset controller! Check connection and retry or apply manual reset.";
			}
			else Error = "Not supported file format or file is corrupt!";
		}

		// do the ACTUAL work
		protected override void OnDoWork(DoWorkEventArgs e)
		{
			string  ext = System.IO.Path.GetExtension(FileName);
			
			// A ".esx" file is raw binary converted to hex records; any other file is read as text
			// lines.
			if (ext.ToLower() == ".esx")
			{
				byte[]  data1 = File.ReadAllBytes(FileName);
				string[]  code1 = ToIntelHex(data1);

				TransferCode(code1);
			}
			else
			{
				string[]  code2 = File.ReadAllLines(FileName);

				TransferCode(code2);
			}
		}
	}
}
