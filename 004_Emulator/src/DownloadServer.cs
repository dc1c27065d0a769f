using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace Emulator
{
    /// <summary>
    /// Takes a download as the IDE's Controller and Download send it: the reset frame is answered
    /// "OK", each Intel-hex record (sent without line end) whose checksum matches is answered ".",
    /// and the end record completes the download.
    /// </summary>
    public class DownloadServer : TcpServer
    {
        #region Constants
        /// <summary>
        /// The host pauses 50 ms after the reset and only then waits for "OK"; an earlier answer
        /// would go unread, so it is sent after this delay, as a restarting device would.
        /// </summary>
        private const int RestartDelay = 200;
        /// <summary>
        /// The host sends a record and only then waits for its "."; an earlier answer would go
        /// unread, so it is sent after this delay, as a device programming the record would.
        /// </summary>
        private const int RecordDelay = 10;
        #endregion

        #region Fields
        /// <summary>One char per byte, so the frame's bytes survive as they are.</summary>
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private static readonly string ResetFrame = Latin1.GetString(Frame(new byte[] { 0x81, 0x00 }));
        private readonly List<TcpClient> Clients = new List<TcpClient>();
        private readonly List<string> Records = new List<string>();
        private readonly Timer RestartTimer = new Timer();
        private TcpClient Host = null;
        private string Received = string.Empty;
        #endregion

        #region Properties
        public State State { get; private set; } = State.None;
        #endregion

        #region Events
        public event RestartRequestHandler RestartRequest = null;
        public event DownloadPendingHandler DownloadPending = null;
        public event DownloadCompleteHandler DownloadComplete = null;
        #endregion

        #region Constructor
        public DownloadServer(Control owner, int port)
            : base(owner, port)
        {
            RestartTimer.Interval = RestartDelay;
            RestartTimer.Tick += OnRestarted;
        }
        #endregion

        #region Protocol
        /// <summary>
        /// SYNC0, SYNC1, payload, CRC-16 low and high byte (start 0xFFFF, polynomial 0xA001).
        /// </summary>
        private static byte[] Frame(byte[] data)
        {
            ushort crc = 0xffff;
            foreach (byte value in data)
            {
                crc ^= value;
                for (int n = 0; n < 8; n++)
                    crc = (ushort)(((crc & 0x0001) != 0) ? ((crc >> 1) ^ 0xa001) : (crc >> 1));
            }
            byte[] frame = new byte[data.Length + 4];
            frame[0] = 0x01;
            frame[1] = 0x30;
            data.CopyTo(frame, 2);
            frame[data.Length + 2] = (byte)(crc & 0xff);
            frame[data.Length + 3] = (byte)(crc >> 8);
            return frame;
        }

        protected override void DoClientConnect(TcpClient client)
        {
            Clients.Add(client);
            base.DoClientConnect(client);
        }

        protected override void DoClientDisconnect(TcpClient client)
        {
            Clients.Remove(client);
            base.DoClientDisconnect(client);
        }

        protected override void DoClientReceive(TcpClient client, byte[] data)
        {
            base.DoClientReceive(client, data);
            Received += Latin1.GetString(data);
            int reset = Received.IndexOf(ResetFrame);
            if (reset >= 0)
            {
                Received = Received.Substring(reset + ResetFrame.Length);
                Records.Clear();
                Host = client;
                State = State.Restart;
                if (RestartRequest != null)
                    RestartRequest(this, EventArgs.Empty);
                RestartTimer.Start();
            }
            if (State != State.Download)
                Received = string.Empty;
            // A record is ":LLAAAATT", LL data bytes and a checksum: 11 + 2 * LL characters.
            while ((State == State.Download) && (Received.Length >= 3))
            {
                // What isn't a hex record, or fails its checksum, gets no "." and drops the
                // download; the next reset starts a new one.
                if ((Received[0] != ':') || !Received.Substring(1, 2).All(Uri.IsHexDigit))
                {
                    State = State.None;
                    break;
                }
                int length = 11 + 2 * Convert.ToInt32(Received.Substring(1, 2), 16);
                if (Received.Length < length)
                    break;
                string record = Received.Substring(0, length);
                Received = Received.Substring(length);
                if (!record.Substring(1).All(Uri.IsHexDigit) || (BytecodeReader.DecodeHexLine(record) == null))
                {
                    State = State.None;
                    break;
                }
                Records.Add(record);
                System.Threading.Thread.Sleep(RecordDelay);
                Send(client, ".");
                // Record type 01 ends the code.
                if (record.Substring(7, 2) == "01")
                {
                    State = State.Completed;
                    if (DownloadComplete != null)
                        DownloadComplete(this, new DownloadCompleteArgs(new BytecodeReader(Records).Bytecode));
                }
            }
        }

        private void OnRestarted(object sender, EventArgs e)
        {
            RestartTimer.Stop();
            Send(Host, "OK");
            State = State.Download;
            if (DownloadPending != null)
                DownloadPending(this, EventArgs.Empty);
        }
        #endregion

        #region Sending
        private static void Send(TcpClient client, string text)
        {
            try
            {
                byte[] data = Latin1.GetBytes(text);
                client.GetStream().Write(data, 0, data.Length);
            }
            catch { }
        }

        /// <summary>Sends the text to every connected client.</summary>
        public void Send(string text)
        {
            foreach (TcpClient client in Clients)
                Send(client, text);
        }
        #endregion
    }
}
