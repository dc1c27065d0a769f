/*
 * Defines the handler delegates, the State enum and the EventArgs classes that carry data with the
 * emulator's events. Each args class keeps the values given to its constructor in read-only
 * properties. Runtime raises DeviceOutput and DisplayOutput with DeviceOutputArgs and
 * DisplayOutputArgs.
 */
using System;
using System.Net.Sockets;

namespace Emulator
{
    public delegate void ClientConnectHandler(object sender, ClientConnectArgs e);
    public delegate void ClientDisconnectHandler(object sender, ClientDisconnectArgs e);
    public delegate void ClientReceiveHandler(object sender, ClientReceiveArgs e);
    public delegate void DownloadCompleteHandler(object sender, DownloadCompleteArgs e);
    public delegate void DownloadPendingHandler(object sender, EventArgs e);
    public delegate void RestartRequestHandler(object sender, EventArgs e);
    public enum State { None, Restart, Download, Completed }

    public class ClientConnectArgs : EventArgs
    {
        public TcpClient Client { get; private set; }

        public ClientConnectArgs(TcpClient client)
        {
            Client = client;
        }
    }

    public class ClientDisconnectArgs : EventArgs
    {
        public TcpClient Client { get; private set; }

        public ClientDisconnectArgs(TcpClient client)
        {
            Client = client;
        }
    }

    public class ClientReceiveArgs : EventArgs
    {
        public TcpClient Client { get; private set; }
        /// <summary>
        /// The array is stored as given, not copied, so a handler sees any later change the sender
        /// makes to it.
        /// </summary>
        public byte[] Data { get; private set; }

        public ClientReceiveArgs(TcpClient client, byte[] data)
        {
            Client = client;
            Data = data;
        }
    }

    public class DownloadCompleteArgs : EventArgs
    {
        public Bytecode Bytecode { get; private set; }

        public DownloadCompleteArgs(Bytecode bytecode)
        {
            Bytecode = bytecode;
        }
    }

    public class DeviceOutputArgs : EventArgs
    {
        /// <summary>
        /// Device number as passed by the native runtime's text callback; consecutive text from one
        /// device arrives joined in a single Text.
        /// </summary>
        public int Device { get; private set; }
        public string Text { get; private set; }

        public DeviceOutputArgs(int device, string text)
        {
            Device = device;
            Text = text;
        }
    }

    public class DisplayOutputArgs : EventArgs
    {
        public int Page { get; private set; }
        /// <summary>
        /// LcdDisplay draws only pages 0 to 15; Runtime fills Data with a fresh copy of 1 to 255
        /// bytes.
        /// </summary>
        public byte[] Data { get; private set; }

        public DisplayOutputArgs(int page, byte[] data)
        {
            Page = page;
            Data = data;
        }
    }
}
