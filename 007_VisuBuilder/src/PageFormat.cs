namespace VisuBuilder
{
    /// <summary>
    /// Serial frame formats written as data bits, parity and stop bits, for example 8N1.
    /// </summary>
    public enum PageFormat
    {
        Data8N1,
        Data8E1,
        Data8O1,
        Data7E2,
        Data7O2
    }
}
