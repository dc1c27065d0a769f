/*
 * Holds the settings of a value display item: the register it shows, an offset, a factor and a
 * format kept as text, an editor mode, and a color and border, added to the label settings.
 * WriteToString and ReadFromString extend the label's entry list and read each entry back by name.
 */
using System.Drawing;
using System.ComponentModel;

namespace Codepad
{
    public class ValueItemProperties : LabelItemProperties
    {
        [Category("Control")]
        public int Register { get; set; } = 100;
        private bool ShouldSerializeRegister() { return false; }

        [Category("Control")]
        public int Offset { get; set; }
        private bool ShouldSerializeOffset() { return false; }

        /// <summary>
        /// Factor and Format are stored as strings exactly as typed; nothing here parses or checks
        /// them.
        /// </summary>
        [Category("Control")]
        public string Factor { get; set; } = "1.0";
        private bool ShouldSerializeFactor() { return false; }

        [Category("Control")]
        public string Format { get; set; } = "#.###";
        private bool ShouldSerializeFormat() { return false; }

        [Category("Control")]
        public ItemValueEditor Editor { get; set; }
        private bool ShouldSerializeEditor() { return false; }

        [Category("Look")]
        public Color Color { get; set; } = Color.Yellow;
        private bool ShouldSerializeColor() { return false; }

        [Category("Look")]
        public bool Border { get; set; } = true;
        private bool ShouldSerializeBorder() { return false; }

        /// <summary>
        /// The base gets "Label" and Text is then replaced, so a new item shows "Value". Setting
        /// TextAlign to Right replaces the label's default alignment.
        /// </summary>
        public ValueItemProperties(string text = "Value") : base("Label")
        {
            Text = text;
            Width = 120;
            Height = 30;
            TextAlign = ItemTextAlign.Right;
        }

        public override string WriteToString()
        {
            string result =
                base.WriteToString() +
                WriteIntProperty("Register:", Register) +
                WriteIntProperty("Offset:", Offset) +
                WriteStringProperty("Factor:", Factor) +
                WriteStringProperty("Format:", Format) +
                WriteEnumProperty<ItemValueEditor>("Editor:", Editor) +
                WriteBoolProperty("Border:", Border) +
                WriteColorProperty("Color:", Color) +
                "";
            return result;
        }

        public override void ReadFromString(string fields)
        {
            base.ReadFromString(fields);
            Register = ReadIntProperty(fields, "Register:", 100);
            Offset = ReadIntProperty(fields, "Offset:", 0);
            // A missing Factor reads as "1", not the initial "1.0"; a missing Border reads as
            // true, like a new item.
            Factor = ReadStringProperty(fields, "Factor:", "1");
            Format = ReadStringProperty(fields, "Format:", "#.###");
            Editor = ReadEnumProperty<ItemValueEditor>(fields, "Editor:", ItemValueEditor.None);
            Border = ReadBoolProperty(fields, "Border:", true);
            Color = ReadColorProperty(fields, "Color:", Color.Yellow);
        }
    }
}
