using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Codepad;
using DeviceStub;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
    /// <summary>
    /// Drives the IDE's Monitor, Debug and Scope panes as MainForm joins them, with its Controller
    /// connected over TCP to the device stand-in on a free port of 127.0.0.1. The window needs a
    /// display (run under Xvfb); it is never shown, its messages are pumped here.
    /// </summary>
    [TestClass]
    public class MonitorTests : IdeTests
    {
        private void Run(Action<MainForm, Device> test, bool connect = true)
        {
            int port = Loopback.FreePort();
            Device device = new(port);
            device.Start();
            try
            {
                var controller = ControllerAt(port);
                if (connect)
                    Assert.IsTrue(controller.Connect());
                test(Form, device);
                controller.Disconnect();
            }
            finally
            {
                device.Stop();
            }
        }

        [TestMethod]
        public void Test_MonitorRegisterWriteReadBack()
        {
            Run((form, device) =>
            {
                var setup = (SetupGridView)Field(form, "SetupOutput");
                // RegisterDialog's value for 1234: all 16 bits to be written, then the value.
                setup.WriteRequest(setup, new RequestEventArgs(DataKind.Register, 5, new[] { (0xFFFF << 16) | 1234 }));
                setup.Registers.Expanded = true;
                setup.Registers.Nodes[0].Expanded = true;
                setup.BringToFront();
                Assert.IsTrue(Wait(() => setup.Registers.Nodes[0].Nodes[5].Value == "1234"));
                Assert.AreEqual("Regs[5]=1234", setup.Registers.Nodes[0].Nodes[5].ToString());
            });
        }

        [TestMethod]
        public void Test_MonitorWriteDisconnected()
        {
            // While disconnected a write sends nothing.
            Run((form, device) =>
            {
                var setup = (SetupGridView)Field(form, "SetupOutput");
                setup.WriteRequest(setup, new RequestEventArgs(DataKind.Register, 5, new[] { (0xFFFF << 16) | 1234 }));
                Thread.Sleep(300);
                Assert.AreEqual(0, device.Register[5]);
            }, false);
        }

        [TestMethod]
        public void Test_MonitorClockWrittenFromDateRow()
        {
            Run((form, device) =>
            {
                var setup = (SetupGridView)Field(form, "SetupOutput");
                // The clock dialog, once it shows, is answered OK with Thursday 02.01.2025 12:00:05.
                var answer = new System.Windows.Forms.Timer { Interval = 50 };
                answer.Tick += (sender, e) =>
                {
                    var dialog = Application.OpenForms.OfType<DateTimeDialog>().FirstOrDefault();
                    if (dialog == null) return;
                    answer.Stop();
                    dialog.Date = "02.01.2025";
                    dialog.Time = "12:00:05";
                    dialog.DialogResult = DialogResult.OK;
                };
                answer.Start();
                Invoke(setup, "EnterValue", setup.Clock.Nodes[1]);
                int time = 12 * 3600 + 5, date = 9133 * 86400 + time;
                Assert.IsTrue(Wait(() => device.DateTime[1] == date));
                CollectionAssert.AreEqual(new[] { time, date, 4 }, device.DateTime);
            });
        }

        [TestMethod]
        public void Test_DebugWatchValue()
        {
            Run((form, device) =>
            {
                var debug = (DebugGridView)Field(form, "DebugOutput");
                debug.Add("other", "1");
                // A name already listed is updated in place.
                debug.Add("count", "1");
                Assert.IsTrue(Wait(() => debug.Items.Contains("count=7"), () => device.Print("\x1b" + "Ecount=7\r\n")));
                CollectionAssert.AreEqual(new[] { "other=1", "count=7" }, debug.Items.Cast<string>().ToArray());
            });
        }

        [TestMethod]
        public void Test_ScopeValue()
        {
            Run((form, device) =>
            {
                var scope = (Scope)Field(form, "ScopeOutput");
                var record = scope.Controls.OfType<ToolStrip>().Single().Items[0];
                record.PerformClick();
                Assert.AreEqual("Stop", record.Text);
                // The value has a point as its decimal mark, whatever the culture.
                var channel = ((Channel[])Field(scope, "Channels"))[0];
                Assert.IsTrue(Wait(() => channel.Count > 0, () => device.Print("\x1b" + "A1.5\r\n")));
                Assert.AreEqual(1.5, channel.Last().Value);
            });
        }
    }
}
