using System;

namespace Codepad
{
    /// <summary>
    /// A read asks for Count values from Index on; a write carries Values from Index on.
    /// </summary>
    internal class RequestEventArgs : EventArgs
    {
        public DataKind Kind { get; }
        public ushort Index { get; }
        public byte Count { get; }
        public int[] Values { get; }

        public RequestEventArgs(DataKind kind, ushort index, byte count)
        {
            Kind = kind;
            Index = index;
            Count = count;
        }

        public RequestEventArgs(DataKind kind, ushort index, int[] values)
        {
            Kind = kind;
            Index = index;
            Values = values;
            Count = (byte)values.Length;
        }
    }
}
