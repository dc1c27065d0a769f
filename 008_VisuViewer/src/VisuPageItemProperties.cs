/*
 * Holds the editable settings of page items. PageItemProperties keeps position, size, lock state,
 * name and comment read from a property string. LabelItemProperties adds text and font settings:
 * it calls the base reader first, then turns its enum values into a GDI+ Font and a
 * StringAlignment by their position in fixed arrays.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VisuViewer
{
    public class PageItemProperties : ItemProperties
    {
        public int Top { get; set; } = 100;

        public int Left { get; set; } = 100;

        public int Width { get; set; } = 100;

        public int Height { get; set; } = 50;

        public bool Locked { get; set; }

        public string Name { get; set; } = "";

        public string Comment { get; set; } = "";

        /// <summary>
        /// Every field is read again, so an entry missing from fields resets to the default shown,
        /// not to the value held before.
        /// </summary>
        public virtual void ReadFromString(string fields)
        {
            Top = ReadIntProperty(fields, "Top:", 100);
            Left = ReadIntProperty(fields, "Left:", 100);
            Width = ReadIntProperty(fields, "Width:", 100);
            Height = ReadIntProperty(fields, "Height:", 50);
            Locked = ReadBoolProperty(fields, "Locked:", false);
            Name = ReadStringProperty(fields, "Name:", "");
            Comment = ReadStringProperty(fields, "Comment:", "");
        }
    }
    public class LabelItemProperties : PageItemProperties
    {
        public string Text { get; set; } = "Label";

        public ItemTextAlign TextAlign { get; set; }

        public ItemFontStyle FontStyle { get; set; }

        public ItemFontName FontName { get; set; }

        public Color FontColor { get; set; } = Color.Black;

        public int FontSize { get; set; } = 12;

        public LabelItemProperties(string text = "Label")
        {
            Text = text;

            // These sizes apply only to new items. ReadFromString resets Width and Height to 100
            // and 50 when the string lacks them.
            Width = 120;
            Height = 30;
        }
        /// <summary>
        /// The enums are used as array indexes, so ItemFontStyle values must stay within 0 to 2
        /// (Regular, Italic, Bold) and ItemFontName values within 0 to 8, in the listed order. A
        /// new Font is built on every access.
        /// </summary>
        public Font Font
        {
            get
            {
                var styles = new FontStyle[] {
                                    System.Drawing.FontStyle.Regular,
                                    System.Drawing.FontStyle.Italic,
                                    System.Drawing.FontStyle.Bold
                                };

                var names = new string[] {
                                        "Arial",
                                        "Impact",
                                        "Tahoma",
                                        "Calibri",
                                        "Verdana",
                                        "Segoe UI",
                                        "Trebuchet",
                                        "Helvetica",
                                        "Lucida Console"
                                    };

                FontStyle style = styles[(int)FontStyle];
                string name = names[(int)FontName];
                float size = FontSize;

                return new Font(name, size, style);
            }
        }

        /// <summary>
        /// ItemTextAlign value 0 maps to Near, 1 to Far and 2 to Center.
        /// </summary>
        public StringAlignment Align
        {
            get
            {
                return new StringAlignment[] {
                                            StringAlignment.Near,
                                            StringAlignment.Far,
                                            StringAlignment.Center
                                        }[(int)TextAlign];
            }
        }
        public override void ReadFromString(string fields)
        {
            // call parent for basic properties
            base.ReadFromString(fields);

            // A missing Text reads as empty, not "Label".
            Text = ReadStringProperty(fields, "Text:", "");

            TextAlign = ReadEnumProperty(fields, "TextAlign:", ItemTextAlign.Left);

            FontSize = ReadIntProperty(fields, "FontSize:", 12);
            FontName = ReadEnumProperty(fields, "FontName:", ItemFontName.Arial);
            FontStyle = ReadEnumProperty(fields, "FontStyle:", ItemFontStyle.Regular);

            FontColor = ReadColorProperty(fields, "FontColor:", Color.Black);
        }
    }
}
