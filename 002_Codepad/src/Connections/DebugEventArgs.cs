/*
 * Carries a debug callback's payload as either a named variable with its text value or an integer
 * array with an index; the constructor used decides which fields are filled.
 */
using System;

namespace Connections
{
    // local debug callback event arguments:
    public class DebugEventArgs : EventArgs
    {
        public DebugEvent Kind;
        public string Ident = string.Empty;
        public string Value = string.Empty;
        /// <summary>
        /// Stays null unless the array constructor supplies it.
        /// </summary>
        public int[] Values;
        public int Index;

        public DebugEventArgs (DebugEvent kind = DebugEvent.Empty, string ident = "", string value = "")
        {
            // constructor: data variable event:
            Kind = kind;
            Ident = ident;
            Value = value;
        }

        public DebugEventArgs (DebugEvent kind = DebugEvent.Empty, int index = 0, int[] values = null)
        {
            // constructor: data array event:
            Kind = kind;
            Index = index;
            Values = values;
        }
    }
}
