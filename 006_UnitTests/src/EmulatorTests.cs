using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
    /// <summary>
    /// Drives the emulator's window as the IDE does: a host on 127.0.0.1 sends the reset frame and
    /// the records of a .cod file. The window needs a display (run under Xvfb).
    /// </summary>
    [TestClass]
    public class EmulatorTests
    {
        /// <summary>SYNC 01 30, payload 81 00 (reset), CRC-16 of the payload, low byte first.</summary>
        private static readonly byte[] ResetFrame = { 0x01, 0x30, 0x81, 0x00, 0x61, 0xE0 };

        private readonly Builder Builder = new();

        /// <summary>
        /// Runs host on its own thread while this thread pumps the window's messages.
        /// </summary>
        private static string Host(System.Func<NetworkStream, string> host)
        {
            int port = Loopback.FreePort();
            using Emulator.MainForm form = new(port);
            _ = form.Handle;
            Task<string> task = Task.Run(() =>
            {
                using TcpClient client = new("127.0.0.1", port);
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 3000;
                return host(stream);
            });
            while (!task.IsCompleted)
                Application.DoEvents();
            return task.Result;
        }

        private static string Read(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            int received = 0;
            try
            {
                while (received < count)
                    received += stream.Read(buffer, received, count - received);
            }
            catch (IOException) { }
            return Encoding.ASCII.GetString(buffer, 0, received);
        }

        [TestMethod]
        public void Test_Download()
        {
            Assert.IsNotNull(Builder.Build("int i=0\nwhile i<5\n  print i\n  inc i\nendwhile"));
            string[] records = File.ReadAllLines("Sample.cod").Where(x => x.StartsWith(":")).ToArray();

            long fastest = long.MaxValue;
            string answers = Host(stream =>
            {
                // The IDE sends each record without line end and waits for its ".".
                stream.Write(ResetFrame, 0, ResetFrame.Length);
                string text = Read(stream, 2);
                foreach (string record in records)
                {
                    var watch = System.Diagnostics.Stopwatch.StartNew();
                    stream.Write(Encoding.ASCII.GetBytes(record), 0, record.Length);
                    text += Read(stream, 1);
                    fastest = System.Math.Min(fastest, watch.ElapsedMilliseconds);
                }
                return text + Read(stream, 5);
            });
            Assert.AreEqual("OK" + new string('.', records.Length) + "01234", answers);
            // The IDE listens only once it has sent, so a "." sent at once could go unread.
            Assert.IsTrue(fastest >= 10, fastest + " ms");
        }

        [TestMethod]
        public void Test_DownloadWrongChecksum()
        {
            Assert.IsNotNull(Builder.Build("print 7"));
            string[] records = File.ReadAllLines("Sample.cod").Where(x => x.StartsWith(":")).ToArray();
            string data = records[0];
            records[0] = data.Remove(data.Length - 2) + (System.Convert.ToByte(data.Substring(data.Length - 2), 16) ^ 1).ToString("X2");

            // The broken record gets no ".", the download is dropped and nothing runs.
            string answers = Host(stream =>
            {
                stream.Write(ResetFrame, 0, ResetFrame.Length);
                string text = Read(stream, 2);
                stream.ReadTimeout = 500;
                foreach (string record in records)
                {
                    stream.Write(Encoding.ASCII.GetBytes(record), 0, record.Length);
                    text += Read(stream, 1);
                }
                return text + Read(stream, 1);
            });
            Assert.AreEqual("OK", answers);
        }

        [TestMethod]
        public void Test_ResetWrongCrc()
        {
            // A reset frame whose CRC does not match is not answered.
            string answer = Host(stream =>
            {
                byte[] frame = (byte[])ResetFrame.Clone();
                frame[5] ^= 0xFF;
                stream.Write(frame, 0, frame.Length);
                stream.ReadTimeout = 500;
                return Read(stream, 2);
            });
            Assert.AreEqual(string.Empty, answer);
        }
    }
}
