namespace VisuBuilder
{
    /// <summary>
    /// Lists the two button behaviours an item can use: set or toggle.
    /// </summary>
    public enum ItemButtonMode
    {
        Set,
        Toggle
    }
}
