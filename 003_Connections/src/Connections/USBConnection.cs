/*
 * Wraps a SerialPort so it exposes the same connect, read and write members as the TCP connection.
 * Port names are shown with USB in place of COM, and short format strings such as 8N1 are
 * translated to data bits, parity and stop bits. The base serial DataReceived event is forwarded
 * as this class's own DataReceived. Reads and writes go straight to the port's blocking Read and
 * Write, with no extra buffering.
 */
using System;
using System.IO.Ports;
using System.Text;

namespace Connections
{
	public class USBConnection : SerialPort, Connection
	{
		public new event DataReceivedEventHandler DataReceived = null;
		public event EventHandler ConnectionLost = null;

		public USBConnection(string portname, int baudrate, string format) : base()
		{
			// Each serial data arrival raises this class's DataReceived event, with no payload.
			base.DataReceived += DoDataReceived;
			// The port starts with no handshake and with RTS and DTR off. LineControl can switch
			// those lines later.
			Handshake = Handshake.None;
			RtsEnable = false;
			DtrEnable = false;
			PortName = portname;
			BaudRate = baudrate;
			DataFormat = format;
		}

		public new string PortName
		{
			// For example, COM3 reads back as USB3, and setting USB3 stores COM3.
			get { return base.PortName.Replace("COM", "USB"); }
			set { base.PortName = value.Replace("USB", "COM"); }
		}

		public new int BaudRate
		{
			get { return base.BaudRate; }
			set { base.BaudRate = value; }
		}

		public string DataFormat
		{
			get
			{
				// Stop bits are not checked here. Seven data bits give 7O2 for odd parity and 7E2
				// for any other parity; any other bit count falls into the 8-bit branch.
				if (DataBits == 7)
				{
					if (Parity == Parity.Odd) return "7O2";
					else return "7E2";
				}
				else
				{
					if (Parity == Parity.Even) return "8E1";
					else if (Parity == Parity.Odd) return "8O1";
					else return "8N1";
				}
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
					// Any unrecognized string, including an empty one, falls back to 8N1.
					default:
						DataBits = 8;
						Parity = Parity.None;
						StopBits = StopBits.One;
						break;
				}
			}
		}

		public bool Connect()
		{
			// Exceptions from Open are not caught here and reach the caller.
			Open();
			return IsOpen;
		}

		public bool Connected => IsOpen;

		/// <summary>
		/// Example: "USB3 at 9600,8N1".
		/// </summary>
		public string ConnectStatus => (Connected) ? PortName + " at " + BaudRate.ToString() + "," + DataFormat : string.Empty;

		public void Disconnect()
		{
			Close();
		}

		public int BytesReceived => BytesToRead;

		public void LineControl(byte line, bool state = false)
		{
			if (line == 0) RtsEnable = state;
			else DtrEnable = state;
		}

		public int ReadBuffer(byte[] buffer, int count = -1)
		{
			// A negative count reads up to the whole buffer length. Read blocks until data arrives
			// or the read timeout expires.
			if (count >= 0) return Read(buffer, 0, count);
			else return Read(buffer, 0, buffer.Length);
		}

		public void WriteBuffer(byte[] buffer, int count = -1)
		{
			if (count >= 0) Write(buffer, 0, count);
			else Write(buffer, 0, buffer.Length);
		}

		public byte[] ReceiveBuffer()
		{
			try
			{
				// The array is sized to BytesToRead and trimmed to the count Read returns. Any
				// exception yields null.
				var b = new byte[BytesReceived];
				Array.Resize(ref b, ReadBuffer(b));
				return b;
			}
			catch { }
			return null;
		}

		public string ReceiveString()
		{
			try
			{
				var b = ReceiveBuffer();
				// If ReceiveBuffer returned null, GetString throws and the method returns an empty
				// string.
				return Encoding.UTF8.GetString(b);
			}
			catch { }
			return string.Empty;
		}

		private void DoDataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			if (DataReceived != null) DataReceived(this, DataReceivedEventArgs.Empty);
		}

		private void DoConnectionLost()
		{
			if (ConnectionLost != null) ConnectionLost(this, EventArgs.Empty);
		}
	}
}
