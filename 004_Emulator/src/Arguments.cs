using System;

namespace Emulator
{
    public delegate void ClientConnectHandler(object sender, ClientConnectArgs e);
    public delegate void ClientDisconnectHandler(object sender, ClientDisconnectArgs e);
    public delegate void ClientReceiveHandler(object sender, ClientReceiveArgs e);
    public delegate void DownloadCompleteHandler(object sender, DownloadCompleteArgs e);
    /// <summary>
    /// Pending-download and restart requests carry no data, so they use plain EventArgs.
    /// </summary>
    public delegate void DownloadPendingHandler(object sender, EventArgs e);
    public delegate void RestartRequestHandler(object sender, EventArgs e);
    public enum State { None, Restart, Download, Completed }
}
