/*
 * Holds a page's connection and window settings and converts them to and from the key text inside
 * a page. WriteToString puts the page name first, but ReadFromString does not read Name; PageFile
 * takes the name from the file name instead.
 */
namespace VisuBuilder
{
    public class PageInfo : ItemProperties
    {
        public string      Address {get; set;} = "192.168.1.1";
        public int         Timeout {get; set;} = 2000;
        public int            Port {get; set;} = 1024;
        public PageBaudrate Baudrate {get; set;} = PageBaudrate.Baud115200;
        public PageConnect Protocol {get; set;}
        public int        Device {get; set;} = 0;
        public PageSerial Serial {get; set;} = 0;
        public PageFormat Format {get; set;}
        public int            Width {get; set;} = 800;
        public int             Height {get; set;} = 480;
        public bool        Maximize {get; set;} = false;

        public PageInfo() {}

        /// <summary>
        /// Produces one Key:"value"; line per setting, e.g. Width:"800";, in a fixed order.
        /// ReadFromString looks keys up by name and does not depend on that order.
        /// </summary>
        public string WriteToString(string name)
        {
            return "" +
              WriteStringProperty("Name:", name) +
              WriteIntProperty("Device:", Device) +
              WriteEnumProperty<PageConnect>("Protocol:", Protocol) +
              WriteStringProperty("Address:", Address) +
              WriteIntProperty("Timeout:", Timeout) +
              WriteIntProperty("Port:", Port) +
              WriteEnumProperty<PageSerial>("Serial:", Serial) +
              WriteEnumProperty<PageFormat>("Format:", Format) +
              WriteEnumProperty<PageBaudrate>("Baudrate:", Baudrate) +
              WriteIntProperty("Width:", Width) +
              WriteIntProperty("Height:", Height) +
              WriteBoolProperty("Maximize:", Maximize);
        }

        /// <summary>
        /// Each key missing from the text falls back to the preset given here. Some presets differ
        /// from the property starting values, e.g. Device reads as 1 while a new PageInfo starts at
        /// 0.
        /// </summary>
        public void ReadFromString(string properties)
        {
            Device = ReadIntProperty(properties, "Device:", 1);
            Protocol = ReadEnumProperty<PageConnect>(properties, "Protocol:", PageConnect.Serial);
            Address = ReadStringProperty(properties, "Address:", "192.168.1.1");
            Timeout = ReadIntProperty(properties, "Timeout:", 2000);
            Port = ReadIntProperty(properties, "Port:", 1024);
            Serial = ReadEnumProperty<PageSerial>(properties, "Serial:", PageSerial.USB1);
            Format = ReadEnumProperty<PageFormat>(properties, "Format:", PageFormat.Data8N1);
            Baudrate = ReadEnumProperty<PageBaudrate>(properties, "Baudrate:", PageBaudrate.Baud115200);

            Width = ReadIntProperty(properties, "Width:", 800);
            Height = ReadIntProperty(properties, "Height:", 480);
            Maximize = ReadBoolProperty(properties, "Maximize:", false);
        }
    }
}
