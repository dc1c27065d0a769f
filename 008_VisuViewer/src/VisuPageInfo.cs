/*
 * Reads and writes a text format in which each property is a name with its colon, then a quoted
 * value, then a semicolon, as in Width:"800";. ItemProperties supplies typed readers and matching
 * writers. Every reader goes through ReadStringProperty and falls back to a preset when the name
 * or value is missing or invalid. Every writer produces one such entry per line. VisuPageInfo uses
 * the readers to fill page size and connection settings from one string, and derives a one-line
 * connection summary from them.
 */
using System.Drawing.Printing;

namespace VisuViewer
{
    public class ItemProperties
    {
        /// <summary>
        /// Accepts a match only at the start of the string or after a non-letter. For example,
        /// searching "Name:" in FontName:"Arial";Name:"P1" skips the match inside FontName and
        /// returns the later one. Returns -1 when no such match exists.
        /// </summary>
        private int IndexOfProperty(string fields, string name)
        {
            int index = fields.IndexOf(name);

            while (index > 0)
            {
                if (!char.IsLetter(fields[index - 1]))
                    break;

                index = fields.IndexOf(name, index + 1);
            }

            return index;
        }
        public int ReadIntProperty(string fields, string name,
                                          int preset = 0)
        {
            // read integer property from the string
            string value = ReadStringProperty(fields, name, "");

            // Text that doesn't parse as an integer, such as "12px", yields the preset.
            if (value != "" && int.TryParse(value, out int result))
                return result;
            else
                return preset;
        }
        public bool ReadBoolProperty(string fields, string name, bool preset)
        {
            // read boolean property from the string
            string value = ReadStringProperty(fields, name, "");

            if (value != "")
            {
                // Any value that starts with "true", in any case, counts as true, so the "True"
                // written by WriteBoolProperty reads back correctly. Every other non-empty value
                // is false; only a missing or empty value gives the preset.
                if (value.StartsWith("true",
                           System.StringComparison.OrdinalIgnoreCase))
                    return true;

                return false;
            }
            else
                return preset;
        }

        public string ReadStringProperty(string fields, string name,
                                                string preset = "")
        {
            int index = IndexOfProperty(fields, name);
            string result = preset;

            if (index >= 0)
            {
                // The value is the text between the first quote after the name and the next single
                // one; a doubled quote inside stands for one quote. An empty "" yields the preset.
                int pos1 = fields.IndexOf('"', index) + 1;
                int pos2 = fields.IndexOf('"', pos1);

                // Example: for Text:"say ""hi"""; each closing candidate that is followed by
                // another quote is skipped. The loop stops at the quote before the semicolon and
                // gives say "hi". With no closing quote pos2 is -1, and the preset stays.
                while (pos2 >= 0 && pos2 + 1 < fields.Length && fields[pos2 + 1] == '"')
                    pos2 = fields.IndexOf('"', pos2 + 2);

                if ((pos2 - pos1) > 0)
                    result = fields.Substring(pos1, pos2 - pos1).Replace("\"\"", "\"");
            }

            return result;
        }
        public System.Drawing.Color ReadColorProperty(string fields, string name,
                                                      System.Drawing.Color preset)
        {
            // read color property from the string
            string value = ReadStringProperty(fields, name, "");

            if (value != "")
            {
                try
                {
                    // Known color names such as "Red" are used directly. Other text is read as
                    // HTML hex with a leading '#', so "FF8000" becomes #FF8000. Any exception from
                    // that conversion falls through to the preset.
                    System.Drawing.Color result = System.Drawing.Color.FromName(value);
                    if (!result.IsKnownColor)
                    {
                        result = System.Drawing.ColorTranslator.FromHtml("#" + value);
                    }

                    return result;
                }
                catch (System.Exception)
                {
                    // nothing to do
                }
            }

            return preset;
        }

        public T ReadEnumProperty<T>(string fields, string name,
                                            T preset) where T : struct, System.IConvertible
        {
            // read enum property from the string
            string value = ReadStringProperty(fields, name, "");

            if (value != "")
            {
                try
                {
                    // A value that Enum.TryParse can't match to T returns the preset.
                    if (System.Enum.TryParse(value, out T result))
                        return result;
                }
                catch (System.Exception)
                {
                    // nothing to do
                }
            }

            return preset;
        }

        /// <summary>
        /// Every writer emits the name, the quoted value, ";" and CRLF. Only WriteStringProperty
        /// doubles quotes, which matches the reader's un-doubling.
        /// </summary>
        public string WriteIntProperty(string name, int value)
        {
            // write integer property to a string
            return string.Format("{0}\"{1}\";\r\n", name, value);
        }

        public string WriteBoolProperty(string name, bool value)
        {
            // write boolean property to a string
            return string.Format("{0}\"{1}\";\r\n", name, value);
        }

        public string WriteStringProperty(string name, string value)
        {
            // write string property to string, a quote doubled
            return string.Format("{0}\"{1}\";\r\n", name, value.Replace("\"", "\"\""));
        }

        public string WriteColorProperty(string name, System.Drawing.Color value)
        {
            // write color property to string
            return string.Format("{0}\"{1}\";\r\n", name, value.Name);
        }

        public string WriteEnumProperty<T>(string name, T value)
        {
            // write enum property to string
            return string.Format("{0}\"{1}\";\r\n", name, value);
        }


    }
    public class VisuPageInfo : ItemProperties
    {
        private VisuPageViewer Parent { get; set; }

        public string Name { get; set; } = "";

        public int Width { get; set; } = 800;

        public int Height { get; set; } = 480;

        public bool Maximize { get; set; }

        /// <summary>
        /// The defaults match the presets ReadFromString uses, except Device: it starts at 0 here
        /// but falls back to 1 when read.
        /// </summary>
        public int Device { get; set; }

        public PageSerial Serial { get; set; }

        public PageFormat Format { get; set; }

        public PageBaudrate Baudrate { get; set; } = PageBaudrate.Baud115200;

        public PageConnect Protocol { get; set; }

        public string Address { get; set; } = "192.168.1.1";

        public int Timeout { get; set; } = 2000;

        public int Port { get; set; } = 1024;

        
        public VisuPageInfo(VisuPageViewer viewer = null)
        {
            Parent = viewer;
        }

        public string ProtocolName
        {
            get
            {
                return Protocol.ToString();
            }
        }

        public string ConnectionInfo
        {
            get {
                // Protocols ordered before ModbusTCP count as serial. Remove(0, 4) drops the first four
                // letters of the enum names, so Baud115200 and Data8N1 give "USB1 at 115200,8N1".
                if (Protocol < PageConnect.ModbusTCP)
                {
                    return Serial.ToString() + " at " + Baudrate.ToString().Remove(0, 4) + "," + Format.ToString().Remove(0, 4);
                }
                else
                {
                    return  Address.ToString() + ":" + Port.ToString();
                }
            }
        }
        /// <summary>
        /// Each property is searched in the whole string on its own, so entry order doesn't matter
        /// and any missing entry takes the preset shown. For example, a missing Protocol becomes
        /// PageConnect.Serial.
        /// </summary>
        public virtual void ReadFromString(string properties)
        {
            // read information about page
            Name = ReadStringProperty(properties, "Name:", "");
            Width = ReadIntProperty(properties, "Width:", 800);
            Height = ReadIntProperty(properties, "Height:", 480);
            Maximize = ReadBoolProperty(properties, "Maximize:", false);

            Device = ReadIntProperty(properties, "Device:", 1);
            Protocol = ReadEnumProperty(properties, "Protocol:", PageConnect.Serial);
            Address = ReadStringProperty(properties, "Address:", "192.168.1.1");
            Timeout = ReadIntProperty(properties, "Timeout:", 2000);
            Port = ReadIntProperty(properties, "Port:", 1024);

            Serial = ReadEnumProperty(properties, "Serial:", PageSerial.USB1);
            Format = ReadEnumProperty(properties, "Format:", PageFormat.Data8N1);
            Baudrate = ReadEnumProperty(properties, "Baudrate:", PageBaudrate.Baud115200);
        }
    }
}
