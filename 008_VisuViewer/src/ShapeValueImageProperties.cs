/*
 * Defines the settings for three kinds of page item: shapes, numeric value displays and images.
 * Each constructor sets a default size. Each ReadFromString first lets its base class parse the
 * shared fields, then reads its own keyed fields from the same string. A fallback value is given
 * for each key the string may lack. Shapes and images derive from PageItemProperties. The value
 * item extends LabelItemProperties, so it also carries the label text settings.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VisuViewer
{
    //
    // ShapeItem definitions.........
    //
    public class ShapeItemProperties : PageItemProperties
    {
        /// <summary>
        /// Only the size is set here. The other shape settings come from their initializers until
        /// ReadFromString replaces them.
        /// </summary>
        public ShapeItemProperties()
        {
            Width = 25;
            Height = 25;
        }
        public int Register { get; set; } = 100;
        public int Bitnum { get; set; } = 0;
        public int Radius { get; set; } = 0;
        public Color OnColor { get; set; } = Color.Yellow;
        public Color OffColor { get; set; } = Color.LightGray;
        public int Blinking { get; set; } = 0;

        public override void ReadFromString(string fields)
        {
            // The base call runs before the shape keys are read, so the shared fields are parsed
            // from the same text first.
            base.ReadFromString(fields);

            Register   = ReadIntProperty(fields, "Register:", 100);
            Bitnum     = ReadIntProperty(fields, "Bitnum:", 0);
            Radius     = ReadIntProperty(fields, "Radius:", 0);
            OnColor    = ReadColorProperty(fields, "OnColor:", Color.Yellow);
            OffColor   = ReadColorProperty(fields, "OffColor:", Color.Silver);
            Blinking   = ReadIntProperty(fields, "Blinking:", 0);
        }
    }
    //
    // Page Value Item.
    //
    public class ValueItemProperties : LabelItemProperties
    {
        /// <summary>
        /// As with the button, the base gets "Label" and Text is then set from the argument, so a
        /// value item shows "Value" by default.
        /// </summary>
        public ValueItemProperties(string text = "Value") : base("Label")
        {
            Text = text;
            Width = 120;
            Height = 30;
            // Right alignment is set after the base constructor has run, so it replaces whatever
            // alignment the label base chose.
            TextAlign = ItemTextAlign.Right;
        }
        public ItemValueEditor Editor { get; set; }
        public int Register { get; set; } = 100;
        public int Offset { get; set; } = 0;
        public string Factor { get; set; } = "1.0";
        public string Format { get; set; } = "#.###";
        public bool Border { get; set; } = true;
        public Color Color { get; set; } = Color.Yellow;

        public override void ReadFromString(string fields)
        {
            // The label fields, including the text alignment, are parsed first. The value-specific
            // keys are read afterwards.
            base.ReadFromString(fields);

            Register = ReadIntProperty(fields, "Register:", 100);
            Offset = ReadIntProperty(fields, "Offset:", 0);
            Factor = ReadStringProperty(fields, "Factor:", "1");
            Format = ReadStringProperty(fields, "Format:", "#.###");
            // A missing "Editor:" key gives ItemValueEditor.None.
            Editor = ReadEnumProperty(fields, "Editor:", ItemValueEditor.None);
            Border = ReadBoolProperty(fields, "Border:", true);
            Color = ReadColorProperty(fields, "Color:", Color.Yellow);
        }
    }
    //
    // Image item..
    //
    public class ImageItemProperties : PageItemProperties
    {
        /// <summary>
        /// An image item starts at 200 by 100 with an empty Image name until ReadFromString fills
        /// it.
        /// </summary>
        public ImageItemProperties()
        {
            Width = 200;
            Height = 100;
        }
        public int Register { get; set; } = 100;
        public int Bitnum { get; set; } = 0;
        public string Image { get; set; } = "";
        public int Blinking { get; set; } = 0;

        public override void ReadFromString(string fields)
        {
            base.ReadFromString(fields);

            Register = ReadIntProperty(fields, "Register:", 100);
            Bitnum   = ReadIntProperty(fields, "Bitnum:", 0);
            // An absent "Image:" key leaves the name empty.
            Image    = ReadStringProperty(fields, "Image:", "");
            Blinking = ReadIntProperty(fields, "Blinking:", 0);
        }
    }

}
