using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DeviceStub;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using VisuViewer;

namespace UnitTests
{
    /// <summary>
    /// The viewer's controllers against the device stand-in over Modbus TCP, and its window
    /// switching pages of a package built by cvisu. Needs a display (run under Xvfb).
    /// </summary>
    [TestClass]
    public class ViewerTests
    {
        /// <summary>
        /// Pumps the window messages (the controller polls on a Forms timer) until done or 5 s.
        /// </summary>
        private static bool Pump(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
                Application.DoEvents();
            return done();
        }

        [TestMethod]
        public void Test_ModbusTcpReadsTheDeviceRegisters()
        {
            int port = Loopback.FreePort();
            Device device = new(Loopback.FreePort(), port);
            device.Register[5] = 1234;
            device.Register[6] = 77;
            device.Start();
            Controller controller = new(Protocol.ModbusTCP, 1, "127.0.0.1", port, 2000, "USB1", "8N1", 115200);
            try
            {
                Assert.IsTrue(controller.Connect());
                Assert.IsTrue(Pump(() => controller.ReadRegister(5) == 1234 && controller.ReadRegister(6) == 77));
            }
            finally
            {
                controller.Disconnect();
                device.Stop();
            }
        }

        /// <summary>
        /// A whole register goes as write single, a bit as mask write that keeps the other bits.
        /// </summary>
        [TestMethod]
        public void Test_ModbusTcpWritesRegistersAndBits()
        {
            int port = Loopback.FreePort();
            Device device = new(Loopback.FreePort(), port);
            device.Register[6] = 0x0101;
            device.Start();
            Controller controller = new(Protocol.ModbusTCP, 1, "127.0.0.1", port, 2000, "USB1", "8N1", 115200);
            try
            {
                Assert.IsTrue(controller.Connect());
                controller.WriteRegister(5, 500);
                controller.WriteRegisterBit(6, 3, 1);
                controller.WriteRegisterBit(6, 0, 0);
                Assert.IsTrue(Pump(() => device.Register[5] == 500 && device.Register[6] == 0x0108));
            }
            finally
            {
                controller.Disconnect();
                device.Stop();
            }
        }

        /// <summary>
        /// A serial frame without payload (length byte 0) ends at its CRC, so the read reply after
        /// it still reaches the registers.
        /// </summary>
        [TestMethod]
        public void Test_SerialReplyAfterAnEmptyFrameIsRead()
        {
            SerialProtocol protocol = new("USB1");
            ResponseEventArgs response = null;
            protocol.OnResponse = (sender, e) => response = e;
            byte[] Frame(params byte[] data)
            {
                ushort crc = protocol.Crc16(data);
                return new byte[] { 0x01, 0x30 }.Concat(data).Concat(new[] { (byte)(crc & 0xff), (byte)(crc >> 8) }).ToArray();
            }

            protocol.ReceiveFrame(Frame(0xA8, 0));
            protocol.ReceiveFrame(Frame(0x98, 5, 0, 5, 1, 0x04, 0xD2));
            Assert.IsNotNull(response);
            Assert.AreEqual(5, response.Index);
            CollectionAssert.AreEqual(new[] { 1234 }, response.Values);
        }

        /// <summary>
        /// A page as cvisu writes it: keys are found by their whole name, also behind a comment
        /// that starts with the same word, and a doubled quote reads as one.
        /// </summary>
        [TestMethod]
        public void Test_PageKeysAndQuotedTextAreRead()
        {
            string text = "FrontendVisuPage{\r\nSchema:\"V1.0\";\r\nObjects[\r\n" +
                "Shape{\r\nComment:\"Radius rounds the corners\";\r\nRadius:\"5\";\r\n},\r\n" +
                "Image{\r\nComment:\"Blinking while the pump runs\";\r\nBlinking:\"500\";\r\n},\r\n" +
                "Label{\r\nText:\"say \"\"hi\"\" now\";\r\n}]\r\n}\r\n";
            using VisuPage page = new(null, new MemoryStream(Encoding.UTF8.GetBytes(text)));
            Assert.AreEqual(5, ((VisuPageShape)page.PageItems[0]).ShapeProperties.Radius);
            Assert.AreEqual(500, ((VisuPageImage)page.PageItems[1]).ImageProperties.Blinking);
            Assert.AreEqual("say \"hi\" now", ((VisuPageLabel)page.PageItems[2]).LabelProperties.Text);
        }

        /// <summary>
        /// Pressing and releasing a Show button replaces page0 with the linked page. Nothing listens
        /// on the page's port, so the page keeps asking to connect meanwhile.
        /// </summary>
        [TestMethod]
        public void Test_ShowButtonOpensTheLinkedPage()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string info = "Protocol:\"ModbusTCP\";\r\nAddress:\"127.0.0.1\";\r\nPort:\"" + Loopback.FreePort() + "\";\r\n";
            File.WriteAllText(Path.Combine(folder, "main.vis"), "FrontendVisuPage{\r\n" + info +
                "Objects[\r\nButton{Top:\"10\";Left:\"10\";Width:\"100\";Height:\"40\";Register:\"0\";Show:\"second\";}\r\n]\r\n}\r\n");
            File.WriteAllText(Path.Combine(folder, "second.vis"), "FrontendVisuPage{\r\n" + info + "Objects[\r\n]\r\n}\r\n");
            VisuBuilder.Builder builder = new();
            Assert.IsTrue(builder.Build(Path.Combine(folder, "main.vis")));
            Assert.IsTrue(builder.Packaging(Path.Combine(folder, "main.vpg")));

            VisuViewer.Properties.Settings.Default.HttpPort = Loopback.FreePort();
            using MainForm form = new(Path.Combine(folder, "main.vpg"));
            form.Show();
            Assert.AreEqual("Main", form.Page.PageName);

            MouseEventArgs click = new(MouseButtons.Left, 1, 20, 20, 0);
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form.Page, new object[] { click });
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form.Page, new object[] { click });
            Assert.IsTrue(Pump(() => form.Page.PageName == "Second"));
        }
    }
}
