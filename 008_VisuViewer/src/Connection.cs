using System;

namespace VisuViewer
{
    /// <summary>
    /// The link a device protocol talks over: TCPConnection or USBConnection.
    /// </summary>
    public interface Connection
    {
        bool Connect();
        void Disconnect();

        event ReceiveEventHandler DataReceived;
        event EventHandler ConnectionLost;

        bool Connected { get; }

        byte[] ReceiveBuffer();
        void WriteBuffer(byte[] buffer, int count = -1);
    }

    public delegate void ReceiveEventHandler(object sender, ReceiveEventArgs e);

    public delegate void ResponseEventHandler(object sender, ResponseEventArgs e);
}
