/*
 * Keeps a page's items as an ordered list and builds them from text of the form
 * Objects[Type{...},Type{...}]. ReadFromString splits the text into one chunk per object, creates
 * the item that matches each chunk's leading type name and lets it parse its own properties. It
 * then appends the new items so that each Index equals the item's position. FindItem and
 * ChildItems rely on that order: later items win in FindItem and can be children of earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Drawing;

namespace VisuViewer
{
    public class VisuPageItems : List<VisuPageItem>
    {
        private VisuPageViewer Parent { get; set; }

        public VisuPageItems(VisuPageViewer viewer = null)
        {
            Parent = viewer;
        }

        public void RemoveAllItems()
        {
            Clear();
        }

        public void AddItems(VisuPageItems items)
        {
            // Indexes continue from the current count, so adding three items to a list of five
            // numbers them 5, 6 and 7.
            int index = Count;

            foreach(VisuPageItem item in items)
            {
                item.Index = index++;
            }

            AddRange(items);
        }
        /// <summary>
        /// Searches from the last item back, so where items overlap the later one wins. Only
        /// buttons and values are returned, so a later label over a button doesn't hide it. Returns
        /// null when nothing matches.
        /// </summary>
        public VisuPageItem FindItem(Point coordinates)
        {
            for(int i = (Count - 1); i >= 0; i--)
            {
                VisuPageItem item = this[i];
                    
                if (item.Overlaps(coordinates))
                {
                    // return only buttons and values
                    if (item is VisuPageButton)
                        return item;

                    if (item is VisuPageValue)
                        return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Children are later items lying fully inside parent, searched from parent.Index + 1.
        /// Index must therefore match the item's position in this list.
        /// </summary>
        public VisuPageItems ChildItems(VisuPageItem parent)
        {
            VisuPageItems children = new VisuPageItems();

            for(int i = parent.Index + 1; i < Count; i++)
            {
                VisuPageItem item = this[i];

                if (parent.Overlaps(item.Dimension))
                    children.Add(item);
            }

            return children;
        }

        private List<string> ReadObjects(string objects)
        {
            // Returns the position just after the first '}' that is outside quotes, or the string
            // length if there is none. A doubled quote toggles the state twice, so escaped quotes
            // in values leave it unchanged.
            int ObjectEnds(int strpos)
            {
                // read string until zero terminated or, if not found, then let's see
                bool within = false;

                while (strpos < objects.Length)
                {
                    // take next character
                    char ch = objects[strpos++];

                    // check if within quotes
                    if (ch == '"')
                        within = !within;

                    // loog for presence of the close parentheses
                    if ((ch == '}') && !within)
                        break;
                }

                return strpos;
            }
            // The list must begin the text: start equals 8 only when "Objects[" is found at
            // position 0. An immediate ']' means an empty list. Both of those cases return null.
            int start = objects.IndexOf("Objects[") + 8;

            if ((start == 8) && (objects.Length > 8) && (objects[8] != ']'))
            {
                // first object starts at start
                List<string> result = new List<string>();

                // Example: Objects[Label{Text:"a}b";},Value{}] yields Label{Text:"a}b";} and
                // Value{}, because the brace inside quotes is skipped; the loop then stops at ']'.
                while (start < objects.Length)
                {
                    int end = ObjectEnds(start);

                    if (end > start)
                    {
                        // get substring
                        string substr = objects.Substring(start, end - start);

                        result.Add(substr);
                    }

                    // move to next
                    start = end;

                    // end of entire string?
                    if (objects[start] == ']')
                        break;

                    if (objects[start] == ',')
                        start++;
                }

                // now we have all items substring
                return result;
            }

            return null;
        }
        public VisuPageItems ReadFromString(string objects)
        {
            string RemoveLineBreaks(string text)
            {
                // Every CRLF pair is removed, including any inside quoted values; a lone LF or CR
                // stays.
                if (text.IndexOf("\r\n") >= 0)
                    return text.Replace("\r\n", "");

                return text;
            };

            // delete the unusable line feeds
            string message = RemoveLineBreaks(objects);

            // Text that doesn't start with "Objects" returns null. A malformed or empty list
            // returns an empty collection and adds nothing.
            if (message.StartsWith("Objects"))
            {
                List<string> list = ReadObjects(message);
                VisuPageItems items = new VisuPageItems();

                // check if the objects are valid - not null
                if (list != null)
                {
                    // Chunks whose type name isn't one of the five handled here are skipped
                    // silently. Items receive this list's Parent, which is null when the list was
                    // created without a viewer.
                    foreach (var text in list)
                    {
                        // each message represents one visu object
                        if (text.StartsWith("Label"))
                        {
                            VisuPageItem label = new VisuPageLabel(Parent);

                            label.ReadFromString(text);

                            items.Add(label);
                        }
                        else if (text.StartsWith("Value"))
                        {
                            VisuPageItem value = new VisuPageValue(Parent);

                            value.ReadFromString(text);

                            items.Add(value);
                        }
                        else if (text.StartsWith("Shape"))
                        {
                            VisuPageItem shape = new VisuPageShape(Parent);

                            shape.ReadFromString(text);

                            items.Add(shape);
                        }
                        else if (text.StartsWith("Image"))
                        {
                            VisuPageItem image = new VisuPageImage(Parent);

                            image.ReadFromString(text);

                            items.Add(image);
                        }
                        else if (text.StartsWith("Button"))
                        {
                            VisuPageItem button = new VisuPageButton(Parent);

                            button.ReadFromString(text);

                            items.Add(button);
                        }
                    }

                    // switch values
                    AddItems(items);
                }

                // The returned collection holds the same item objects that were just appended to
                // this list.
                return items;
            }

            // nothing
            return null;
        }
    }
}
