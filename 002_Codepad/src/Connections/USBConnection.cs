/*
 * Adapts a serial port to the Connection interface. The constructor hooks the port's own data
 * event so that it is re-raised as this class's DataReceived. It turns handshake, RTS and DTR off,
 * then applies the port name, baud rate and format. Port names appear as USB to callers but COM to
 * the port.
 */
using System;
using System.IO.Ports;

namespace Connections
{
    public class USBConnection : SerialPort, Connection
    {
        public event DataReceivedEventHandler DataReceived;
        public event EventHandler ConnectionLost;

        public USBConnection(string portname, int baudrate, string format)
            : base()
        {
            // Uses base so the handler attaches to the port's own event, not to the DataReceived
            // declared above that callers subscribe to.
            base.DataReceived += DoDataReceived;
            Handshake = Handshake.None;
            RtsEnable = false;
            DtrEnable = false;
            PortName = portname;
            BaudRate = baudrate;
            // Goes through the DataFormat setter, which sets data bits, parity and stop bits
            // together.
            DataFormat = format;
        }

        public string PortName
        {
            // Swaps the prefix both ways: a caller sets "USB3", the port gets "COM3", and reading
            // returns "USB3" again.
            get { return base.PortName.Replace("COM", "USB"); }
            set { base.PortName = value.Replace("USB", "COM"); }
        }

        public int BaudRate
        {
            get { return base.BaudRate; }
            set { base.BaudRate = value; }
        }

        // expand the excessive serial port format:
        public string DataFormat
        {
             get
            {
                // Seven data bits report 7O2 for odd parity and 7E2 for any other parity. Eight
                // bits report by parity, falling back to 8N1.
                if (DataBits == 7)
                    return Parity == Parity.Odd ? "7O2" : "7E2";
                else
                    return Parity == Parity.Even ? "8E1" : Parity == Parity.Odd ? "8O1" : "8N1";
             }
             set
            {
                switch (value)
                {
                    case "7O2":
                        DataBits = 7;
                        Parity = Parity.Odd;
                        StopBits = StopBits.Two;
                        break;
                    case "7E2":
                        DataBits = 7;
                        Parity = Parity.Even;
                        StopBits = StopBits.Two;
                        break;
                    case "8O1":
                        DataBits = 8;
                        Parity = Parity.Odd;
                        StopBits = StopBits.One;
                        break;
                    case "8E1":
                        DataBits = 8;
                        Parity = Parity.Even;
                        StopBits = StopBits.One;
                        break;
                    // Any unrecognised string, including null or empty, selects 8N1.
                    default : // "8N1"
                        DataBits = 8;
                        Parity = Parity.None;
                        StopBits = StopBits.One;
                        break;
                }
            }
        }

        // Connect to ConnectController :
        public bool Connect()
        {
            Open();
            return IsOpen;
        }

        public bool Connected
        {
            get { return IsOpen; }
        }

        public string ConnectStatus
        {
            get
            {
                // return connecion parameter:
                return Connected ? PortName + " at " + BaudRate + "," + DataFormat : string.Empty;
            }
        }

        // Disconnect from ConnectController:
        public void Disconnect()
        {
            Close();
        }

        // Read bytes as Connection extension:

        public int BytesReceived
        {
            get { return BytesToRead; }
        }

        public void LineControl(byte line, bool state = false)
        {
            // 0 = RTS:
            if (line == 0)
                RtsEnable = state;
            else
                // 1 = DTR:
                DtrEnable = state;
        }

        public int ReadBuffer(byte[] buffer, int count = -1)
        {
            // read some bytes:
            return (count >= 0) ? Read(buffer, 0, count) : Read(buffer, 0, buffer.Length);
        }

        public void WriteBuffer(byte[] buffer, int count = -1)
        {
            // write some bytes:
            if (count >= 0)
                Write(buffer, 0, count);
            else
                Write(buffer, 0, buffer.Length);
        }

        public byte[] ReceiveBuffer()
        {
            // receive all pending bytes as buffer:
            try
            {
                byte[] buffer = new byte[BytesReceived];
                // Read may return fewer bytes than were reported pending, so the array is trimmed
                // to the count actually read.
                Array.Resize(ref buffer, ReadBuffer(buffer));
                return buffer;
            }
            catch 
            {
            }
            // Any read failure, such as a closed port, yields null instead of an exception.
            return null;
        }

        public string ReceiveString()
        {
            // receive all pending bytes as string:
            try
            {
                byte[] buffer = ReceiveBuffer();
                // A null buffer from a failed read makes GetString throw, and the catch below
                // turns that into an empty string.
                return System.Text.Encoding.UTF8.GetString(buffer);
            }
            catch 
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Forwards the port's notification with this connection as sender and empty arguments,
        /// only when a handler is subscribed.
        /// </summary>
        private void DoDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // report event:
            if (DataReceived != null)
                DataReceived(this, DataReceivedEventArgs.Empty);
        }

        /// <summary>
        /// Raises ConnectionLost with empty arguments when a handler is subscribed.
        /// </summary>
        private void DoConnectionLost()
        {
            // report event:
            if (ConnectionLost != null)
                ConnectionLost(this, EventArgs.Empty);
        }
    }
}
