/*
 * Models the items placed on a page and their text form. Each item class pairs with a property
 * class, and its constructor puts that typed object into the base ItemProperties slot. The shared
 * PageItem.ReadFromString then fills the item's own fields through the overridden property reader.
 * PageItems writes all items as an Objects[...] list of Type{...} blocks. When reading, it splits
 * the whitespace-free text back into blocks, creates an item for each known type name and appends
 * them. Property classes chain their write and read calls to the base, so every item carries
 * position, size, lock, name and comment.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace VisuBuilder
{
    /// <summary>
    /// Plain item with only the common properties. The derived items keep this slot but point it at
    /// their own property object.
    /// </summary>
    public class PageItem
    {
        public PageItemProperties ItemProperties {get; set;} = new PageItemProperties();

        public PageItem() {}

        public override string ToString()
        {
            return "Item";
        }

        public virtual string WriteToString()
        {
            string fields = ItemProperties.WriteToString();
            return "Item{\r\n" + fields + "}\r\n";
        }

        /// <summary>
        /// Takes the text between the first '{' and the last '}', e.g. Label{Top:"5";} gives
        /// Top:"5";. It passes that text to whatever property object ItemProperties holds at the
        /// time. Without a proper brace pair nothing changes.
        /// </summary>
        public virtual void ReadFromString(string properties)
        {
            int start = properties.IndexOf('{') + 1;
            int end   = properties.LastIndexOf('}');

            if (end > start)
            {
                string fields = properties.Substring(start, end - start);
                ItemProperties.ReadFromString(fields);
            }
        }
    }

    class PageLabelItem : PageItem
    {
        public  LabelItemProperties LabelProperties {get; set;} = new LabelItemProperties("Label");

        /// <summary>
        /// Derived field initializers run before the base constructor, and this body then replaces
        /// the base's default object. Reads and writes therefore both go through LabelProperties.
        /// </summary>
        public PageLabelItem() : base()
        {
            ItemProperties = LabelProperties;
        }

        public override string ToString()
        {
            return "Label";
        }

        /// <summary>
        /// Writes "Label{", the property lines and "}", each on its own line. PageItems later trims
        /// the trailing break.
        /// </summary>
        public override string WriteToString()
        {
            string fields = LabelProperties.WriteToString();
            return "Label{\r\n" + fields + "}\r\n";
        }
    }

    class PageShapeItem : PageItem
    {
        public ShapeItemProperties ShapeProperties {get; set;} = new ShapeItemProperties();

        public PageShapeItem() : base()
        {
            ItemProperties = ShapeProperties;
        }

        public override string ToString()
        {
            return "Shape";
        }

        public override string WriteToString()
        {
            string fields = ShapeProperties.WriteToString();
            return "Shape{\r\n" + fields + "}\r\n";
        }
    }

    /// <summary>
    /// Value items start with the text "0.000" and right-aligned text from ValueItemProperties.
    /// </summary>
    class PageValueItem : PageItem
    {
        public ValueItemProperties ValueProperties {get; set;} = new ValueItemProperties("0.000");

        public PageValueItem() : base()
        {
            ItemProperties = ValueProperties;
        }

        public override string ToString()
        {
            return "Value";
        }

        public override string WriteToString()
        {
            string fields = ValueProperties.WriteToString();
            return "Value{\r\n" + fields + "}\r\n";
        }
    }

    class PageImageItem : PageItem
    {
        /// <summary>
        /// Image starts as a file path relative to the page's folder, and Builder replaces it with
        /// an "imageN.png" name.
        /// </summary>
        public ImageItemProperties ImageProperties {get; set;} = new ImageItemProperties();

        public PageImageItem() : base()
        {
            ItemProperties = ImageProperties;
        }

        public override string ToString()
        {
            return "Image";
        }

        public override string WriteToString()
        {
            string fields = ImageProperties.WriteToString();
            return "Image{\r\n" + fields + "}\r\n";
        }
    }

    class PageButtonItem : PageItem
    {
        /// <summary>
        /// Show holds the target page file as written in the page, and Builder replaces it with
        /// that page's package name.
        /// </summary>
        public ButtonItemProperties ButtonProperties {get; set;} = new ButtonItemProperties("Button");

        public PageButtonItem() : base()
        {
            ItemProperties = ButtonProperties;
            // Set after the property object is built, so a new button's text is centred instead of
            // the Label default, Left. A read from text with no TextAlign key sets it back to
            // Left.
            ButtonProperties.TextAlign = ItemTextAlign.Center;
        }

        public override string ToString()
        {
            return "Button";
        }

        public override string WriteToString()
        {
            string fields = ButtonProperties.WriteToString();
            return "Button{\r\n" + fields + "}\r\n";
        }
    }

    public class PageItems : List<PageItem>
    {
        public PageItems() {}

        /// <summary>
        /// Adds the same item objects, not copies, so both lists then share them.
        /// </summary>
        public void AddItems(PageItems items)
        {
            foreach(PageItem item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Remove uses the items' default equality, which here is reference identity. Each call
        /// drops only the first matching entry.
        /// </summary>
        public void RemoveItems(PageItems items)
        {
            foreach (PageItem item in items)
            {
                Remove(item);
            }
        }

        public void RemoveAllItems()
        {
            Clear();
        }

        /// <summary>
        /// Each item's block loses its trailing line break and gets ",\r\n". The final comma and
        /// breaks are trimmed before "]". Two items give Objects[, a break, Label{...}, a comma and
        /// break, then Shape{...}], and an empty list gives Objects[].
        /// </summary>
        public string WriteToString()
        {
            string properties = "Objects[\r\n";

            foreach (PageItem item in this)
            {
                string fields = item.WriteToString();

                properties += fields.TrimEnd(new char[] {'\r', '\n'});
                properties += ",\r\n";

            }
            properties = properties.TrimEnd(new char[] {',', '\r', '\n'});
            properties += "]\r\n";

            return properties;
        }

        /// <summary>
        /// Expects the list at the very start with no whitespace, as PageFile leaves it. Returns
        /// null when the prefix is elsewhere or the list is empty.
        /// </summary>
        List<string> ReadObjects(string objects)
        {
            // Returns the position just past the first '}' outside quotes, so a '}' inside a text
            // value does not end the block.
            int ObjectEnds(int strpos)
            {
                bool isquoted = false;
                while (strpos < objects.Length)
                {
                    char c = objects[strpos++];
                    if (c == '"') isquoted = !isquoted;
                    if (c == '}' && !isquoted) break;
                }
                return strpos;
            }

            int start = objects.IndexOf("Objects[") + 8;

            // start == 8 means IndexOf found "Objects[" at index 0, and objects[8] being ']' means
            // an empty list.
            if (start == 8 && objects.Length > 8 && objects[8] != ']')
            {
                List<string> dest = new List<string>();

                while (start < objects.Length)
                {
                    int end = ObjectEnds(start);
                    if (end > start)
                    {
                        string item = objects.Substring(start, end - start);
                        dest.Add(item);
                    }

                    // After a block, ']' ends the list and ',' is skipped. For example,
                    // Label{...},Shape{...}] yields two strings.
                    start = end;

                    if (objects[start] == ']') break;
                    else if (objects[start] == ',') start++;
                }

                return dest;
            }

            return null;
        }

        /// <summary>
        /// Removes only \r\n pairs before parsing, so other whitespace must already be gone. Parsed
        /// items are appended to this list rather than replacing it, and are also returned as a new
        /// list. An input not starting with Objects returns null and adds nothing.
        /// </summary>
        public PageItems ReadFromString(string objects)
        {
            string RemoveLineBreaks(string text)
            {
                if (text.IndexOf("\r\n") >= 0)
                    return text.Replace("\r\n", "");

                return text;
            }

            string objs = RemoveLineBreaks(objects);

            if (objs.StartsWith("Objects"))
            {
                List<string> items = ReadObjects(objs);

                PageItems dest = new PageItems();
 
                if (items != null)
                {
                    // Chooses the item class by the block's leading type name. A block with any
                    // other name is skipped without a message.
                    foreach (string item in items)
                    {
                        if (item.StartsWith("Label"))
                        {
                            PageItem newitem = new PageLabelItem();

                            newitem.ReadFromString(item);
                            dest.Add(newitem);
                        }
                        else if (item.StartsWith("Value"))
                        {
                            PageItem newitem = new PageValueItem();

                            newitem.ReadFromString(item);
                            dest.Add(newitem);
                        }
                        else if (item.StartsWith("Shape"))
                        {
                            PageItem newitem = new PageShapeItem();
                            newitem.ReadFromString(item);
                            dest.Add(newitem);
                        }
                        else if (item.StartsWith("Image"))
                        {
                            PageItem newitem = new PageImageItem();
                            newitem.ReadFromString(item);
                            dest.Add(newitem);
                        }
                        else if (item.StartsWith("Button"))
                        {
                            PageItem newitem = new PageButtonItem();
                            newitem.ReadFromString(item);
                            dest.Add(newitem);
                        }
                    }

                    // Appends after the loop, so a list that already has items keeps them in
                    // front.
                    AddRange(dest);
                }

                return dest;
            }

            return null;
        }
    }

    /// <summary>
    /// Common fields of every item. Subclasses call the base write and read first, then add their
    /// own keys.
    /// </summary>
    public class PageItemProperties : ItemProperties
    {
        public int      Top {get; set;} = 100;
        public int     Left {get; set;} = 100;
        public int    Width {get; set;} = 100;
        public int   Height {get; set;} = 50;
        public bool  Locked {get; set;} = false;
        public string   Name {get; set;} = "";
        public string Comment{get; set;} = "";

        public PageItemProperties() {}

        public virtual string WriteToString()
        {
            return "" +
                WriteIntProperty("Top:", Top) +
                WriteIntProperty("Left:", Left) +
                WriteIntProperty("Width:", Width) +
                WriteIntProperty("Height:", Height) +
                WriteBoolProperty("Locked:", Locked) +
                WriteStringProperty("Name:", Name) +
                WriteStringProperty("Comment:", Comment);
        }

        /// <summary>
        /// Each key is looked up by name, so the order in the text does not matter. A missing key
        /// resets the field to the preset shown here, not to its current value.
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
        public string     Text {get; set;} = "Label";
        public ItemTextAlign TextAlign {get; set;} = ItemTextAlign.Left;
        public ItemFontName FontName {get; set;} = ItemFontName.Arial;
        public ItemFontStyle FontStyle {get; set;} = ItemFontStyle.Regular;
        public Color FontColor {get; set;} = Color.Black;
        public int FontSize {get; set;} = 12;

        /// <summary>
        /// The Width and Height set here override the base starting size of 100 by 50.
        /// </summary>
        public LabelItemProperties(string text = "Label") : base()
        {
            Text  = text;
            Width = 120;
            Height = 30;
        }

        public override string WriteToString()
        {
            return base.WriteToString() +
                WriteStringProperty("Text:", Text) +
                WriteEnumProperty<ItemTextAlign>("TextAlign:", TextAlign) +
                WriteEnumProperty<ItemFontName>("FontName:", FontName) +
                WriteIntProperty("FontSize:", FontSize) +
                WriteEnumProperty<ItemFontStyle>("FontStyle:", FontStyle) +
                WriteColorProperty("FontColor:", FontColor);
        }

        /// <summary>
        /// A missing Text reads as an empty string, not "Label". The "Name:" search here and in the
        /// base cannot land inside "FontName:", because a letter precedes that match.
        /// </summary>
        public override void ReadFromString(string fields)
        {
            base.ReadFromString(fields);
            Text = ReadStringProperty(fields, "Text:", "");
            TextAlign = ReadEnumProperty<ItemTextAlign>(fields, "TextAlign:", ItemTextAlign.Left);
            FontSize = ReadIntProperty(fields, "FontSize:", 12);
            FontName = ReadEnumProperty<ItemFontName>(fields, "FontName:", ItemFontName.Arial);
            FontStyle = ReadEnumProperty<ItemFontStyle>(fields, "FontStyle:", ItemFontStyle.Regular);
            FontColor = ReadColorProperty(fields, "FontColor:", Color.Black);
        }
    }

    public class ShapeItemProperties : PageItemProperties
    {
        public int Register {get; set;} = 100;
        public int Bitnum {get; set;} = 0;
        public int Radius {get; set;}
        public Color OnColor {get; set;} = Color.Yellow;
        public Color OffColor {get; set;} = Color.LightGray;
        public int Blinking {get; set;} = 0;

        public ShapeItemProperties() : base()
        {
            Width = 25;
            Height = 25;
        }

        public override string WriteToString()
        {
            return base.WriteToString() +
                WriteIntProperty("Register:", Register) +
                WriteIntProperty("Bitnum:", Bitnum) +
                WriteIntProperty("Radius:", Radius) +
                WriteColorProperty("OnColor:", OnColor) +
                WriteColorProperty("OffColor:", OffColor) +
                WriteIntProperty("Blinking:", Blinking);
        }

        public override void ReadFromString(string fields)
        {
            base.ReadFromString(fields);
            Register = ReadIntProperty(fields, "Register:", 100);
	        Bitnum = ReadIntProperty(fields, "Bitnum:", 0);
            Radius = ReadIntProperty(fields, "Radius:", 0);
            OnColor = ReadColorProperty(fields, "OnColor:", Color.Yellow);
            // A missing OffColor reads as Silver, while a new shape starts with LightGray.
            OffColor = ReadColorProperty(fields, "OffColor:", Color.Silver);
            Blinking = ReadIntProperty(fields, "Blinking:", 0);
        }
    }

    public class ValueItemProperties : LabelItemProperties
    {
        public int Register {get; set;} = 100;
        public int Offset {get; set;}   = 0;
        public string Factor {get; set;} = "1.0";
        public string Format {get; set;} = "#.###";
        public bool Border {get; set;} = true;
        public Color Color {get; set;} = Color.Yellow;
        public ItemValueEditor Editor {get; set;}

        /// <summary>
        /// Calls the Label constructor with "Label", then sets its own text, size and right
        /// alignment.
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
            return base.WriteToString() +
                WriteIntProperty("Register:", Register) +
                WriteIntProperty("Offset:", Offset) +
                WriteStringProperty("Factor:", Factor) +
                WriteStringProperty("Format:", Format) +
                WriteEnumProperty<ItemValueEditor>("Editor:", Editor) +
                WriteBoolProperty("Border:", Border) +
                WriteColorProperty("Color:", Color);
        }

        /// <summary>
        /// Its own "Color:" key is found apart from the inherited "FontColor:", because
        /// IndexOfProperty rejects a match preceded by a letter. A missing Factor reads as "1" and
        /// a missing Format as "#.### V".
        /// </summary>
        public override void ReadFromString(string fields)
        {
            base.ReadFromString(fields);
            Register = ReadIntProperty(fields, "Register:", 100);
	        Offset = ReadIntProperty(fields, "Offset:", 0);
            Factor = ReadStringProperty(fields, "Factor:", "1");
            Format = ReadStringProperty(fields, "Format:", "#.### V");
            Editor = ReadEnumProperty<ItemValueEditor>(fields, "Editor:", ItemValueEditor.None);
            Border = ReadBoolProperty(fields, "Border:", true);
            Color = ReadColorProperty(fields, "Color:", Color.Yellow);
        }
    }

    public class ImageItemProperties : PageItemProperties
    {
        public int Register {get; set;} = 100;
        public int Bitnum {get; set;} = 0;
        public string Image {get; set;} = "";
        public int Blinking {get; set;} = 0;

        public ImageItemProperties() : base()
        {
            Width = 200;
            Height = 100;
        }

        /// <summary>
        /// Writes the Image value with any quotes doubled, so it reads back unchanged.
        /// </summary>
        public override string WriteToString()
        {
            return base.WriteToString() +
                WriteIntProperty("Register:", Register) +
                WriteIntProperty("Bitnum:", Bitnum) +
                WriteStringProperty("Image:", Image) +
                WriteIntProperty("Blinking:", Blinking);
        }

        /// <summary>
        /// A missing Image reads as empty, and Builder then leaves the item without a file to load.
        /// </summary>
        public override void ReadFromString(string fields)
        {
            base.ReadFromString(fields);
            Register = ReadIntProperty(fields, "Register:", 100);
	        Bitnum = ReadIntProperty(fields, "Bitnum:", 0);
            Image = ReadStringProperty(fields, "Image:", "");
            Blinking = ReadIntProperty(fields, "Blinking:", 0);
        }
    }

    public class ButtonItemProperties : LabelItemProperties
    {
        public int      Register {get; set;} = 100;
        public int       Bitnum {get; set;} = 0;
        public ItemButtonMode Mode {get; set;}
        public ItemButtonStyle Style {get; set;}
        public Color      Color {get; set;} = Color.DeepSkyBlue;
        public string     Show {get; set;} = "";

        /// <summary>
        /// Height 50 replaces the 30 that the Label base constructor set.
        /// </summary>
        public ButtonItemProperties(string text = "Button") : base("Label")
        {
            Height = 50;
            Width = 120;

            Text = text;
        }

        public override string WriteToString()
        {
            return base.WriteToString() +
                WriteIntProperty("Register:", Register) +
                WriteIntProperty("Bitnum:", Bitnum) +
                WriteEnumProperty<ItemButtonMode>("Mode:", Mode) +
                WriteEnumProperty<ItemButtonStyle>("Style:", Style) +
                WriteColorProperty("Color:", Color) +
                WriteStringProperty("Show:", Show);
        }

        /// <summary>
        /// A missing Show reads as empty, which Builder treats as a button without a linked page.
        /// </summary>
        public override void ReadFromString(string fields)
        {
            base.ReadFromString(fields);
            Register = ReadIntProperty(fields, "Register:", 100);
	        Bitnum = ReadIntProperty(fields, "Bitnum:", 0);
            Mode = ReadEnumProperty<ItemButtonMode>(fields, "Mode:", ItemButtonMode.Set);
            Style = ReadEnumProperty<ItemButtonStyle>(fields, "Style:", ItemButtonStyle.Button);
            Color = ReadColorProperty(fields, "Color:", Color.DeepSkyBlue);
            Show = ReadStringProperty(fields, "Show:", "");
        }
    }
}
