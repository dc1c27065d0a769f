/*
 * Describes a byte link: connecting and disconnecting, DataReceived and ConnectionLost events,
 * status and byte count, baud rate and data format settings, buffer and string reads, buffer
 * writes, and line control.
 */
using System;

namespace Connections {
  
  public interface Connection {

    bool Connect();
    void Disconnect();

    event DataReceivedEventHandler DataReceived;
    event EventHandler ConnectionLost;

    bool Connected { get; }
    int BytesReceived { get; }
    string ConnectStatus { get; }

    int BaudRate { get; set; }
    string DataFormat { get; set; }

    byte[] ReceiveBuffer();
    string ReceiveString();
    int ReadBuffer(byte[] buffer, int count = -1);
    void WriteBuffer(byte[] buffer, int count = -1);

    void LineControl(byte line, bool state=false);
  }
}
