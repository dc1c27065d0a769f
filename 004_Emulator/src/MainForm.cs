/*
 * Builds a fixed-size window with the LCD display on top and a read-only text area below it, and
 * creates a Runtime whose text and display output feed those two views. It then starts a
 * DownloadServer on the given port, or the next free one above it. When the server reports a reset
 * request, the runtime is reset and both views are cleared. When a download completes, the runtime
 * is reset, loaded with the received bytecode and run. Every piece of device text is also sent on
 * to each connected client.
 */
using System;
using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;

namespace Emulator
{
    /// <summary>
    /// Shows the device's display and its text output, and runs what the download server
    /// receives.
    /// </summary>
    public class MainForm : Form
    {
        #region Constants
        /// <summary>The text area keeps at most this many characters, the newest ones.</summary>
        private const int OutputLimit = 16000;
        #endregion

        #region Fields
        private readonly LcdDisplay Display = null;
        private readonly TextBox Output = null;
        private readonly Runtime Runtime = null;
        private readonly DownloadServer Server = null;
        #endregion

        #region Constructor
        public MainForm(int port)
        {
            Display = new LcdDisplay(this);
            Output = new TextBox();
            Output.Multiline = true;
            Output.ReadOnly = true;
            Output.ScrollBars = ScrollBars.Vertical;
            // The text area sits 4 pixels below the display and is as wide as it, so the client
            // size can be taken from the display's width and the text area's bottom.
            Output.SetBounds(0, Display.Height + 4, Display.Width, 160);
            Output.Parent = this;
            ClientSize = new Size(Display.Width, Output.Bottom);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;

            Runtime = new Runtime(this);
            Runtime.DeviceOutput += OnDeviceOutput;
            Runtime.DisplayOutput += OnDisplayOutput;

            // A port that is taken, by another emulator say, gives way to the next free one above
            // it; the title shows the port listened on.
            while (Server == null)
            {
                try
                {
                    // The base TcpServer starts its listener here, and a taken port makes that
                    // start throw. The loop retries: if 1024 is taken, 1025 is tried, and so on.
                    Server = new DownloadServer(this, port);
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.AddressAlreadyInUse)
                {
                    port++;
                }
            }
            Text = "Emulator - " + port;
            Server.RestartRequest += OnRestartRequest;
            Server.DownloadComplete += OnDownloadComplete;
        }
        #endregion

        #region Event Handling
        private void OnDeviceOutput(object sender, DeviceOutputArgs e)
        {
            string text = Output.Text + e.Text;
            // Example: 15990 characters already shown plus 20 new ones make 16010, so
            // Substring(10) keeps the newest 16000.
            if (text.Length > OutputLimit)
                text = text.Substring(text.Length - OutputLimit);
            Output.Text = text;
            Output.SelectionStart = text.Length;
            Output.ScrollToCaret();
            // Only the new text is forwarded, not the trimmed buffer, so a host reading the link
            // sees each character once.
            Server.Send(e.Text);
        }

        private void OnDisplayOutput(object sender, DisplayOutputArgs e)
        {
            Display.SetPage(e.Page, e.Data);
        }

        private void OnRestartRequest(object sender, EventArgs e)
        {
            Runtime.Reset();
            Output.Clear();
            Display.ClearAll();
        }

        private void OnDownloadComplete(object sender, DownloadCompleteArgs e)
        {
            Runtime.Reset();
            Runtime.Load(e.Bytecode);
            Runtime.Run();
        }
        #endregion
    }
}
