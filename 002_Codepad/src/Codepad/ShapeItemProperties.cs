/*
 * Holds the settings of a shape item: the register and bit number it follows, a corner radius,
 * colors for the on and off states, and a blinking value, on top of the page item base. Its
 * numeric setters pass their values through Limits. The save and load methods add these entries
 * after the base ones.
 */
using System.Drawing;
using System.ComponentModel;

namespace Codepad
{
    public class ShapeItemProperties : PageItemProperties
    {
        [Category("Control")]
        public int Register { get { return _Register; } set { _Register = Limits(value, 0, 1999); } }
        private bool ShouldSerializeRegister() { return false; }
        int _Register = 100;

        [Category("Control")]
        public int Bitnum { get { return _Bitnum; } set { _Bitnum = Limits(value, 0, 15); } }
        private bool ShouldSerializeBitnum() { return false; }
        int _Bitnum = 0;

        [Category("Look")]
        public int Radius { get { return _Radius; } set { _Radius = Limits(value, 0, 1000); } }
        private bool ShouldSerializeRadius() { return false; }
        int _Radius = 0;

        [Category("Look")]
        public Color OnColor { get; set; } = Color.Yellow;
        private bool ShouldSerializeOnColor() { return false; }

        [Category("Look")]
        public Color OffColor { get; set; } = Color.LightGray;
        private bool ShouldSerializeOffColor() { return false; }

        [Category("Look")]
        public int Blinking { get { return _Blinking; } set { _Blinking = Limits(value, 0, 10000); } }
        private bool ShouldSerializeBlinking() { return false; }
        int _Blinking = 0;

        /// <summary>
        /// This 25 by 25 size is set after the base constructor has run, so it replaces the base's
        /// size.
        /// </summary>
        public ShapeItemProperties()
        {
            Width = 25;
            Height = 25;
        }

        public override string WriteToString()
        {
            string result =
                base.WriteToString() +
                WriteIntProperty("Register:", Register) +
                WriteIntProperty("Bitnum:", Bitnum) +
                WriteIntProperty("Radius:", Radius) +
                WriteColorProperty("OnColor:", OnColor) +
                WriteColorProperty("OffColor:", OffColor) +
                WriteIntProperty("Blinking:", Blinking) +
                "";
            return result;
        }

        public override void ReadFromString(string fields)
        {
            base.ReadFromString(fields);
            // Values read here go through the setters, so a Register:"5000" entry is handed to
            // Limits with 0 and 1999 as the bounds.
            Register = ReadIntProperty(fields, "Register:", 100);
            Bitnum = ReadIntProperty(fields, "Bitnum:", 0);
            Radius = ReadIntProperty(fields, "Radius:", 0);
            OnColor = ReadColorProperty(fields, "OnColor:", Color.Yellow);
            // A missing OffColor entry reads as Silver, while a new shape starts with LightGray.
            OffColor = ReadColorProperty(fields, "OffColor:", Color.Silver);
            Blinking = ReadIntProperty(fields, "Blinking:", 0);
        }

    }
}
