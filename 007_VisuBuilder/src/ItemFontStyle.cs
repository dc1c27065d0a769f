namespace VisuBuilder
{
    /// <summary>
    /// Font style choices, with one value at a time, since this is not a flags enum.
    /// </summary>
    public enum ItemFontStyle
    {
        Regular,
        Italic,
        Bold
    }
}
