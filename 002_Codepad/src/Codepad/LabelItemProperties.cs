/*
 * Holds the settings of a text label item: text, alignment, font name, style, size and color. Font
 * and Align turn these into System.Drawing values for painting. Both getters index fixed arrays by
 * the enum's numeric value, so each array's order must match the order of the enum's members.
 * WriteToString and ReadFromString add the label entries after those of the page item base.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace Codepad
{
    public class LabelItemProperties : PageItemProperties
    {
        [Category("Contents")]
        public string Text { get; set; } = "Label";
        /// <summary>
        /// Each ShouldSerialize method here returns false, telling the component model that the
        /// value never differs from its default, so a property grid doesn't show it in bold. Saving
        /// goes through WriteToString instead.
        /// </summary>
        private bool ShouldSerializeText() { return false; }
        [Category("Contents")]
        public ItemTextAlign TextAlign { get; set; }
        private bool ShouldSerializeTextAlign() { return false; }
        [Category("Look")]
        public ItemFontName FontName { get; set; }
        private bool ShouldSerializeFontName() { return false; }
        [Category("Look")]
        public ItemFontStyle FontStyle { get; set; }
        private bool ShouldSerializeFontStyle() { return false; }
        [Category("Look")]
        public Color FontColor { get; set; } = Color.Black;
        private bool ShouldSerializeFontColor() { return false; }
        /// <summary>
        /// The FontSize setter passes every value, including one read from text, through Limits
        /// with 5 and 65 as the bounds.
        /// </summary>
        [Category("Look")]
        public int FontSize { get { return _FontSize; } set { _FontSize = Limits(value, 5, 65); } }
        private bool ShouldSerializeFontSize() { return false; }
        int _FontSize = 12;

        public LabelItemProperties(string text = "Label")
        {
            Text = text;
            Width = 120;
            Height = 30;
        }

        [Browsable(false)]
        public Font Font
        {
            // Each access creates a new Font from the current settings; FontName 1 with FontStyle
            // 2, for example, gives Impact in bold.
            get
            {
                string[] font_names = { "Arial", "Impact", "Tahoma", "Calibri", "Verdana", "Segoe UI", "Trebuchet", "Helvetica", "Lucida Console" };
                System.Drawing.FontStyle[] font_style = { System.Drawing.FontStyle.Regular, System.Drawing.FontStyle.Italic, System.Drawing.FontStyle.Bold };
                return new Font(font_names[(int)FontName], FontSize, font_style[(int)FontStyle]);
            }
        }

        [Browsable(false)]
        public StringAlignment Align
        {
            get
            {
                // TextAlign value 0 maps to Near, 1 to Far and 2 to Center.
                StringAlignment[] align = { StringAlignment.Near, StringAlignment.Far, StringAlignment.Center };
                return align[(int)TextAlign];
            }
        }

        public override string WriteToString()
        {
            string result =
                base.WriteToString() +
                WriteStringProperty("Text:", Text) +
                WriteEnumProperty<ItemTextAlign>("TextAlign:", TextAlign) +
                WriteIntProperty("FontSize:", FontSize) +
                WriteEnumProperty<ItemFontName>("FontName:", FontName) +
                WriteEnumProperty<ItemFontStyle>("FontStyle:", FontStyle) +
                WriteColorProperty("FontColor:", FontColor) +
                "";
            return result;
        }

        public override void ReadFromString(string fields)
        {
            base.ReadFromString(fields);
            // No preset is given, so a label without a Text entry reads back as an empty string.
            Text = ReadStringProperty(fields, "Text:");
            TextAlign = ReadEnumProperty<ItemTextAlign>(fields, "TextAlign:", ItemTextAlign.Left);
            FontSize = ReadIntProperty(fields, "FontSize:", 12);
            FontName = ReadEnumProperty<ItemFontName>(fields, "FontName:", ItemFontName.Arial);
            FontStyle = ReadEnumProperty<ItemFontStyle>(fields, "FontStyle:", ItemFontStyle.Regular);
            FontColor = ReadColorProperty(fields, "FontColor:", Color.Black);
        }
    }
}
