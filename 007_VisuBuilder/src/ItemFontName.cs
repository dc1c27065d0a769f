namespace VisuBuilder
{
    /// <summary>
    /// Lists nine font families selectable for item text, including a monospace option.
    /// </summary>
    public enum ItemFontName
    {
        Arial,
        Impact,
        Tahoma,
        Calibri,
        Verdana,
        SegoeUI,
        Trebuchet,
        Helvetica,
        Monospace
    }
}
