/*
 * Holds the settings of a button item on a page. The defaults come from property initializers and
 * the constructor, and ReadFromString overwrites them from a text description.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VisuViewer
{
    public class ButtonItemProperties : LabelItemProperties
    {
        /// <summary>
        /// The base is built with "Label", and Text is then replaced by the argument. Without an
        /// argument the button shows "Button", at 120 by 50.
        /// </summary>
        public ButtonItemProperties(string text = "Button") : base("Label")
        {
            Height = 50;
            Width = 120;
            Text = text;
        }

        public int Register { get; set; } = 100;
        public int Bitnum { get; set; } = 0; 
        public ItemButtonStyle Style { get; set; }
        public string Show { get; set; } = "";
        public Color Color { get; set; } = Color.DeepSkyBlue;
        public ItemButtonMode Mode { get; set; }

        public override void ReadFromString(string fields)
        {
            // The base fields are parsed first. Each read below then takes its own key from the
            // same text and falls back to the value that matches the property initializer.
            base.ReadFromString(fields);

            Register = ReadIntProperty(fields, "Register:", 100);
            Bitnum = ReadIntProperty(fields, "Bitnum:", 0);
            Show = ReadStringProperty(fields, "Show:", "");
            Style = ReadEnumProperty(fields, "Style:", ItemButtonStyle.Button);
            Color = ReadColorProperty(fields, "Color:", Color.DeepSkyBlue);
            Mode = ReadEnumProperty(fields, "Mode:", ItemButtonMode.Set);
        }
    }
}
