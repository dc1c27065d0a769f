/*
 * Wraps the native Runtime.dll, which runs a loaded program and reports its text and display
 * output through two callbacks. The constructor hands the native side function pointers for
 * DoDeviceOutput and DoDisplayOutput. Load, Reset, Run and Terminate forward to the native calls
 * and return true only when those return 0. The callbacks gather output under a lock and post one
 * BeginInvoke to the owner control's thread. There DoPendingOutput or DoPendingPages takes
 * everything gathered so far and raises DeviceOutput or DisplayOutput.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Emulator
{
    #region Callback Handling
    public delegate void DeviceOutputHandler(object sender, DeviceOutputArgs e);
    public delegate void DisplayOutputHandler(object sender, DisplayOutputArgs e);
    #endregion

    public class Runtime
    {
        #region Constants
        private const int OK = 0;
        private const int FAULT = -1;
        /// <summary>
        /// Most characters kept in one device's pending run; older text in that run is cut off.
        /// </summary>
        private const int PendingLimit = 16000;
        /// <summary>
        /// Most runs of device text kept; adding a 17th drops the oldest.
        /// </summary>
        private const int PendingRuns = 16;
        #endregion

        #region Imports
        [DllImport("Runtime.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int InitRuntime(IntPtr device, IntPtr display);

        [DllImport("Runtime.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int TerminateRuntime();

        [DllImport("Runtime.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int LoadApplication(byte[] code, int size);

        [DllImport("Runtime.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int StartApplication();

        [DllImport("Runtime.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int ResetApplication();
        #endregion

        #region Delegates
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DeviceCallback(int device, string text);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DisplayCallback(int page, IntPtr data, int count);
        #endregion

        #region Fields
        private readonly Control Parent = null;
        /// <summary>
        /// Kept in fields so the garbage collector does not free the delegates while the native
        /// side still holds pointers to them.
        /// </summary>
        private readonly DeviceCallback DeviceOutputFunc = null;
        private readonly DisplayCallback DisplayOutputFunc = null;
        /// <summary>Device text not yet taken by the owner, in runs of one device each.</summary>
        private readonly List<KeyValuePair<int, StringBuilder>> Pending = new List<KeyValuePair<int, StringBuilder>>();
        /// <summary>
        /// Holds the latest bytes for each page until DoPendingPages runs; a newer callback for the
        /// same page replaces the older data.
        /// </summary>
        private readonly Dictionary<int, byte[]> PendingPages = new Dictionary<int, byte[]>();
        #endregion

        #region Events
        public event DeviceOutputHandler DeviceOutput = null;
        public event DisplayOutputHandler DisplayOutput = null;
        #endregion

        #region Constructor
        public Runtime(Control owner)
        {
            Parent = owner;
            DeviceOutputFunc = new DeviceCallback(DoDeviceOutput);
            DisplayOutputFunc = new DisplayCallback(DoDisplayOutput);
            _ = InitRuntime
                (
                    Marshal.GetFunctionPointerForDelegate(DeviceOutputFunc),
                    Marshal.GetFunctionPointerForDelegate(DisplayOutputFunc)
                );
        }
        #endregion

        #region Output Methods
        private int DoDeviceOutput(int device, string text)
        {   // Callback from runtime, do the call from the control's thread to avoid multi-thread issues
            if (DeviceOutput != null)
            {
                // Text is gathered until the owner takes it, so a program printing in a loop
                // queues one call at a time rather than one per print. BeginInvoke returns at
                // once, so the native runtime never waits for the UI; it needs the owner's window
                // handle to exist. Beyond PendingLimit characters or PendingRuns runs the oldest
                // text is dropped.
                lock (Pending)
                {
                    // An empty list means no drain is queued, since DoPendingOutput clears it. So
                    // only one BeginInvoke is posted for each batch, however many callbacks arrive
                    // before it runs.
                    if (Pending.Count == 0)
                        Parent.BeginInvoke(new MethodInvoker(DoPendingOutput));
                    // A new run starts only when the device changes. Device 1 sending a, device 1
                    // sending b and device 2 sending c gives runs 1:ab and 2:c, raised as two
                    // events.
                    if ((Pending.Count == 0) || (Pending[Pending.Count - 1].Key != device))
                        Pending.Add(new KeyValuePair<int, StringBuilder>(device, new StringBuilder()));
                    if (Pending.Count > PendingRuns)
                        Pending.RemoveAt(0);
                    StringBuilder last = Pending[Pending.Count - 1].Value;
                    last.Append(text);
                    // Keeps only the newest PendingLimit characters: a run of 16010 loses its
                    // first 10.
                    if (last.Length > PendingLimit)
                        last.Remove(0, last.Length - PendingLimit);
                }
            }
            return OK;
        }

        private void DoPendingOutput()
        {
            KeyValuePair<int, StringBuilder>[] pending;
            lock (Pending)
            {
                // Taking a snapshot and clearing under the lock lets the handlers run outside it.
                // It also lets the next callback queue a fresh drain.
                pending = Pending.ToArray();
                Pending.Clear();
            }
            foreach (KeyValuePair<int, StringBuilder> output in pending)
                DeviceOutput(this, new DeviceOutputArgs(output.Key, output.Value.ToString()));
        }

        private int DoDisplayOutput(int page, IntPtr pointer, int count)
        {   // Callback from runtime, do the call from the control's thread to avoid multi-thread issues
            if (DisplayOutput != null)
            {
                // Only 1 to 255 bytes are accepted; other counts are dropped without an event. The
                // bytes are copied so the event data does not depend on the native buffer after
                // the callback returns.
                if ((count > 0) && (count < 256))
                {
                    byte[] data = new byte[count];
                    Marshal.Copy(pointer, data, 0, count);
                    // As with the text, only the newest data of each page waits for the owner.
                    lock (PendingPages)
                    {
                        if (PendingPages.Count == 0)
                            Parent.BeginInvoke(new MethodInvoker(DoPendingPages));
                        PendingPages[page] = data;
                    }
                }
            }
            return OK;
        }

        private void DoPendingPages()
        {
            Dictionary<int, byte[]> pending;
            lock (PendingPages)
            {
                // Copied and then cleared under the lock, for the same reasons as in
                // DoPendingOutput.
                pending = new Dictionary<int, byte[]>(PendingPages);
                PendingPages.Clear();
            }
            foreach (KeyValuePair<int, byte[]> page in pending)
                DisplayOutput(this, new DisplayOutputArgs(page.Key, page.Value));
        }
        #endregion

        public bool Load(Bytecode bytecode)
        {
            return LoadApplication((byte[])bytecode, bytecode.Length) == OK;
        }

        public bool Reset()
        {
            return ResetApplication() == OK;
        }

        public bool Run()
        {
            return StartApplication() == OK;
        }

        public bool Terminate()
        {
            return TerminateRuntime() == OK;
        }
    }
}
