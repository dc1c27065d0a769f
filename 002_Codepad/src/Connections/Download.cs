using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;

namespace Connections
{
    /// <summary>
    /// Runs on a worker thread. Error stays empty on success and otherwise holds the reason for the
    /// failure.
    /// </summary>
    public class Download : BackgroundWorker
    {
        private readonly Controller Controller;
        private readonly string[] Sections = {"[Info]", "[Program]", "[Symbols]"};
        /// <summary>
        /// Only uppercase hex digits pass, so a line with lowercase digits or trailing spaces is
        /// rejected.
        /// </summary>
        private readonly char[] HexLine = { ':', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
        public string FileName { get; set; } = "";
        public string Error { get; set; } = "";

        public Download (Controller parent)
        {
            Controller = parent;
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
        }

        // Interface :

        public void Start()
        {
            // asynchronous download of hex code:
            if (File.Exists(FileName))
                RunWorkerAsync();
        }



        public void Cancel()
        {
            if (IsBusy)
            {
                // cancel download:
                CancelAsync();

                // IsBusy clears only after the completion callback runs on the UI thread. Pumping
                // messages stops this loop from hanging when called from that thread.
                while (IsBusy)
                    Application.DoEvents();
            }
        }

        // Private :

        private bool Reset(int baudrate)
        {
            // repeat reset until controller is found:
            int wait = 3;
            // Three attempts of 50 ms plus up to 800 ms each, so a failed reset takes about 2.5 s.
            while (wait-- > 0)
            {
                // restart controller after reset:
                Controller.Reset();
                Thread.Sleep(50);

                // switch to high baudrate:
                Controller.Baudrate = 115200;

                // wait for response: "OK"!
                if (Controller.WaitForString("OK", 800))
                    return true;
                // return to normal baudrate:
                Controller.Baudrate = baudrate;
            }
            // The caller's baudrate is restored after every failed attempt. On success the port is
            // left at 115200, and TransferCode restores it afterwards.
            return false;
        }

        private void Transfer(string[] lines)
        {
            // convert to binary and transfer separately:
            if (lines != null)
            {
                // download loop:
                for (int i = 0; i < lines.Length; )
                {
                    // transfer hex data while check cancellation :
                    if (!CancellationPending)
                    {
                        // get next hex line:
                        string line = lines[i++];
                        // filter data only lines (Intel hex opens with ':') :
                        if ((line.Length > 0) && (line[0] == ':'))
                        {
                            // send hex code frame:
                            Controller.SendData(line);

                            // wait for response while programming:
                            if (!Controller.WaitForString(".", 3000))
                            {
                                // timeout without response;
                                Error = "Response timeout - download aborted!";
                                return ;
                            }
                            // report progress:
                            ReportProgress(100 * i / lines.Length);
                        }
                    }
                    else
                    {
                        // user cancellation
                        Error = "Download cancelled by user!";
                        return;
                    }
                }

                // download successful if get to here ... :
            }
        }

        /// <summary>
        /// Addresses start at extended linear address 0x2000, so the first byte lands at
        /// 0x20000000. A null binary yields no lines, which CheckFormat rejects.
        /// </summary>
        private string[] ToIntelHex (byte[] binary, int framesize = 64)
        {
            // encode binary into ASCII hex data (Intel hex format):
            List<string> hex = new List<string>();

            // need at least something:
            if (binary != null)
            {
                // upper address bits:
                int upper = 0x2000;
                // offset:
                int offset = 0;

                // build lines:
                int pos = 0;
                // An empty binary produces only the end record, and CheckFormat accepts that as
                // one data line.
                while (pos < binary.Length)
                {
                    // number of bytes to frame:
                    int length = Math.Min(binary.Length - pos, framesize);
                    // sum check:
                    int sum = length + ((offset >> 8) & 0xFF) + ((offset >> 0) & 0xFF);
                    // data field:
                    string data = "";
                    // upper address?
                    if (((offset >> 0) & 0xFFFF) == 0)
                    {
                        // add upper address line:
                        int ucc = 0x06 + ((upper >> 8) & 0xFF) + ((upper >> 0) & 0xFF);
                        // Two's complement of the byte sum. For 0x2000, 0x06+0x20+0x00 = 0x26,
                        // giving 0xDA and ":020000042000DA".
                        ucc = ((~ucc + 1) & 0xFF);
                        hex.Add(string.Format(":02000004{0:X4}{1:X2}", upper, ucc));
                        upper++;
                    }
                    // add bytes of line:
                    for (int i = 0; i < length; i++)
                    {
                        // get next data byte:
                        byte value = binary[pos + i];
                        // formatted data string:
                        string text = string.Format("{0:X2}", value);
                        // append to data field:
                        data += text;
                        // accumulate:
                        sum += value;
                    }
                    // limit offset to 16 bit:
                    offset &= 0xFFFF;
                    // calculate checksum:
                    sum = ((~sum + 1) & 0xFF);
                    // compose hex frame, frametype = 0
                    hex.Add(string.Format(":{0:X2}{1:X4}00{2}{3:X2}", length, offset, data, sum));
                    // next offset:
                    pos += length;
                    // offset may reach 0x10000 here. The next frame then emits a new upper address
                    // line before the mask wraps offset to 0.
                    offset += length;
                }
                // end:
                hex.Add(":00000001FF");
            }
            // return encoded lines:
            return hex.ToArray();
        }

        /// <summary>
        /// Every ':' line counts as data, including the end record. At least one such line is
        /// required.
        /// </summary>
        private bool CheckFormat(string[] hexlines)
        {
            // minimum 1 hex data line +
            int data = 0;
            // need something:
            if (hexlines != null)
            {
                // check all lines of hex code:
                foreach (string line in hexlines)
                {
                    // need at least something ...
                    if (line.Length > 0)
                    {
                        switch (line[0])
                        {
                            case ':' :
                                // check hex trailer:
                                foreach (char c in line)
                                {
                                    // not a hex trailer if failure:
                                    if (!HexLine.Contains(c)) return false;
                                }
                                // count lines of code:
                                data += 1;
                                break;
                            case '[' :
                                // start of section:
                                string section = line.Substring(0, line.IndexOf(']') + 1);
                                // check section name:
                                if (!Sections.Contains(section))
                                    // unknown or not supported section!
                                    return false;
                                break;
                            default:
                                // skip other lines
                                break;
                        }
                    }
                }
            }
            // data exist and no (supported) format error detected!
            return data > 0;
        }

        private void TransferCode(string[] code)
        {
            // check file format first:
            if (CheckFormat(code))
            {
                // Captured before Reset switches to 115200 so it can be restored after the
                // transfer.
                int baudrate = Controller.Baudrate;
                // reset error:
                Error = "";

                // reset controller:
                if (Reset(baudrate))
                {
                    // download hex code:
                    Transfer(code);

                    // return to basic service baudrate:
                    Controller.Baudrate = baudrate;
                }
                else
                    // failure:
                    Error = "Can't reset controller! Check connection and retry or apply manual reset.";
            }
            else
                // bad format:
                Error = "Not supported file format or file is corrupt!";
        }

        // Worker :

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // transfer file:

            // binary file?
            if (Path.GetExtension(FileName).ToLower() == ".vpg")
            {
                // read binary in:
                byte[] binary = File.ReadAllBytes(FileName);
                // translate into intel hex first:
                string[] hex = ToIntelHex(binary, 64);
                // transfer:
                TransferCode(hex);
            }
            else
            {
                // read hex lines of code:
                string[] lines = File.ReadAllLines(FileName);
                // transfer:
                TransferCode(lines);
            }
        }
   }
}
