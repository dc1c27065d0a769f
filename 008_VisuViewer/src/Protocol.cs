namespace VisuViewer
{
    /// <summary>
    /// Same order as PageConnect, so a page's protocol casts straight to it.
    /// </summary>
    public enum Protocol
    {
        Serial,
        Modbus,
        ModbusTCP
    }
}
