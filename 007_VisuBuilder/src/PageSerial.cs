namespace VisuBuilder
{
    /// <summary>
    /// Lists fifteen port choices, USB1 to USB15; each underlying value is one less than its
    /// number.
    /// </summary>
    public enum PageSerial
    {
        USB1,
        USB2,
        USB3,
        USB4,
        USB5,
        USB6,
        USB7,
        USB8,
        USB9,
        USB10,
        USB11,
        USB12,
        USB13,
        USB14,
        USB15
    }
}
