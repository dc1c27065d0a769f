/*
 * Holds the editable settings of a button item: register, bit number, mode, a Show text, style and
 * color, added to the label settings it inherits. Category attributes group the properties in a
 * property grid. Each ShouldSerialize method returns false, so the component model never treats a
 * value as changed from its default. WriteToString appends the button entries after the label's,
 * and ReadFromString lets the base read first, so both ends share one entry format.
 */
using System.ComponentModel;
using System.Drawing;

namespace Codepad
{
    public class ButtonItemProperties : LabelItemProperties
    {
        [Category("Control")]
        public int Register { get; set; } = 100;
        private bool ShouldSerializeRegister() { return false; }

        [Category("Control")]
        public int Bitnum { get; set; }
        private bool ShouldSerializeBitnum() { return false; }

        [Category("Control")]
        public ItemButtonMode Mode { get; set; }
        private bool ShouldSerializeMode() { return false; }

        [Category("Control")]
        public string Show { get; set; } = "";
        private bool ShouldSerializeShow() { return false; }

        [Category("Look")]
        public ItemButtonStyle Style { get; set; }
        private bool ShouldSerializeStyle() { return false; }

        [Category("Look")]
        public Color Color { get; set; } = Color.DeepSkyBlue;
        private bool ShouldSerializeColor() { return false; }
        
        /// <summary>
        /// The base is built with "Label" and Text is then overwritten, so a new button shows
        /// "Button". The 50 by 120 size replaces the label's 30 by 120 because the base constructor
        /// runs first.
        /// </summary>
        public ButtonItemProperties(string text = "Button") : base("Label")
        {
            Height = 50;
            Width = 120;
            Text = text;
        }

        public override string WriteToString()
        {
            string result =
                base.WriteToString() +
                WriteIntProperty("Register:", Register) +
                WriteIntProperty("Bitnum:", Bitnum) +
                WriteEnumProperty<ItemButtonMode>("Mode:", Mode) +
                WriteEnumProperty<ItemButtonStyle>("Style:", Style) +
                WriteColorProperty("Color:", Color) +
                WriteStringProperty("Show:", Show) +
                "";
            return result;
        }

        public override void ReadFromString(string fields)
        {
            base.ReadFromString(fields);
            // Entries are found by name, so a missing one reads back as the initializer's value;
            // with no Register entry, for example, Register is 100.
            Register = ReadIntProperty(fields, "Register:", 100);
            Bitnum = ReadIntProperty(fields, "Bitnum:", 0);
            Mode = ReadEnumProperty<ItemButtonMode>(fields, "Mode:", ItemButtonMode.Set);
            Style = ReadEnumProperty<ItemButtonStyle>(fields, "Style:", ItemButtonStyle.Button);
            Color = ReadColorProperty(fields, "Color:", Color.DeepSkyBlue);
            Show = ReadStringProperty(fields, "Show:", "");
        }
    }
}
