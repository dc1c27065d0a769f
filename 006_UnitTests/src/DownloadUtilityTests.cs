/*
 * Tests the standalone download tool's Controller, Download, TraceTextBox and RegSection types,
 * reached through the extern alias DownloadUtility because the IDE has types with the same
 * namespaces and names. Each network test starts DeviceStub.Device on a free loopback port. It
 * points a Controller at that port and checks the records the device received, the download state
 * or the trace text. A private hex converter is reached by reflection, and the string-list test
 * writes to the registry and removes its key at the end.
 */
extern alias DownloadUtility;
using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
    [TestClass]
    public class DownloadUtilityTests
    {
        [TestMethod]
        public void Test_DownloadFile_SendsEveryRecordToTheDevice()
        {
            int port = Loopback.FreePort();
            var device = new DeviceStub.Device(port);
            device.Start();
            // Appending ".cod" gives a second path, next to the temp file GetTempFileName created.
            // That second file only comes into being with WriteAllLines.
            string file = Path.GetTempFileName() + ".cod";
            File.WriteAllLines(file, new[] { "[Info]", "[Program]",
                ":0400000001020304F2", ":0400040005060708DE", ":00000001FF", "[Symbols]" });

            var controller = new DownloadUtility::Connections.Controller(null) { Ethernet = true, Address = "127.0.0.1", Port = port };
            controller.DownloadFile(file);
            Assert.IsTrue(controller.IsDownload);
            // This waits at most 100 × 50 ms, about 5 seconds, for IsDownload to clear, and only
            // then stops the device.
            for (int i = 0; i < 100 && controller.IsDownload; i++)
                Thread.Sleep(50);
            device.Stop();

            Assert.IsTrue(device.Downloaded);
            // Only the three ":" lines reach the device. The [Info], [Program] and [Symbols] lines
            // are not among the records it got.
            CollectionAssert.AreEqual(new[] { ":0400000001020304F2", ":0400040005060708DE", ":00000001FF" }, device.Records);
        }

        [TestMethod]
        public void Test_DownloadFile_WithNoDeviceDoesNotStart()
        {
            string file = Path.GetTempFileName() + ".cod";
            File.WriteAllLines(file, new[] { ":00000001FF" });

            // Nothing listens on a freshly found free port, so the connection fails and
            // DownloadFile returns with no download started.
            var controller = new DownloadUtility::Connections.Controller(null) { Ethernet = true, Address = "127.0.0.1", Port = Loopback.FreePort() };
            controller.DownloadFile(file);
            Assert.IsFalse(controller.IsDownload);
        }

        [TestMethod]
        public void Test_EsxOver64KiB_SecondBlockHasUpperAddress1()
        {
            var loader = new DownloadUtility::Connections.Download(null);
            var convert = loader.GetType().GetMethod("ToIntelHex", BindingFlags.NonPublic | BindingFlags.Instance);
            // At 32 bytes per record, the first 65536 bytes take 2048 records. So index 2048 is
            // expected to hold the Intel HEX type 04 record with upper address 0001, whose
            // checksum is 0x100 − (02+00+00+04+00+01 = 07) = F9.
            var lines = (string[])convert.Invoke(loader, new object[] { new byte[65536 + 32], 32 });
            Assert.AreEqual(":020000040001F9", lines[2048]);
        }

        [TestMethod]
        public void Test_TraceShowsTextAfterEmptyFrameAndEscapes()
        {
            int port = Loopback.FreePort();
            var device = new DeviceStub.Device(port);
            device.Start();
            // The owner gets a window handle before the controller is built from it.
            using var owner = new Control();
            _ = owner.Handle;
            string trace = "";
            var controller = new DownloadUtility::Connections.Controller(owner) { Ethernet = true, Address = "127.0.0.1", Port = port };
            controller.TraceMessage = (sender, e) => trace += e.TraceMessage;
            try
            {
                Assert.IsTrue(controller.Connect());
                Thread.Sleep(200);
                // a reset reply with no payload, then text
                ushort crc = DeviceStub.Device.CRC16(new byte[] { 0x81, 0x00 }, 0, 2);
                device.Print("\x01\x30\x81\x00" + (char)(crc & 0xFF) + (char)(crc >> 8) + "Hi");
                Assert.IsTrue(IdeTests.Wait(() => trace == "Hi"), trace);
                // text after a value ended by CR, with another ESC in the same buffer
                device.Print("\x1b" + "Ex=1\rab\x1b\n");
                // Compared with "Hi", the trace gains one ESC byte and then "ab". The "Ex=1"
                // value, its CR and the final LF do not show.
                Assert.IsTrue(IdeTests.Wait(() => trace == "Hi\x1b" + "ab"), trace);
            }
            finally
            {
                controller.Disconnect();
                device.Stop();
            }
        }

        [TestMethod]
        public void Test_TraceTextBoxShowsTextAppendedFromReceiveThread()
        {
            using var owner = new Form();
            var console = new DownloadUtility::Terminal.TraceTextBox(owner);
            // Creating the handle first gives the box its window, as in a shown dialog. The text
            // is then appended from a second thread, and Wait polls until it appears.
            _ = console.Handle;
            var receive = new Thread(() => console.Append("Hi"));
            receive.Start();
            receive.Join();
            Assert.IsTrue(IdeTests.Wait(() => console.Text == "Hi"), console.Text);
        }

        [TestMethod]
        public void Test_StringListReadsBackTheLastListSaved()
        {
            var section = new DownloadUtility::Persistence.RegSection("Tests", true);
            try
            {
                // Another value in the same section means reading the list must pick out only its
                // own entries.
                section.SetString("Other", "x");
                section.SetStringList("File", new[] { "a", "b", "c" });
                section.SetStringList("File", new[] { "d" });
                // Writing a one-item list after a three-item one must read back just "d", with
                // none of the earlier "b" or "c".
                CollectionAssert.AreEqual(new[] { "d" }, section.GetStringList("File"));
            }
            finally
            {
                section.Close();
                // The section is closed before its key is deleted, and the deletion sits in
                // finally so no key stays behind.
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKey(@"Software\Tordavio\DownloadUtility\Tests");
            }
        }
    }
}
