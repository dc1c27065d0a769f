/*
 * Wraps a TcpClient as a byte connection that connects within a time limit and then keeps one
 * asynchronous receive pending at a time. Each received chunk is appended under a lock to a shared
 * byte array, and DataReceived is raised. Callers drain that array from the front through
 * ReadBuffer, ReceiveBuffer or ReceiveString. A zero-byte read or a receive error shuts the socket
 * down and raises ConnectionLost. Nothing is received until Connect succeeds, because only Connect
 * starts the first receive. BaudRate, DataFormat and LineControl have no effect here.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Net.Sockets;

namespace Connections
{
    public class DataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Passed as the arguments of every DataReceived event, so handlers get no bytes from it
        /// and must read them through ReadBuffer or the Receive methods.
        /// </summary>
        public static readonly DataReceivedEventArgs Empty;
    }
    
    public class TCPConnection : TcpClient, Connection
    {
        #region Member

        /// <summary>
        /// Defaults only; the constructor always overwrites Address, Timeout and Port.
        /// </summary>
        public string Address = "127.0.0.1";
        public int Timeout = 2000; // ms
        public int Port = 1024;

        /// <summary>
        /// Has no meaning for TCP: it always reads 0 and ignores writes.
        /// </summary>
        public int BaudRate
        {
            get { return 0; }
            set { }
        }

        public string DataFormat
        {
            get { return string.Empty; }
            set { }
        }

        /// <summary>
        /// ReceiveLock guards ReceivedData. The receive callback replaces that array with a longer
        /// copy, and ReadBuffer replaces it with the unread rest. Because it is never changed in
        /// place, a holder of the lock always sees a whole array.
        /// </summary>
        readonly object ReceiveLock;
        object SendLock;
        byte[] ReceivedData = new byte[0];

        /// <summary>
        /// Counts bytes received and not yet read, not the total received since connecting.
        /// </summary>
        public int BytesReceived => ReceivedData.Length;

        #endregion

        #region Init / Exit
        
        public TCPConnection(string address, int port, int timeout = 2000)
        {
            ReceiveLock = new object();
            SendLock    = new object();
            ReceiveBufferSize = 8192;
            SendBufferSize = 8192;

            Timeout = timeout;
            Address = address;
            Port = port;
            // NoDelay turns off send coalescing so small writes, such as single keystrokes, go out
            // at once.
            NoDelay = true;
        }

        /// <summary>
        /// Waits at most Timeout ms. Returns false on timeout or error, closing the socket and a
        /// pending connect, and starts receiving only once connected.
        /// </summary>
        public bool Connect()
        {
            try
            {
                IAsyncResult ar = BeginConnect(Address, Port, Connecting, null);
                if (ar.AsyncWaitHandle.WaitOne(Timeout))
                {
                    if (Connected)
                    {
                        BeginReceive();
                        return true;
                    }
                }
            }
            catch { }

            Close();
            return false;
        }

        /// <summary>
        /// Completes the connect that Connect started. Errors are dropped here because Connect
        /// judges the outcome by Connected after its wait.
        /// </summary>
        private void Connecting(IAsyncResult ar)
        {
            try
            {
                EndConnect(ar);
            }
            catch { }
        }

        public bool Connected
        {
            get
            {
                return base.Connected;
            }
        }

        public string ConnectStatus
        {
            get
            {
                if (Connected)
                    return "TCP " + Address + " : " + Port;
                return string.Empty;
            }
        }

        /// <summary>
        /// Posts one receive with a fresh 1024-byte buffer passed as the async state, so EndReceive
        /// knows where the bytes landed and the next receive cannot overwrite them.
        /// </summary>
        void BeginReceive()
        {
            try
            {
                byte[] buffer = new byte[1024];
                Client.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(EndReceive), buffer);
            }
            catch { }
        }

        /// <summary>
        /// Example: with 3 unread bytes held and 5 new ones, an 8-byte array gets the 3 old bytes
        /// followed by the 5 new ones. DataReceived is raised after the lock is released, and the
        /// next receive is posted only after the handlers return.
        /// </summary>
        void EndReceive(IAsyncResult ar)
        {
            try
            {
                int bytesRead = Client.EndReceive(ar);
                if (bytesRead > 0)
                {
                    lock (ReceiveLock)
                    {
                        byte[] buffer = new byte[ReceivedData.Length + bytesRead];
                        var data = ar.AsyncState as byte[];
                        Array.Copy(ReceivedData, buffer, ReceivedData.Length);
                        Array.Copy(data, 0, buffer, ReceivedData.Length, bytesRead);
                        ReceivedData = buffer;
                    }
                    DoDataReceived();
                    BeginReceive();
                    return;
                }
                // A read of zero bytes means the peer closed the connection, so the socket is
                // closed here.
                Disconnect();
                DoConnectionLost();
            }
            catch
            {
                Disconnect();
                DoConnectionLost();
            }
        }


        /// <summary>
        /// SendLock keeps two sends from being started at once. Errors are dropped, so the caller
        /// never learns that a send failed.
        /// </summary>
        void BeginSend(byte[] buffer, int count)
        {
            try
            {
                lock (SendLock)
                {
                    Client.BeginSend(buffer, 0, count, SocketFlags.None, new AsyncCallback(EndSend), null);
                }
            }
            catch { }
        }

        void EndSend(IAsyncResult ar)
        {
            try
            {
                Client.EndSend(ar);
            }
            catch { }
        }

        /// <summary>
        /// If Shutdown throws, the remaining steps are skipped silently.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                Client.Shutdown(SocketShutdown.Both);
                Client.Disconnect(reuseSocket: false);
                Close();
            }
            catch { }
        }

        #endregion

        #region Face

        public void LineControl(byte line, bool state = false)
        {
        }

        /// <summary>
        /// A positive count reads at most that many bytes, a negative count fills the buffer as far
        /// as the data allows, and a count of 0 reads nothing. Example: 10 bytes held, a 4-byte
        /// buffer and count -1 copy 4 bytes, keep the last 6 as the new array and return 4.
        /// </summary>
        public int ReadBuffer(byte[] buffer, int count = -1)
        {
            try
            {
                if (count > 0)
                    count = Math.Min(BytesReceived, count);
                else if (count < 0)
                    count = Math.Min(BytesReceived, buffer.Length);

                if (count > 0)
                {
                    lock (ReceiveLock)
                    {
                        byte[] rest = new byte[BytesReceived - count];
                        Array.Copy(ReceivedData, buffer, count);
                        Array.Copy(ReceivedData, count, rest, 0, rest.Length);
                        ReceivedData = rest;
                    }
                    return count;
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// A negative count sends the whole buffer.
        /// </summary>
        public void WriteBuffer(byte[] buffer, int count = -1)
        {
            if (count < 0)
                count = buffer.Length;
            BeginSend(buffer, count);
        }

        /// <summary>
        /// Bytes that arrive between sizing the buffer and reading stay for the next call, because
        /// ReadBuffer stops at the buffer's length. Nothing held gives an empty array.
        /// </summary>
        public byte[] ReceiveBuffer()
        {
            try
            {
                byte[] buffer = new byte[BytesReceived];
                ReadBuffer(buffer);
                return buffer;
            }
            catch { }
            return null;
        }

        public string ReceiveString()
        {
            try
            {
                byte[] buffer = ReceiveBuffer();
                // Decodes the drained bytes as UTF-8; any exception yields an empty string.
                return Encoding.UTF8.GetString(buffer);
            }
            catch { }
            return string.Empty;
        }

        #endregion

        #region Event

        public event DataReceivedEventHandler DataReceived;
        public event EventHandler ConnectionLost;

        /// <summary>
        /// Runs on the receive callback's thread, so handlers that touch controls must hand over to
        /// the UI thread, as TraceTextBox.Append does.
        /// </summary>
        void DoDataReceived()
        {
            if (DataReceived != null)
                DataReceived(this, DataReceivedEventArgs.Empty);
        }

        void DoConnectionLost()
        {
            if (ConnectionLost != null)
                ConnectionLost(this, EventArgs.Empty);
        }

        #endregion
    }
}
