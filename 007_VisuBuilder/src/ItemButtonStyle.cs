namespace VisuBuilder
{
    /// <summary>
    /// Lists four visual styles a button item can take, from standard to transparent.
    /// </summary>
    public enum ItemButtonStyle
    {
        Button,
        Modern,
        Borderless,
        Transparent
    }
}
