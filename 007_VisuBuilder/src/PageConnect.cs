namespace VisuBuilder
{
    /// <summary>
    /// Connection kinds for a page: plain serial, Modbus, or Modbus over TCP.
    /// </summary>
    public enum PageConnect
    {
        Serial,
        Modbus,
        ModbusTCP
    }
}
