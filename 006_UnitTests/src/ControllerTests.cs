using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Codepad;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
    /// <summary>
    /// The IDE's controller jobs through its MainForm, whose Controller feeds the Console pane
    /// (TraceOutput), against the device stand-in or the emulator on a free port of 127.0.0.1.
    /// Needs a display (run under Xvfb).
    /// </summary>
    [TestClass]
    public class ControllerTests : IdeTests
    {
        private Connections.Controller Controller;
        private Terminal.TraceTextBox Console;
        private int Port;

        [TestInitialize]
        public void PointAtPort()
        {
            Port = Loopback.FreePort();
            Controller = ControllerAt(Port);
            Console = (Terminal.TraceTextBox)Get("TraceOutput");
        }

        [TestMethod]
        public void Test_ConnectResetDisconnect()
        {
            Assert.IsFalse(Controller.Connect(), "nothing listens yet");

            var device = new DeviceStub.Device(Port);
            bool reset = false;
            device.Log = text => reset |= text == "reset";
            device.Start();
            try
            {
                Call("OnConnectClick");
                Assert.IsTrue(Controller.IsConnected);
                var status = (ToolStripStatusLabel)Get("ConnectStatusLabel");
                Assert.IsTrue(Wait(() => status.Text == "TCP 127.0.0.1 : " + Port));

                // The device answers the reset frame with "OK", which shows in the console.
                Call("OnResetClick");
                Assert.IsTrue(Wait(() => Console.Text == "OK"));
                Assert.IsTrue(reset);

                Call("OnConnectClick");
                Assert.IsFalse(Controller.IsConnected);
                Assert.IsTrue(Wait(() => status.Text == ""));
            }
            finally
            {
                device.Stop();
            }
        }

        [TestMethod]
        public void Test_DownloadRunsAndPrintsToConsole()
        {
            Assert.IsNotNull(new Builder().Build("int i=0\nwhile i<5\n  print i\n  inc i\nendwhile"));
            using Emulator.MainForm emulator = new(Port);
            _ = emulator.Handle;

            // Connected first, the link stays open after the download, as DownloadDialog leaves it.
            Call("OnConnectClick");
            int progress = 0;
            Controller.ProgressMessage += (sender, e) => progress = e.Progress;
            Controller.DownloadFile("Sample.cod");
            Assert.IsTrue(Controller.IsDownload);

            Assert.IsTrue(Wait(() => progress == 100 && Console.Text == "01234"), Console.Text);
            Assert.IsTrue(Controller.IsConnected);
        }

        [TestMethod]
        public void Test_ClosedDownloadDialogTakesNoLaterDownload()
        {
            // Not in a download format: the device takes the link and the download ends in an error.
            string file = Path.Combine(Folder, "text.cod");
            File.WriteAllText(file, "print 1");
            var seen = new HashSet<Form>();
            int messages = 0, before = 0;
            // Each dialog is answered as a user would: the file is given and Download clicked, every
            // message is confirmed, and once a message came the dialog is cancelled.
            using var answer = new Timer { Interval = 50 };
            answer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (dialog is MessageDlg)
                {
                    if (seen.Add(dialog)) messages++;
                    dialog.DialogResult = DialogResult.OK;
                }
                else if (dialog is DownloadDialog download && seen.Add(download))
                {
                    before = messages;
                    download.Filename = file;
                    download.BeginInvoke(new Action(download.AcceptButton.PerformClick));
                }
                else if (dialog != null && messages > before) Invoke(dialog, "OnCancelClick", dialog, EventArgs.Empty);
            };
            answer.Start();

            // Nothing listens: the download can't start, which one message says.
            Call("OnDownloadClick");
            Assert.AreEqual(1, messages);

            var device = new DeviceStub.Device(Port);
            device.Start();
            try
            {
                // Only the open dialog reports the error of the later download.
                Call("OnDownloadClick");
                Assert.AreEqual(2, messages);
            }
            finally
            {
                device.Stop();
            }
        }

        [TestMethod]
        public void Test_ConsoleShowsDeviceTextAsHex()
        {
            var device = new DeviceStub.Device(Port);
            device.Start();
            try
            {
                Call("OnConnectClick");
                Console.FormatAsHex = true;
                // the device takes the host on its own thread
                System.Threading.Thread.Sleep(200);
                device.Print("Hi\r");
                Assert.IsTrue(Wait(() => Console.Text == "48 69 0d "), Console.Text);
            }
            finally
            {
                device.Stop();
            }
        }

        [TestMethod]
        public void Test_ConsoleShowsTextAfterEmptyFrameAndEscapes()
        {
            var device = new DeviceStub.Device(Port);
            device.Start();
            try
            {
                Call("OnConnectClick");
                System.Threading.Thread.Sleep(200);
                // a confirmation frame with no payload, then text
                ushort crc = DeviceStub.Device.CRC16(new byte[] { 0x81, 0x00 }, 0, 2);
                device.Print("\x01\x30\x81\x00" + (char)(crc & 0xFF) + (char)(crc >> 8) + "Hi");
                Assert.IsTrue(Wait(() => Console.Text == "Hi"), Console.Text);
                // text after a value ended by CR, with another ESC in the same buffer
                device.Print("\x1b" + "Ex=1\rab\x1b\n");
                Assert.IsTrue(Wait(() => Console.Text == "Hi.ab"), Console.Text);
            }
            finally
            {
                device.Stop();
            }
        }

        [TestMethod]
        public void Test_ConsoleShowsTextAppendedFromReceiveThread()
        {
            // the console has its window, as in the shown IDE
            _ = Console.Handle;
            var receive = new System.Threading.Thread(() => Console.Append("Hi"));
            receive.Start();
            receive.Join();
            Assert.IsTrue(Wait(() => Console.Text == "Hi"), Console.Text);
        }
    }
}
