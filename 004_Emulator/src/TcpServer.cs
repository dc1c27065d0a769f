/*
 * Listens on the loopback address and accepts clients one after another. Each accepted client gets
 * its own background thread, which reads the data in blocks. Every connect, data block and
 * disconnect is passed to the owner control's thread by BeginInvoke, so the Do overrides and the
 * events run there. This needs the owner's window handle to exist before the first client arrives.
 * For each client, its calls arrive in order: the connect first, then its data, then the
 * disconnect.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace Emulator
{
    /// <summary>
    /// Listens on 127.0.0.1 and raises connect, receive and disconnect of each client on the owner
    /// control's thread. Derived servers override the Do methods; replies are written straight to
    /// the client's stream.
    /// </summary>
    public class TcpServer
    {
        #region Fields
        private readonly Control Parent = null;
        private readonly TcpListener Listener = null;
        #endregion

        #region Events
        public event ClientConnectHandler ClientConnect = null;
        public event ClientDisconnectHandler ClientDisconnect = null;
        public event ClientReceiveHandler ClientReceive = null;
        #endregion

        #region Constructor
        public TcpServer(Control owner, int port)
        {
            Parent = owner;
            Listener = new TcpListener(IPAddress.Loopback, port);
            // Start throws SocketException when the port is already taken; MainForm catches that
            // to move on to another port.
            Listener.Start();
            Listener.BeginAcceptTcpClient(Accept, null);
        }
        #endregion

        #region Client Handling
        private void Accept(IAsyncResult ar)
        {
            TcpClient client = Listener.EndAcceptTcpClient(ar);
            // Accepting again at once lets another client connect while this one is being set up.
            Listener.BeginAcceptTcpClient(Accept, null);
            // The connect is queued before the reader starts, so it reaches the owner first.
            Parent.BeginInvoke(new Action<TcpClient>(DoClientConnect), client);
            Thread reader = new Thread(() => Receive(client));
            reader.IsBackground = true;
            reader.Start();
        }

        private void Receive(TcpClient client)
        {
            // Reads return whatever has arrived, up to 1024 bytes, so a message can be split
            // across several DoClientReceive calls and derived servers must join the pieces
            // themselves.
            byte[] buffer = new byte[1024];
            try
            {
                NetworkStream stream = client.GetStream();
                int count;
                // Zero bytes means the client closed the connection.
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // The copy is needed because the next Read refills the buffer before the
                    // queued call has run.
                    byte[] data = new byte[count];
                    Array.Copy(buffer, data, count);
                    Parent.BeginInvoke(new Action<TcpClient, byte[]>(DoClientReceive), client, data);
                }
            }
            catch { }
            // The disconnect is queued after all of this client's data, whether the read ended
            // normally or failed.
            Parent.BeginInvoke(new Action<TcpClient>(DoClientDisconnect), client);
            client.Close();
        }

        protected virtual void DoClientConnect(TcpClient client)
        {
            if (ClientConnect != null)
                ClientConnect(this, new ClientConnectArgs(client));
        }

        protected virtual void DoClientReceive(TcpClient client, byte[] data)
        {
            if (ClientReceive != null)
                ClientReceive(this, new ClientReceiveArgs(client, data));
        }

        protected virtual void DoClientDisconnect(TcpClient client)
        {
            if (ClientDisconnect != null)
                ClientDisconnect(this, new ClientDisconnectArgs(client));
        }
        #endregion
    }
}
