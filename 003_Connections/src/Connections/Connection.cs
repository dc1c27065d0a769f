/*
 * Declares the contract a connection implements: connecting and disconnecting, events for received
 * data and a lost connection, status and serial settings, and calls for reading and writing raw
 * buffers and for line control.
 */
using System;

namespace Connections
{
	/* Event delegate */
	public delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs e);

	/* Connection interface */
	public interface Connection
	{
		// methods
		bool Connect();
		void Disconnect();

		// events
		event DataReceivedEventHandler DataReceived;
		event EventHandler ConnectionLost;

		// properties
		bool Connected { get; }
		int  BytesReceived { get; }
		string ConnectStatus { get; }
		int  BaudRate { get; set; }
		string  DataFormat { get; set; }

		byte[]  ReceiveBuffer();
		string  ReceiveString();

		int  ReadBuffer(byte[] buffer, int count = -1);
		void WriteBuffer(byte[] buffer, int count = -1);
		void LineControl(byte line, bool state = false);
	}
}
