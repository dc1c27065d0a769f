// Stands in for the outside text-editor library that the IDE's code editor was built on: the text
// markers that CodeMarkupProvider.cs makes. TextEditorControl.SetMarkers paints them as a back
// colour with an underline and shows their tool tip over the editor.
using System.Drawing;

namespace Editor.Markers
{
    public enum MarkerType
    {
        Find
    }

    public class Marker
    {
        public Marker(int offset, int length, MarkerType type, Color color)
        {
            Offset = offset;
            Length = length;
            Type = type;
            Color = color;
        }

        public int Offset { get; }
        public int Length { get; }
        public MarkerType Type { get; }
        public Color Color { get; }
        public string ToolTip { get; set; }
    }
}
