using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Codepad;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
    /// <summary>
    /// Base of the tests that drive the IDE through its own handlers: each test gets a MainForm,
    /// created but not shown, as if Codepad.exe had started (so it finds cscript.exe and cvisu.exe
    /// beside itself), and a folder of its own. Needs a display (run under Xvfb).
    /// </summary>
    public abstract class IdeTests
    {
        private const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Instance;

        protected string Folder;
        protected MainForm Form;
        private string[] Arguments;

        /// <summary>
        /// Mono's Application.StartupPath is the folder of argv[0], which here is the test host.
        /// </summary>
        [DllImport("__Internal")]
        private static extern int mono_runtime_set_main_args(int argc, string[] argv);

        [TestInitialize]
        public void OpenIde()
        {
            Arguments = Environment.GetCommandLineArgs();
            mono_runtime_set_main_args(1, new[] { typeof(MainForm).Assembly.Location });
            Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Folder);
            Form = new MainForm();
            _ = Form.Handle;
        }

        [TestCleanup]
        public void CloseIde()
        {
            Form.Dispose();
            mono_runtime_set_main_args(Arguments.Length, Arguments);
            Directory.Delete(Folder, true);
        }

        protected static object Invoke(object owner, string method, params object[] args) =>
            owner.GetType().GetMethod(method, Members).Invoke(owner, args);

        protected static object Field(object owner, string name) =>
            owner.GetType().GetField(name, Members).GetValue(owner);

        protected object Call(string handler, object sender = null, EventArgs args = null) =>
            Invoke(Form, handler, sender, args ?? EventArgs.Empty);

        protected object Get(string field) => Field(Form, field);

        protected Codepad.Editor CurrentEditor => (Codepad.Editor)Get("CurrentEditor");

        protected string[] BuildLines => ((ListBox)Get("BuildOutput")).Items.Cast<object>().Select(x => x.ToString()).ToArray();

        /// <summary>
        /// Opens the file from the recent-files menu, whose item text is "&amp;0  path".
        /// </summary>
        protected void OpenRecent(string file) => Call("OnRecentFileOpenClick", new ToolStripMenuItem("&0  " + file));

        /// <summary>
        /// Points the IDE's Controller at 127.0.0.1 and the port.
        /// </summary>
        protected Connections.Controller ControllerAt(int port)
        {
            var controller = (Connections.Controller)Get("Controller");
            controller.Ethernet = true;
            controller.Address = "127.0.0.1";
            controller.Port = port;
            return controller;
        }

        /// <summary>
        /// Runs the action while each tick hands the modal dialog then shown to the next answer.
        /// </summary>
        protected static void Answering(Action run, params Action<Form>[] answers)
        {
            var queue = new Queue<Action<Form>>(answers);
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                    if (dialog != null && queue.Count > 0) queue.Dequeue()(dialog);
                };
                timer.Start();
                run();
            }
            Assert.AreEqual(0, queue.Count, "dialogs not shown");
        }

        /// <summary>
        /// Pumps the window's messages until done holds, at most 5 s; again is repeated every
        /// 200 ms meanwhile.
        /// </summary>
        protected internal static bool Wait(Func<bool> done, Action again = null)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            DateTime next = DateTime.Now;
            while (!done() && DateTime.Now < end)
            {
                if (again != null && DateTime.Now >= next)
                {
                    again();
                    next = DateTime.Now.AddMilliseconds(200);
                }
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }
    }

    internal static class Loopback
    {
        /// <summary>
        /// A port of 127.0.0.1 that nothing listens on, for a server the test starts.
        /// </summary>
        public static int FreePort()
        {
            TcpListener probe = new(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
