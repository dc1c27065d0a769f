/*
 * Holds page-wide settings: size, a maximize flag, a device number, the connection protocol, TCP
 * address, port and timeout, and serial port, format and baud rate. The setters of Width, Height,
 * Device, Port and Timeout clamp through Limits, so values from the grid or from text land in
 * range. ReadFromString sets every property again, using its preset when an entry is missing, so a
 * read never keeps earlier values. Both methods are virtual, so a subclass can override them.
 */
using System.ComponentModel;

namespace Codepad
{
    public class PageInfoProperties : ItemProperties
    {
        /// <summary>
        /// Width is clamped to 240..2000; setting 100 stores 240.
        /// </summary>
        [Category("Layout")]
        public int Width { get { return _Width; } set { _Width = Limits(value, 240, 2000); } }
        private bool ShouldSerializeWidth() { return false; }
        int _Width = 480;

        [Category("Layout")]
        public int Height { get { return _Height; } set { _Height = Limits(value, 128, 1500); } }
        private bool ShouldSerializeHeight() { return false; }
        int _Height = 320;

        [Category("Layout")]
        public bool Maximize { get; set; }
        private bool ShouldSerializeMaximize() { return false; }

        [Category("Control")]
        public int Device { get { return _Device; } set { _Device = Limits(value, 0, 255); } }
        private bool ShouldSerializeDevice() { return false; }
        int _Device;

        /// <summary>
        /// Clamps value into min..max, so Limits(70000, 0, 65535) returns 65535 and Limits(-5, 0,
        /// 255) returns 0.
        /// </summary>
        private int Limits(int value, int min, int max) { if (value < min) { return min; } if (value > max) { return max; } return value; }

        [Category("Control")]
        public PageConnect Protocol { get; set; }
        private bool ShouldSerializeProtocol() { return false; }

        /// <summary>
        /// The address is kept as plain text; no address syntax is checked here.
        /// </summary>
        [Category("TCP Settings")]
        public string Address { get; set; } = "192.168.1.1";
        private bool ShouldSerializeAddress() { return false; }

        [Category("TCP Settings")]
        public int Port { get { return _Port; } set { _Port = Limits(value, 0, 65535); } }
        private bool ShouldSerializePort() { return false; }
        int _Port = 1024;

        [Category("TCP Settings")]
        public int Timeout { get { return _Timeout; } set { _Timeout = Limits(value, 0, 10000); } }
        private bool ShouldSerializeTimeout() { return false; }
        int _Timeout = 2000;

        [Category("USB Settings")]
        public PageSerial Serial { get; set; }
        private bool ShouldSerializeSerial() { return false; }

        [Category("USB Settings")]
        public PageFormat Format { get; set; }
        private bool ShouldSerializeFormat() { return false; }

        [Category("USB Settings")]
        public PageBaudrate Baudrate { get; set; } = PageBaudrate.Baud115200;
        private bool ShouldSerializeBaudrate() { return false; }

        public PageInfoProperties() {}

        public virtual string WriteToString()
        {
            string result = "";
            result += WriteIntProperty("Device:", Device);
            result += WriteEnumProperty<PageConnect>("Protocol:", Protocol);
            result += WriteIntProperty("Width:", Width);
            result += WriteIntProperty("Height:", Height);
            result += WriteBoolProperty("Maximize:", Maximize);
            result += WriteStringProperty("Address:", Address);
            result += WriteIntProperty("Timeout:", Timeout);
            result += WriteIntProperty("Port:", Port);
            result += WriteEnumProperty<PageSerial>("Serial:", Serial);
            result += WriteEnumProperty<PageFormat>("Format:", Format);
            result += WriteEnumProperty<PageBaudrate>("Baudrate:", Baudrate);
            return result;
        }

        /// <summary>
        /// Missing entries take these presets, which differ in places from a new object. A text
        /// without Width and Height gives 800 by 600, and one without Device gives 1, while a new
        /// object starts at 480 by 320 with Device 0.
        /// </summary>
        public virtual void ReadFromString(string fields)
        {
            Device = ReadIntProperty(fields, "Device:", 1);
            Protocol = ReadEnumProperty<PageConnect>(fields, "Protocol:", PageConnect.Serial);
            // The setter clamps whatever is parsed, so Width:"5000" reads back as 2000.
            Width = ReadIntProperty(fields, "Width:", 800);
            Height = ReadIntProperty(fields, "Height:", 600);
            Maximize = ReadBoolProperty(fields, "Maximize:", false);
            Address = ReadStringProperty(fields, "Address:", "192.168.1.1");
            Timeout = ReadIntProperty(fields, "Timeout:", 2000);
            Port = ReadIntProperty(fields, "Port:", 1024);
            Serial = ReadEnumProperty<PageSerial>(fields, "Serial:", PageSerial.USB1);
            Format = ReadEnumProperty<PageFormat>(fields, "Format:", PageFormat.Data8N1);
            Baudrate = ReadEnumProperty<PageBaudrate>(fields, "Baudrate:", PageBaudrate.Baud115200);
        }
    }
}
