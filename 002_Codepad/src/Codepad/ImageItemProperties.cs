/*
 * Holds the settings of an image item: image name, register, bit number and a blinking value, on
 * top of the inherited page item settings. Its entries are written after the base ones and read
 * back by name once the base has read its own.
 */
using System.ComponentModel;

namespace Codepad
{
    public class ImageItemProperties : PageItemProperties
    {
        [Category("Contents")]
        public string Image { get; set; } = "";
        private bool ShouldSerializeImage() { return false; }

        [Category("Control")]
        public int Bitnum { get; set; }
        private bool ShouldSerializeBitnum() { return false; }

        [Category("Control")]
        public int Register { get; set; } = 100;
        private bool ShouldSerializeRegister() { return false; }

        [Category("Look")]
        public int Blinking { get; set; }
        private bool ShouldSerializeBlinking() { return false; }

        /// <summary>
        /// The base constructor runs first, so this 200 by 100 size replaces whatever size it sets.
        /// </summary>
        public ImageItemProperties()
        {
            Width = 200;
            Height = 100;
        }

        public override string WriteToString()
        {
            string result =
                base.WriteToString() +
                WriteIntProperty("Register:", Register) +
                WriteIntProperty("Bitnum:", Bitnum) +
                WriteStringProperty("Image:", Image) +
                WriteIntProperty("Blinking:", Blinking) +
                "";
            return result;
        }

        public override void ReadFromString(string fields)
        {
            base.ReadFromString(fields);
            Register = ReadIntProperty(fields, "Register:", 100);
            Bitnum = ReadIntProperty(fields, "Bitnum:", 0);
            // A missing or empty Image entry reads back as "", the same as a new item.
            Image = ReadStringProperty(fields, "Image:", "");
            Blinking = ReadIntProperty(fields, "Blinking:", 0);
        }
    }
}
