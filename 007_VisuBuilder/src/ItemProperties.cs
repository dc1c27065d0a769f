/*
 * Reads and writes the Key:"value"; text form of single properties, and is the base of the page
 * and item property classes. Each typed reader goes through ReadStringProperty. It returns its
 * preset when the key is absent, the value is empty or the text does not convert. Each writer
 * emits one line with the value in quotes.
 */
using System;
using System.Drawing;

namespace VisuBuilder
{
    public class ItemProperties
    {
        /// <summary>
        /// Skips matches that sit inside a longer key. Looking for "Color:" in
        /// FontColor:"Red";Color:"Blue"; first finds the one preceded by 't', a letter, so the
        /// search moves on to the second. A result of -1 means not found.
        /// </summary>
        int IndexOfProperty(string fields, string name)
        {
            int index = fields.IndexOf(name);
            while (index > 0)
            {
                if (!Char.IsLetter(fields[index - 1])) break;

                index = fields.IndexOf(name, index + 1);
            }
            return index;
        }

        public int ReadIntProperty(string fields, string name, int preset = 0)
        {
            string textProp = ReadStringProperty(fields, name);

            if (textProp != "")
            {
                int value;
                if (int.TryParse(textProp, out value)) return value;
            }

            return preset;
        }

        /// <summary>
        /// Any non-empty text that does not start with "true", in any case, reads as false. "True",
        /// as written by WriteBoolProperty, reads back as true.
        /// </summary>
        public bool ReadBoolProperty(string fields, string name, bool preset)
        {
            string textProp = ReadStringProperty(fields, name);

            if (textProp != "")
            {
                if (textProp.StartsWith("true", StringComparison.OrdinalIgnoreCase)) return true;
                else  return false;
            }

            return preset;
        }

        /// <summary>
        /// An empty value ("") or a missing key returns the preset. A quote inside a value is
        /// written doubled, e.g. Text:"say ""hi""";, and read back as one.
        /// </summary>
        public string ReadStringProperty(string fields, string name, string preset = "")
        {
            int start = IndexOfProperty(fields, name);
            string value = preset;

            if (start >= 0)
            {
                int first = fields.IndexOf('"', start) + 1;

                // Steps over each doubled quote, so the closing quote is one not followed by
                // another. A count of 0 leaves the preset.
                int last  = fields.IndexOf('"', first);
                while (last >= 0 && last + 1 < fields.Length && fields[last + 1] == '"') last = fields.IndexOf('"', last + 2);
                int count = last - first;

                if (count > 0) value = fields.Substring(first, count).Replace("\"\"", "\"");
             }

            return value;
        }

        /// <summary>
        /// A known name such as "Red" is used as it is. Other text is tried as hex, e.g. "FF8000"
        /// becomes #FF8000, and a parse failure falls back to the preset.
        /// </summary>
        public Color ReadColorProperty(string fields, string name, Color preset)
        {
            string textProp = ReadStringProperty(fields, name);

            if (textProp != "")
            {
                try
                {
                    Color color = Color.FromName(textProp);
                    if (!color.IsKnownColor)
                    {
                        color = System.Drawing.ColorTranslator.FromHtml("#" + textProp);
                    }

                    return color;
                }
                catch (Exception) {}
            }

            return preset;
        }

        public T ReadEnumProperty<T>(string fields, string name, T preset)
                              where T : struct, IConvertible
        {
            string textProp = ReadStringProperty(fields, name);

            if (textProp != "")
            {
                try
                {
                    T result;
                    // Enum.TryParse matches member names case-sensitively and also accepts a
                    // numeric string.
                    if (Enum.TryParse<T>(textProp, out result)) return result;
                }
                catch (Exception) {}
            }

            return preset;
        }

        /// <summary>
        /// The name carries its own colon, so WriteIntProperty("Top:", 5) gives Top:"5"; followed
        /// by a line break.
        /// </summary>
        public string WriteIntProperty(string name, int value)
        {
            return String.Format("{0}\"{1}\";\r\n", name, value);
        }

        public string WriteBoolProperty(string name, bool value)
        {
            return String.Format("{0}\"{1}\";\r\n", name, value);
        }

        public string WriteStringProperty(string name, string value)
        {
            return String.Format("{0}\"{1}\";\r\n", name, value.Replace("\"", "\"\""));
        }

        public string WriteColorProperty(string name, Color value)
        {
            return String.Format("{0}\"{1}\";\r\n", name, value.Name);
        }

        public string WriteEnumProperty<T>(string name, T value)
        {
            return String.Format("{0}\"{1}\";\r\n", name, value);
        }
    }
}
