namespace VisuBuilder
{
    /// <summary>
    /// Horizontal text alignment choices for an item: left, right or center.
    /// </summary>
    public enum ItemTextAlign
    {
        Left,
        Right,
        Center
    }
}
