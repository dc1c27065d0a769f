/*
 * Provides the text format that all item and page settings classes use to save and load
 * themselves. Each Write method builds one entry. Each Read method finds an entry by name anywhere
 * in the text, extracts its quoted value through ReadStringProperty and converts it. It returns
 * the caller's preset when the entry is absent, empty or won't convert. Because lookup is by name,
 * the order of entries in the text does not matter.
 */
using System;
using System.Drawing;

namespace Codepad
{
    public class ItemProperties
    {
        /// <summary>
        /// Returns the first hit of name that has no letter before it, or -1; a hit at index 0 is
        /// taken as it is. Searching for "Color:" skips the match inside "FontColor:", where 't'
        /// precedes it, and stops at a "Color:" that follows a line break.
        /// </summary>
        int IndexOfProperty(string fields, string name)
        {
            int position = fields.IndexOf(name);
            for (; position > 0; position = fields.IndexOf(name, position + 1))
                if (!Char.IsLetter(fields[position - 1])) break;
            return position;
        }

        public int ReadIntProperty(string fields, string name, int preset = 0)
        {
            string value = ReadStringProperty(fields, name); int result;
            // Text that int.TryParse rejects, such as "12px", falls back to preset.
            if (value != "" && int.TryParse(value, out result)) { return result; } return preset;
        }

        public bool ReadBoolProperty(string fields, string name, bool preset)
        {
            string text = ReadStringProperty(fields, name);
            // WriteBoolProperty stores "True" or "False". Any text that does not start with
            // "true", in any letter case, reads as false.
            if (text != "") { return (text.StartsWith("true", StringComparison.OrdinalIgnoreCase)); } return preset;
        }

        /// <summary>
        /// Returns the text between the first double quote after the name and the next single one;
        /// a doubled quote inside stands for one quote. A missing name or empty quotes yields preset.
        /// </summary>
        public string ReadStringProperty(string fields, string name, string preset = "")
        {
            int position = IndexOfProperty(fields, name);
            if (position >= 0)
            {
                int index = fields.IndexOf('"', position) + 1;
                // The loop after this skips each doubled quote, so the value ends at the first
                // lone quote. For "say ""hi""";, end moves past both pairs to the quote before the
                // semicolon, and the method returns say "hi".
                int end = fields.IndexOf('"', index);
                while (end >= 0 && end + 1 < fields.Length && fields[end + 1] == '"') end = fields.IndexOf('"', end + 2);
                if (end - index > 0) return fields.Substring(index, end - index).Replace("\"\"", "\"");
            }
            return preset;
        }

        public Color ReadColorProperty(string fields, string name, Color preset)
        {
            string color_name = ReadStringProperty(fields, name);
            if (color_name != "")
            {
                try
                {
                    Color result = Color.FromName(color_name);
                    // A name that Color.FromName doesn't know is tried as a hex code with # in
                    // front; if FromHtml throws, the preset is returned.
                    if (!result.IsKnownColor) result = System.Drawing.ColorTranslator.FromHtml("#" + color_name);
                    return result;
                }
                catch (Exception) { }
            }
            return preset;
        }

        public T ReadEnumProperty<T>(string fields, string name, T preset) where T : struct, IConvertible
        {
            string text = ReadStringProperty(fields, name);
            if (text != "")
            {
                try { 
                    // Enum.TryParse matches member names case-sensitively here and also accepts
                    // numeric text.
                    T result; if (Enum.TryParse(text, out result)) return result; 
                }
                catch (Exception) { }
            }
            return preset;
        }

        /// <summary>
        /// Every entry is name, quoted value, semicolon and CRLF, e.g. Width:"480";. A quote in a
        /// text is doubled, e.g. Text:"say ""hi""";.
        /// </summary>
        public string WriteIntProperty(string name, int value) { return string.Format("{0}\"{1}\";\r\n", name, value); }
        public string WriteBoolProperty(string name, bool value) { return string.Format("{0}\"{1}\";\r\n", name, value); }
        public string WriteStringProperty(string name, string value) { return string.Format("{0}\"{1}\";\r\n", name, value.Replace("\"", "\"\"")); }
        public string WriteColorProperty (string name, Color value) { return string.Format("{0}\"{1}\";\r\n", name, value.Name); }
        public string WriteEnumProperty<T>(string name, T value) { return string.Format("{0}\"{1}\";\r\n", name, value); }
    }
}
