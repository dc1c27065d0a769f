/*
 * Holds a program's bytes together with the platform, version, project and build text read
 * alongside them. The + operator joins arrays end to end. Implicit conversions let a byte[] and a
 * Bytecode stand in for each other wherever one of them is expected.
 */
using System;

namespace Emulator
{
    public class Bytecode
    {
        public string Platform { get; set; } = string.Empty;

        public string Version { get; set; } = string.Empty;

        public string Project { get; set; } = string.Empty;

        public string Built { get; set; } = string.Empty;

        /// <summary>
        /// Stays null until a non-null array is added.
        /// </summary>
        private byte[]? ByteArray = null;

        public Bytecode(byte[]? bytecode = null)
        {
            ByteArray = bytecode;
        }

        /// <summary>
        /// Builds a new array only when both sides are non-null; for example, 3 and 2 bytes give 5,
        /// with the second array placed after the first. Otherwise it returns the non-null side
        /// itself, not a copy, or null if both are null.
        /// </summary>
        private static byte[]? Combine(byte[]? first, byte[]? second)
        {
            if ((first != null) && (second != null))
            {
                byte[] destination = new byte[first.Length + second.Length];
                Array.Copy(first, 0, destination, 0, first.Length);
                Array.Copy(second, 0, destination, first.Length, second.Length);
                return destination;
            }
            else if (second != null)
                return second;
            else if (first != null)
                return first;
            else
                return null;
        }

        /// <summary>
        /// Changes the left operand in place and returns it, so bytecode += x grows the same object
        /// rather than making a new one.
        /// </summary>
        public static Bytecode operator +(Bytecode bytecode, byte[]? bytearray)
        {
            bytecode.ByteArray = Combine(bytecode.ByteArray, bytearray);
            return bytecode;
        }

        public static implicit operator Bytecode(byte[]? bytearray)
        {
            return new Bytecode(bytearray);
        }

        public static implicit operator byte[]?(Bytecode? bytecode)
        {
            if (bytecode != null)
                return bytecode.ByteArray;
            else
                return null;
        }

        public int Length
        {
            get { return this.ByteArray.Length; }
        }

        public byte this[int i]
        {
            get { return this.ByteArray[i]; }
            set { this.ByteArray[i] = value; }
        }
    }
}
