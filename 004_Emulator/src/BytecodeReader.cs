/*
 * Turns Intel HEX text into a Bytecode by decoding each record line and appending its data bytes
 * in the order the lines come. Lines can be given directly and decoded at construction. They can
 * also be read from a file by ReadCodeFile after the file constructor, which also copies key=value
 * header lines into the Bytecode's text properties. Hex digits are parsed by hand, and a record
 * whose checksum fails adds nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Emulator
{
    public class BytecodeReader
    {
        public Bytecode Bytecode { get; private set; } = null;

        private readonly string Filename = string.Empty;

        public BytecodeReader(List<string> intelhex)
        {
            Bytecode = new Bytecode(null);
            foreach (string line in intelhex)
                Bytecode += DecodeHexLine(line);
        }

        public BytecodeReader(string filename)
        {
            Bytecode = new Bytecode(null);
            Filename = filename;
        }

        [StructLayout(LayoutKind.Auto)]
        struct Data
        {
            public string line;
        }

        /// <summary>
        /// Returns the value of one hex digit in either case. A position outside the line or a
        /// non-hex character yields 0 rather than an error.
        /// </summary>
        private static byte Nibble(int index, ref Data d)
        {
            if (index >= 0 && index < d.line.Length)
            {
                char c = d.line[index];
                if (c >= '0' && c <= '9')
                    return (byte)(c - '0');
                else if (c >= 'a' && c <= 'f')
                    return (byte)(c - 'a' + 10);
                else if (c >= 'A' && c <= 'F')
                    return (byte)(c - 'A' + 10);
            }
            return 0;
        }

        /// <summary>
        /// Joins two digits, high first. Only the first index is range-checked, so a byte starting
        /// on the last character gets 0 for its low half.
        /// </summary>
        private static byte Byte(int index, ref Data d)
        {
            if (index >= 0 && index < d.line.Length)
                return (byte)((Nibble(index, ref d) * 16) + Nibble(index + 1, ref d));
            else
                return 0;
        }

        /// <summary>
        /// Decodes one record laid out as colon, count, two address bytes, type, data and checksum,
        /// each byte as two hex digits. For example, :0100000041BE sums 01+00+00+00+41 = 42, plus
        /// BE = 100, whose low byte is 0, so it returns {0x41}. The address and type count only
        /// toward the checksum. The line must be longer than 10 characters, so the shortest record,
        /// :00000001FF, still passes and yields an empty array.
        /// </summary>
        internal static byte[]? DecodeHexLine(string line)
        {
            Data d;
            d.line = line;

            if (d.line.Length > 10 && d.line[0] == ':')
            {
                byte cnt = 0;
                byte len = Byte(1, ref d);
                byte hi = Byte(3, ref d);
                byte lo = Byte(5, ref d);
                byte typ = Byte(7, ref d);

                byte sum = (byte)(len + lo + hi + typ);
                byte[] code = new byte[len];
                // Data starts at character 9 and each byte takes two characters; the running sum
                // wraps modulo 256.
                while (len > 0)
                {
                    byte b = Byte((cnt * 2) + 9, ref d);
                    code[cnt] = b;
                    sum += b;
                    cnt++;
                    len--;
                }
                // The checksum is taken from the last two characters, so nothing may follow it on
                // the line; any sum other than 0 returns null.
                sum += Byte(d.line.Length - 2, ref d);
                if (sum == 0)
                    return code;
            }
            return null;
        }

        public bool ReadCodeFile()
        {
            if (File.Exists(Filename))
            {
                string[]? lines = File.ReadAllLines(Filename);

                if (lines != null)
                {
                    foreach (string line in lines)
                    {
                        // Empty lines are skipped. Other lines that are not records, such as
                        // section headers, decode to null and leave the bytes unchanged.
                        if (line.Length > 0)
                        {
                            // With no '=' IndexOf gives -1, so index becomes 0 and the whole
                            // trimmed line is kept as the value.
                            int index = line.IndexOf("=") + 1;
                            // Keys match anywhere in the line. Each key holds a non-hex letter, so
                            // a hex record never matches one. The date is keyed "Build", as cscript
                            // writes it.
                            if (line.IndexOf("Platform") >= 0)
                            {
                                Bytecode.Platform = line.Substring(index).Trim();
                            }
                            else if (line.IndexOf("Project") >= 0)
                            {
                                Bytecode.Project = line.Substring(index).Trim();
                            }
                            else if (line.IndexOf("Version") >= 0)
                            {
                                Bytecode.Version = line.Substring(index).Trim();
                            }
                            else if (line.IndexOf("Build") >= 0)
                            {
                                Bytecode.Built = line.Substring(index).Trim();
                            }
                            else
                                Bytecode += DecodeHexLine(line);
                        }
                    }
                    // True whenever the file exists, even if no line decoded; false only when the
                    // file is missing.
                    return true;
                }
            }
            return false;
        }
    }
}
