/*
 * Wraps the native Runtime.dll for the tests. The constructor hands it two callbacks, Load passes
 * the compiled bytes across, and Run and Reset start or reset the program. Text the program writes
 * to device 0 collects in Output, while display output is accepted and discarded. Each native call
 * returns 0 for success, which the wrapper methods turn into true.
 */
using System;
using System.Runtime.InteropServices;
using Emulator;

namespace UnitTests
{
    public class Runtime
    {
        #region Common Constants
        private const int OK = 0;
        private const int FAULT = -1;
        #endregion

        #region Common Data Types
        /// <summary>
        /// Cdecl on the delegates matches the Cdecl imports, and the text arrives as an ANSI C
        /// string marshalled into a .NET string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DeviceCallback(int device, [MarshalAs(UnmanagedType.LPStr)] string text);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DisplayCallback(int page, IntPtr data, int count);
        #endregion

        #region Runtime CPP Exported Methods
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

        /// <summary>
        /// Kept in fields so the delegates stay alive for as long as native code may call through
        /// the pointers made from them. A delegate that had been collected would leave the native
        /// side calling into freed code.
        /// </summary>
        private readonly DeviceCallback? DeviceOutputFunc = null;

        private readonly DisplayCallback? DisplayOutputFunc = null;

        public string Output = string.Empty;

        public Runtime()
        {
            DeviceOutputFunc = new DeviceCallback(DoDeviceOutput);
            DisplayOutputFunc = new DisplayCallback(DoDisplayOutput);
            // The init result is discarded, so a failed start shows only when later calls fail.
            _ = InitRuntime(Marshal.GetFunctionPointerForDelegate(DeviceOutputFunc), Marshal.GetFunctionPointerForDelegate(DisplayOutputFunc));
        }

        private int DoDeviceOutput(int device, string text)
        {
            // Only device 0 feeds Output; text sent to any other device is acknowledged with OK
            // and dropped.
            if (device == 0)
                Output += text;
            return OK;
        }

        private int DoDisplayOutput(int page, IntPtr pointer, int count)
        {
            return OK;
        }

        public bool Load(Bytecode bytecode)
        {
            // The conversion hands over the Bytecode's own array, with its length as the size.
            return LoadApplication((byte[])bytecode, bytecode.Length) == OK;
        }

        public bool Reset()
            => ResetApplication() == OK;

        public bool Run()
            => StartApplication() == OK;

        public bool Terminate()
            => TerminateRuntime() == OK;
    }
}
