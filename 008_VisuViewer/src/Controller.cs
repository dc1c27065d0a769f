/*
 * Links the viewer to register-based controllers over TCP or a serial port and keeps a local copy
 * of their 16-bit registers. Each Controller owns a Registers cache and a DeviceProtocol. A
 * WinForms timer sends one request per tick: either the oldest queued write or the next block of
 * flagged registers to read. The protocol turns the bytes that arrive into register values, and
 * the Controller stores them through OnResponse and UpdateRegisters. TCPConnection and
 * USBConnection adapt TcpClient and SerialPort to the Connection interface, so a protocol can send
 * and receive frames without knowing the transport.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO.Ports;

// -------------------------------------------------------------------------------------
namespace VisuViewer
{
  /// <summary>
  /// Event data for a receive notification; RecvLength is 0 unless a length is passed to the
  /// constructor.
  /// </summary>
  public class ReceiveEventArgs : EventArgs
  {
    public static new readonly ReceiveEventArgs Empty;
    public int RecvLength;
   
    public ReceiveEventArgs(int length = 0)
    {
      RecvLength = length;
    }
  }

  /// <summary>
  /// Adapts TcpClient to Connection. Received bytes collect in ReceivedData under ReceiveLock until
  /// ReadBuffer takes them. The receive loop restarts after each chunk until the peer closes the
  /// connection or an error occurs.
  /// </summary>
  public class TCPConnection : TcpClient, Connection
  {
    public string Address { get; set; } = "127.0.0.1";
    public int Timeout { get; set; } = 2000;
    public int Port { get; set; } = 1024;
    private object ReceiveLock { get; set; }
    private object SendLock { get; set; }
    public event ReceiveEventHandler DataReceived;
    public event EventHandler ConnectionLost;
    /// <summary>
    /// ReceivedData is replaced rather than modified: a receive appends by building a longer array,
    /// and a read removes bytes from the front by building a shorter one. Both happen under
    /// ReceiveLock.
    /// </summary>
    private byte[] ReceivedData { get; set; } = new byte[0];

    // ---------------------------------------------------------------------------
    public TCPConnection(string address, int port, int timeout = 2000)
    {
      ReceiveLock = new object();
      SendLock = new object();
      ReceiveBufferSize = 8192;
      SendBufferSize = 8192;
      Timeout = timeout;
      Address = address;
      Port = port;
      // Turns off send coalescing so that each short request frame leaves at once instead of
      // waiting to be merged with later data.
      NoDelay = true;
    }

    /// <summary>
    /// Waits at most Timeout ms for the asynchronous connect. It returns true only when the socket
    /// is connected within that time, and only then starts the receive loop. A timeout or exception
    /// gives false, while Connecting still ends the pending attempt.
    /// </summary>
    public bool Connect()
    {
      try
      {
        var result = BeginConnect(Address, Port, new AsyncCallback(Connecting), null);
        if (result.AsyncWaitHandle.WaitOne(Timeout))
        {
          if (Connected)
          {
            BeginReceive();
            return true;
          }
        }
      }
      catch
      {
      }
      return false;
    }

    /// <summary>
    /// Only finishes the asynchronous connect. Connect judges success by Connected, so errors from
    /// EndConnect are dropped here.
    /// </summary>
    private void Connecting(IAsyncResult ar)
    {
      try
      {
        EndConnect(ar);
      }
      catch
      {
      }
    }

    // ---------------------------------------------------------------------------
    // Close() leaves no socket behind, so a closed connection reads as not connected.
    public bool Connected => Client != null && base.Connected;

    public string ConnectStatus
    {
      get
      {
        if (Connected)
        {
          return "TCP " + Address + " : " + Port.ToString();
        }
        return string.Empty;
      }
    }

    // ---------------------------------------------------------------------------
    private void BeginReceive()
    {
      try
      {
        // Each receive gets a new 1024-byte buffer, passed as the async state so EndReceive can
        // copy from the buffer that was filled. A new buffer means a pending receive never
        // overwrites bytes that have not been copied yet.
        byte[] buffer = new byte[1024];
        Client.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(EndReceive), buffer);
      }
      catch
      {
      }
    }

    /// <summary>
    /// A positive count is appended to ReceivedData and reported. Zero bytes means the peer closed
    /// the connection, and an exception is treated the same way: both disconnect and raise
    /// ConnectionLost, and no further receive is started.
    /// </summary>
    private void EndReceive(IAsyncResult ar)
    {
      try
      {
        var recv = Client.EndReceive(ar);
        if (recv > 0)
        {
          lock (ReceiveLock)
          {
            // Example: with 10 bytes already stored and 300 received, the new array holds 310
            // bytes, the old bytes first.
            var buffer = new byte[ReceivedData.Length + recv];
            var source = ar.AsyncState as byte[];
            Array.Copy(ReceivedData, buffer, ReceivedData.Length);
            Array.Copy(source, 0, buffer, ReceivedData.Length, recv);
            ReceivedData = buffer;
          }
          // Raised after the lock is released, so a handler can call ReadBuffer and take the bytes
          // straight away.
          DoDataReceived();
          // The next receive starts only after handlers return, so chunks are appended in the
          // order they arrived.
          BeginReceive();
        }
        else
        {
          Disconnect();
          DoConnectionLost();
        }
      }
      catch
      {
        Disconnect();
        DoConnectionLost();
      }
    }

    private void BeginSend(byte[] buffer, int count)
    {
      try
      {
        // SendLock keeps two threads from starting sends at the same moment. EndSend finishes each
        // send and ignores its errors.
        lock (SendLock)
        {
          Client.BeginSend(buffer, 0, count, SocketFlags.None, new AsyncCallback(EndSend), null);
        }
      }
      catch
      {
      }
    }

    private void EndSend(IAsyncResult ar)
    {
      try
      {
        Client.EndSend(ar);
      }
      catch
      {
      }
    }

    // ---------------------------------------------------------------------------
    public void Disconnect()
    {
      // Shuts down both directions, disconnects and closes. A failure at any step, such as on a
      // connection that is already closed, is ignored.
      try
      {
        Client.Shutdown(SocketShutdown.Both);
        Client.Disconnect(false);
        Close();
      }
      catch
      {
      }
    }

    // ---------------------------------------------------------------------------
    public int BaudRate
    {
      // TCP has no serial settings: this always reads 0, and setting it has no effect, as with
      // DataFormat.
      get { return 0; }
      set { }
    }

    public string DataFormat
    {
      get { return string.Empty; }
      set { }
    }

    public int BytesReceived => ReceivedData.Length;

    /// <summary>
    /// TCP has no control lines, so this does nothing.
    /// </summary>
    public void LineControl(byte line, bool state = false)
    {
    }

    public int ReadBuffer(byte[] buffer, int count = -1)
    {
      try
      {
        // A positive count is capped at the bytes stored, and a negative count means up to the
        // buffer's length; zero copies nothing and returns 0. Example: with 50 bytes stored and
        // count -1 into a 20-byte buffer, 20 are copied and 30 stay.
        if (count > 0) count = Math.Min(BytesReceived, count);
        else if (count < 0) count = Math.Min(BytesReceived, buffer.Length);
        if (count > 0)
        {
          lock (ReceiveLock)
          {
            // The bytes not taken move to a new array, so the next read starts where this one
            // stopped.
            var unread = new byte[BytesReceived - count];
            Array.Copy(ReceivedData, buffer, count);
            Array.Copy(ReceivedData, count, unread, 0, unread.Length);
            ReceivedData = unread;
          }
          return count;
        }
      }
      catch
      {
      }
      return 0;
    }

    public void WriteBuffer(byte[] buffer, int count = -1)
    {
      // A negative count sends the whole buffer. The send is asynchronous, so this returns before
      // the data is out.
      if (count < 0)
      {
        count = buffer.Length;
     }
      BeginSend(buffer, count);
    }

    public byte[] ReceiveBuffer()
   {
      try
      {
        // The array is sized to the bytes stored at this moment, so the call drains everything
        // received so far; with nothing received it returns an empty array.
        var buffer = new byte[BytesReceived];
        ReadBuffer(buffer, -1);
        return buffer;
      }
      catch
     {
      }
      return null;
  }

    public string ReceiveString()
    {
      try
      {
        byte[] buffer = ReceiveBuffer();
        // The drained bytes are decoded as UTF-8, and any failure gives an empty string.
        return Encoding.UTF8.GetString(buffer);
      }
      catch
      {
      }
      return string.Empty;
    }

    // ---------------------------------------------------------------------------
    private void DoDataReceived()
    {
      // Raised once per received chunk, not per complete frame; subscribers read the buffer
      // themselves and must handle partial frames.
      if (DataReceived != null)
      {
        DataReceived(this, ReceiveEventArgs.Empty);
      }
    }

    private void DoConnectionLost()
    {
      if (ConnectionLost != null)
      {
        ConnectionLost(this, EventArgs.Empty);
      }
    }

  }

  public class USBConnection : SerialPort, Connection
  {
    /// <summary>
    /// Hides SerialPort.PortName so names show "USB" where the system uses "COM". Example: COM3
    /// shows as "USB3", and setting "USB3" opens COM3. Because this hides rather than overrides,
    /// code holding the object as a SerialPort sees the COM name.
    /// </summary>
    public string PortName
    {
      get { return base.PortName.Replace("COM", "USB"); }
      set { base.PortName = value.Replace("USB", "COM"); }
    }

    public int BaudRate
    { 
      get { return base.BaudRate; }
      set { base.BaudRate = value; }
    }

    /// <summary>
    /// Three characters give data bits, parity and stop bits. The getter reports 7 data bits as 7O2
    /// or 7E2 from the parity alone, and 8 data bits as 8E1, 8O1 or 8N1.
    /// </summary>
    public string DataFormat
    {
      get
      {
        if (DataBits == 7)
        {
          if (Parity == Parity.Odd) return "7O2";
          return "7E2";
        }

        if (Parity == Parity.Even) return "8E1";
        if (Parity == Parity.Odd) return "8O1";
        return "8N1";
      }
      
      set
      {
        // Example: "7E2" sets 7 data bits, even parity and two stop bits. Any string that is not
        // listed, including null, falls back to 8N1.
        switch (value)
        {
          case "7O2": DataBits = 7; Parity = Parity.Odd; StopBits = StopBits.Two; 
            break;
          case "7E2": DataBits = 7; Parity = Parity.Even; StopBits = StopBits.Two; 
            break;
          case "8O1": DataBits = 8; Parity = Parity.Odd; StopBits = StopBits.One;
            break;
          case "8E1": DataBits = 8; Parity = Parity.Even; StopBits = StopBits.One;
            break;
          default: DataBits = 8; Parity = Parity.None; StopBits = StopBits.One; 
            break;
        }
      }
    }

    public event ReceiveEventHandler DataReceived;
    public event EventHandler ConnectionLost;

    // ------------------------------------------------------------------------
    public USBConnection(string portname, int baudrate, string format)
    {
      // SerialPort's own DataReceived is forwarded as this class's DataReceived. SerialPort raises
      // that event on a secondary thread, so handlers do not run on the UI thread.
      base.DataReceived += DoDataReceived;
      // The port starts with no handshake and with RTS and DTR low; only LineControl raises them.
      Handshake = Handshake.None;
      RtsEnable = false;
      DtrEnable = false;
      // Set through the hiding property, so a "USB" name is turned back into its COM name.
      PortName = portname;
      BaudRate = baudrate;
      DataFormat = format;
     }

    // ------------------------------------------------------------------------
    public bool Connect()
    {
      // SerialPort.Open throws when the port cannot be opened. This method does not catch that, so
      // the exception reaches the caller instead of a false result.
      Open();
      return IsOpen;
    }

    public bool Connected => IsOpen;

    public string ConnectStatus
    {
      get
      {
        if (Connected)
        {
          return PortName + " at " +
            BaudRate.ToString() + "," +
            DataFormat;
        }
        return string.Empty;
      }
    }

    public void Disconnect()
    {
      Close();
    }

    // ---------------------------------------------------------------------------
    public int BytesReceived => BytesToRead;

    public void LineControl(byte line, bool state = false)
    {
      if (line == 0) RtsEnable = state;
      else DtrEnable = state;
    }

    /// <summary>
    /// SerialPort.Read returns as soon as some bytes are there, so the result can be less than
    /// requested. A negative count asks for up to the buffer's length.
    /// </summary>
    public int ReadBuffer(byte[] buffer, int count = -1)
    {
      if (count >= 0)
      {
        return Read(buffer, 0, count);
      }
      return Read(buffer, 0, buffer.Length);
    }

    public void WriteBuffer(byte[] buffer, int count = -1)
    {
      if (count >= 0)
      {
        Write(buffer, 0, count);
      }
      else
      {
        Write(buffer, 0, buffer.Length);
      }
    }

    public byte[] ReceiveBuffer()
    {
      try
      {
        // Sized to the bytes waiting at this moment, so one call takes what has arrived so far;
        // failures give null.
        var buffer = new byte[BytesReceived];
        ReadBuffer(buffer, -1);
        return buffer;
      }
      catch
      {
      }
      return null;
    }

    public string ReceiveString()
    {
      try
      {
        byte[] buffer = ReceiveBuffer();
        return Encoding.UTF8.GetString(buffer);
       }
      catch
      {
      }
      return string.Empty;
    }
    
    // ---------------------------------------------------------------------------
    private void DoDataReceived(object sender, SerialDataReceivedEventArgs e)
    {
      if (DataReceived != null)
      {
        DataReceived(this, ReceiveEventArgs.Empty);
      }
    }

    private void DoConnectionLost()
    {
      if (ConnectionLost != null)
      {
        ConnectionLost(this, EventArgs.Empty);
      }
    }

  }

  /// <summary>
  /// One read request: the first register and how many registers follow it.
  /// </summary>
  public class RegRead
  {
    public int Register { get; set; }
    public int Count { get; set; }

    public RegRead(int register,int count = 1)
    {
      Register = register;
      Count = count;
    }
  }
  
  /// <summary>
  /// A queued write. Mask marks which of the 16 bits of Value the device should change.
  /// </summary>
  public class RegWrite
  {
    public int Register { get; set; }
    public int Value { get; set; }
    public int Mask { get; set; }

    public RegWrite(int register, int value)
    {
      Register = register;
      Value = value;
      // A whole-register write changes all 16 bits.
      Mask = 0xFFFF;
    }
    
    public RegWrite(int register, int bitnum, int value)
    {
      Register = register;
      // Example: RegWrite(12, 3, 1) gives Value 0xFFFF and Mask 0x0008, so only bit 3 is set; with
      // value 0 that bit is cleared.
      Value = value != 0 ? 0xFFFF : 0;
      Mask = 1 << bitnum;
    }
  }

  /// <summary>
  /// A local copy of regnum registers. A register is flagged when the UI reads or writes it, and
  /// polled until a reply clears the flag. Registers the UI keeps reading are therefore refreshed
  /// again and again, while ones it never touches are never requested.
  /// </summary>
  public class Registers
  {
    private readonly List<RegWrite> RegWrites;
    private readonly ushort[] RegValues;
    private readonly byte[] RegFlags;
    private readonly int RegBlock;
    private readonly int RegNum;
    /// <summary>
    /// Scan position kept between GetPendingReads calls, so successive calls walk through all
    /// registers in turn instead of always starting at 0.
    /// </summary>
    private int RegIndex;

    public Registers(int regnum, int blocksize = 10)
    {
      RegWrites = new List<RegWrite>();
      RegValues = new ushort[regnum];
      RegFlags = new byte[regnum];
      RegBlock = blocksize;
      RegNum = regnum;
    }

    public int ReadRegister(int register)
    {
      // Registers at or beyond regnum read as 0 and are not flagged.
      if (register < RegValues.Length)
      {
        RegFlags[register] = 1;
        return RegValues[register];
      }
      return 0;
    }

    public int ReadRegisterBit(int register, int bitnum)
    {
      return (ReadRegister(register) & (1 << bitnum)) != 0 ? 1 : 0;
    }

    public void WriteRegister(int register, int value)
    {
      if (register < RegValues.Length)
      {
        var write = new RegWrite(register, value);
        // The copy changes at once, so the UI shows the new value before the device confirms it.
        // The cast keeps the low 16 bits: 70000 is stored as 4464.
        RegValues[register] = (ushort)value;
        RegFlags[register] = 1;
        RegWrites.Add(write);
      }
    }

    public void WriteRegisterBit(int register, int bitnum, int value)
    {
      if (register < RegValues.Length)
      {
        var write = new RegWrite(register, bitnum, value);
        // Example: a register holding 0x0005 becomes 0x0007 when bit 1 is set, and 0x0004 when bit
        // 0 is cleared.
        if (value != 0) RegValues[register] |= (ushort)(1 << bitnum);
        else RegValues[register] &= (ushort)(~(1 << bitnum));
        RegWrites.Add(write);
        RegFlags[register] = 1;
      }
    }

    public void UpdateRegisters(int register, int[] values)
    {
      // Stops at the end of the values or at RegNum, whichever comes first. Example: 5 values for
      // register 1998 store two and drop three. Clearing a flag marks that register as answered.
      for (var i = 0; i < values.Length && register < RegNum; register++, i++)
      {
        RegValues[register] = (ushort)values[i];
        RegFlags[register] = 0;
      }
    }

    public int PendingWrites => RegWrites.Count;

    /// <summary>
    /// Writes go out oldest first; with none queued this returns null.
    /// </summary>
    public RegWrite GetPendingWrites()
    {
      if (PendingWrites > 0)
      {
        var register = RegWrites[0];
        RegWrites.RemoveAt(0);
        return register;
      }
      return null;
    }

    /// <summary>
    /// Scans from RegIndex for flagged registers. A block starts at the first one and grows to each
    /// later flagged register while its span stays below RegBlock, so unflagged gaps inside the
    /// block are read too. A block therefore spans at most RegBlock - 1 registers. With nothing
    /// flagged, the whole array is scanned and null is returned.
    /// </summary>
    public RegRead GetPendingReads()
    {
      RegRead register = null;
      while (RegIndex < RegNum)
      {
        if (RegFlags[RegIndex] != 0)
        {
          if (register != null)
          {
            var count = (RegIndex - register.Register) + 1;
            // Example with block size 10 and flags at 3, 5 and 14: reaching 14 gives a span of 12,
            // so the call returns register 3 with count 3. RegIndex stays at 14, and the next call
            // returns 14 with count 1.
            if (count >= RegBlock) break;
            register.Count = count;
          }
          else register = new RegRead(RegIndex, 1);
        }
        RegIndex++;
      }
      // Only a scan that reaches the end wraps to register 0. A break leaves RegIndex on the
      // flagged register that starts the next block.
      if (RegIndex == RegNum) RegIndex = 0;
      return register;
    }
  }

  /// <summary>
  /// Ties one device number to one protocol and one register cache. Each timer tick sends a single
  /// request and does not wait for the reply to an earlier one. Queued writes always go before
  /// reads, so a burst of writes holds back polling until the queue is empty.
  /// </summary>
  public class Controller
  {
    private readonly DeviceProtocol DeviceProtocol;
    private readonly Registers Registers;
    private readonly Timer UpdateTimer;
    private readonly int ControllerID;

    public Controller(Protocol protocol, int controller, string address, int port, int timeout, string serial, string format, int baudrate)
    {
      ControllerID = controller;

      switch (protocol)
      {
        case Protocol.Serial:
          DeviceProtocol = new SerialProtocol(serial, baudrate, format);
          // The serial protocol keeps the default block size of 10, so a read covers at most 9
          // registers. The Modbus protocols use 125, so a read covers at most 124.
          Registers = new Registers(2000);
        break;

        case Protocol.Modbus:
          DeviceProtocol = new ModbusProtocol(serial, baudrate, format);
          Registers = new Registers(2000, 125);
          break;

        case Protocol.ModbusTCP:
          DeviceProtocol = new ModbusTcpProtocol(address, port, timeout);
          Registers = new Registers(2000, 125);
          break;
      }

      DeviceProtocol.OnResponse += new ResponseEventHandler(OnUpdateResponse);
      UpdateTimer = new Timer();
      UpdateTimer.Tick += new EventHandler(OnUpdateRequest);
      // The WinForms timer ticks on the UI thread every 75 ms, which is at most about 13 requests
      // a second.
      UpdateTimer.Interval = 75;
    }

    public int Device { get { return ControllerID; } }
    public bool Connected { get { return DeviceProtocol.Connected; } }

    public bool Connect()
    {
      if (DeviceProtocol.Connect())
      {
        // Polling starts only after a connect succeeds.
        UpdateTimer.Start();
        return true;
      }
      return false;
    }

    public void Disconnect()
    {
      DeviceProtocol.Disconnect();
      UpdateTimer.Stop();
    }

    public int ReadRegister(int register)
    {
      return Registers.ReadRegister(register);
    }

    public int ReadRegisterBit(int register, int bitnum)
    {
      return Registers.ReadRegisterBit(register, bitnum);
    }

    public void WriteRegister(int register, int value)
    {
      Registers.WriteRegister(register, value);
    }

    public void WriteRegisterBit(int register, int bitnum, int value)
    {
      Registers.WriteRegisterBit(register, bitnum, value);
    }
    
    // ------------------------------------------------------------------------
    private void OnUpdateRequest(object sender, EventArgs e)
    {
      if (Registers.PendingWrites > 0)
      {
        var register = Registers.GetPendingWrites();
        // Packs the mask into the upper and the value into the lower 16 bits, as the protocols'
        // WriteRegisters expect. Example: setting bit 3 gives 0x0008FFFF, and a whole write of
        // 0x1234 gives 0xFFFF1234.
        var values = new int[] { (register.Mask << 16) | register.Value };
        DeviceProtocol.WriteRegisters(ControllerID, register.Register, values);
      }
      else
      {
        var register = Registers.GetPendingReads();
        if (register != null)
        {
          DeviceProtocol.ReadRegisters(ControllerID, register.Register, register.Count);
        }
      }
    }

    private void OnUpdateResponse(object sender, ResponseEventArgs e)
    {
      // e.Index is the first register the reply covers. Storing the values also clears their read
      // flags.
      Registers.UpdateRegisters(e.Index, e.Values);
    }
  }

  /// <summary>
  /// A list of controllers looked up by device number.
  /// </summary>
  internal class Controllers : List<Controller>
  {
    /// <summary>
    /// Returns the first controller with a matching device number, or null if there is none.
    /// </summary>
    public Controller GetController(int device)
    {
      foreach (Controller controller in this)
      {
        if (controller.Device == device)
        {
          return controller;
        }
      }
      return null;
    }

    public void RemoveAll()
    {
      // Each controller is disconnected, which also stops its timer, before the list is emptied.
      foreach (Controller controller in this)
      {
        controller.Disconnect();
      }
      Clear();
    }
  }

  /// <summary>
  /// A decoded reply: the device number, the first register and the register values.
  /// </summary>
  public class ResponseEventArgs : EventArgs
  {
    public int Id;
    public int Index;
    public int[] Values;

    public ResponseEventArgs(int id = 0, int index = 0, int[] values = null)
    {
      Id = id;
      Index = index;
      Values = values;
    }
  }

  // ===========================================================================
  internal class SerialProtocol : DeviceProtocol
  {
    /// <summary>
    /// Frames start with SYNC0 and SYNC1, then a code byte, a length byte, that many payload bytes
    /// and a CRC16 sent low byte first. A read request's payload is the start register (high byte
    /// first) and a count.
    /// </summary>
    const byte SYNC0 = 0x01;
    const byte SYNC1 = 0x30;
    const byte DEBUG = 0x80;
    const byte READ_REG = 0x98;
    const byte WRITE_REG = 0xA8;
    /// <summary>
    /// Collects one incoming frame from its code byte on; the sync bytes are not stored. Length is
    /// the total the frame must reach, counting the code byte, the length byte, the payload and 2
    /// CRC bytes.
    /// </summary>
    private class SerialFrame
    {
      public const int MaxSize = 128;
      public byte[] Frame;
      public int Length;
      public int Size;

      public SerialFrame()
      {
        Frame = new byte[MaxSize];
        Empty();
      }

      public void Empty()
      {
        Length = 0;
        Size = 0;
      }

      /// <summary>
      /// Bytes beyond MaxSize are dropped, but the returned size still lets the caller see how far
      /// the frame got.
      /// </summary>
      public int Add(byte data)
      {
        if (Size < MaxSize)
        {
          Frame[Size++] = data;
        }
        return Size;
      }

      public int Ctrl { get { return Frame[0]; } }
      public int Index { get { return (Frame[2] * 256) + (Frame[3]); } }
      public int Count { get { return Frame[4]; } }

      /// <summary>
      /// Only read replies carry values: Count registers at bytes 5 onward, each high byte first.
      /// Other codes give null.
      /// </summary>
      public int[] Registers()
      {
        if (Ctrl == READ_REG)
        {
          // this is a response to read registers...
          var count = Count;
          var values = new int[count];
          for (var i = 0; i < count; i++)
          {
            values[i] = (Frame[5 + 2 * i] * 256) + (Frame[6 + 2 * i]);
          }
          return values;
        }
        return null;
      }
    }

    // ------------------------------------------------------------------------
    private enum RecvState { Wait, Sync, Code, Length, Values, Checksum }
    /// <summary>
    /// Frame and State are fields, so a frame split over several receives is picked up where the
    /// last call stopped.
    /// </summary>
    private SerialFrame Frame = new SerialFrame();
    private RecvState State;

    public SerialProtocol(string portname, int baudrate = 115200, string format = "8N1") : base(null)
    {
      Connection = new USBConnection(portname, baudrate, format); 
    }

    public override bool SendFrame(byte[] data)
    {
      var frame = new byte[data.Length + 4];
      // The CRC covers only the code, length and payload bytes, not the two sync bytes.
      ushort crc = Crc16(data);
      frame[0] = SYNC0;
      frame[1] = SYNC1;
      data.CopyTo(frame, 2);
      frame[data.Length + 2] = (byte)(crc & 0xff);
      frame[data.Length + 3] = (byte)(crc >> 8);
      return base.SendFrame(frame);
    }

    public override bool ReceiveFrame(byte[] buffer)
    {
      int offset = 0;
      while (offset < buffer.Length)
      {
        try
        {
          var data = buffer[offset++];
          switch (State)
          {
            case RecvState.Wait:
              if (data == SYNC0) State = RecvState.Sync;
              break;

            case RecvState.Sync:
              if (data == SYNC1)
              {
                Frame.Empty();
                State = RecvState.Code;
              }
              else State = RecvState.Wait;
              break;

            case RecvState.Code:
              // Codes below 0x80 are not valid here, and the parser goes back to waiting for a
              // sync byte.
              if (data >= DEBUG)
              {
                Frame.Add(data);
                Frame.Length = 4;
                State = RecvState.Length;
              }
              else State = RecvState.Wait;
              break;

            case RecvState.Length:
              // Starting from 4, the payload must keep the total under 128, so at most 123 payload
              // bytes fit. A larger length drops the frame.
              if (Frame.Length + data < SerialFrame.MaxSize)
              {
                Frame.Add(data);
                Frame.Length += (data);
                // A frame with no payload goes straight on to its CRC.
                State = (data == 0) ? RecvState.Checksum : RecvState.Values;
              }
              else State = RecvState.Wait;
              break;

            case RecvState.Values:
              // Example: a read reply for 2 registers has length 7 (start 2, count 1, values 4),
              // so Length is 11. The payload ends when Size reaches 9, and the CRC when it reaches
              // 11.
              if (Frame.Add(data) == (Frame.Length - 2))
              {
                State = RecvState.Checksum;
              }
              break;

            case RecvState.Checksum:
              if (Frame.Add(data) == Frame.Length)
              {
                // The CRC is run over the frame including its own CRC bytes, and a valid frame
                // gives zero. A bad frame is dropped without a reply.
                if (Crc16(Frame.Frame, Frame.Length) == 0)
                {
                  var response = Frame.Registers();
                  if (response != null)
                  {
                    var index = Frame.Index;
                    // The serial frame carries no device number, so 0 is passed as the id.
                    UpdateRegisters(0, index, response);
                  }
                }
                State = RecvState.Wait;
                Frame.Empty();
              }
              break;

          }

        }
        catch
        {
          // Any failure, such as an index past the fixed buffer, drops the partial frame and waits
          // for the next sync.
          Frame.Empty();
          State = RecvState.Wait;
        }
      }
      return true;
    }

    /// <summary>
    /// The id is not sent, because serial frames carry no device number. The count is sent as one
    /// byte; with the default block size it stays below 10.
    /// </summary>
    public override bool ReadRegisters(int id, int index, int count)
    {
      if (index >= 0 && count > 0)
      {
        var frame = new byte[5];
        frame[0] = READ_REG;
        frame[1] = 3;
        frame[2] = (byte)(index >> 8);
        frame[3] = (byte)(index & 0xff);
        frame[4] = (byte)count;
        return SendFrame(frame);
      }
      return false;
    }

    public override bool WriteRegisters(int id, int index, int[] values)
    {
      var count = values.Length;
      if (index >= 0 && count > 0)
      {
        var frame = new byte[(count * 4) + 5];
        var next = 5;

        frame[0] = WRITE_REG;
        // The length byte counts the start register (2 bytes), the count (1) and 4 bytes per
        // value.
        frame[1] = (byte)((count * 4) + 3);
        frame[2] = (byte)((index >> 8) & 0xff);
        frame[3] = (byte)(index & 0xff);
        frame[4] = (byte)(count);
        foreach (var value in values)
        {
          // Each value goes as four bytes, high byte first, so the mask leads. Example: 0x0008FFFF
          // goes as 00 08 FF FF.
          frame[next++] = (byte)(value >> 24);
          frame[next++] = (byte)(value >> 16);
          frame[next++] = (byte)(value >> 8);
          frame[next++] = (byte)(value & 0xff);
        }
        return SendFrame(frame);
      }
      return false;
    }
  }

  // ===========================================================================
  internal class ModbusProtocol : DeviceProtocol
  {
    /// <summary>
    /// Function codes of Modbus RTU: read holding registers, write single register, write multiple
    /// registers and mask write register.
    /// </summary>
    private const byte READ_REGS = 0x03;
    private const byte WRITE_REG = 0x06;
    private const byte WRITE_REGS = 0x10;
    private const byte WRITE_MASK = 0x16;
    // Replies do not carry the register number, so the one of the last read request is kept.
    private int ReadIndex;
    private byte[] Received = new byte[0];

    public ModbusProtocol(string portname, int baudrate = 115200, string format = "8N1") : base(null)
    {
      Connection = new USBConnection(portname, baudrate, format);
    }

    /// <summary>
    /// Appends the CRC of the frame, low byte first, the same CRC as SerialProtocol.
    /// </summary>
    public override bool SendFrame(byte[] data)
    {
      var frame = new byte[data.Length + 2];
      ushort crc = Crc16(data);
      data.CopyTo(frame, 0);
      frame[data.Length] = (byte)(crc & 0xff);
      frame[data.Length + 1] = (byte)(crc >> 8);
      return base.SendFrame(frame);
    }

    /// <summary>
    /// Replies split over several receives are put together. The length follows from the function:
    /// a read reply has its byte count in byte 2, write replies have fixed sizes, and an exception
    /// reply (function with 0x80) is 5 bytes. A CRC over the reply and its CRC gives zero; a bad one
    /// drops what was received.
    /// </summary>
    public override bool ReceiveFrame(byte[] data)
    {
      var buffer = new byte[Received.Length + data.Length];
      Received.CopyTo(buffer, 0);
      data.CopyTo(buffer, Received.Length);
      Received = buffer;
      while (Received.Length >= 5)
      {
        var length = 5;
        // Example: a read reply for 2 registers has byte count 4 and is 9 bytes long: address,
        // function, count, 4 data bytes and 2 CRC bytes.
        if (Received[1] == READ_REGS) length = Received[2] + 5;
        else if (Received[1] == WRITE_REG || Received[1] == WRITE_REGS) length = 8;
        else if (Received[1] == WRITE_MASK) length = 10;
        if (Received.Length < length) break;
        if (Crc16(Received, length) != 0)
        {
          // Everything buffered is dropped, including bytes of any later reply, and parsing starts
          // again with the next receive.
          Received = new byte[0];
          break;
        }
        if (Received[1] == READ_REGS)
        {
          var values = new int[Received[2] / 2];
          for (var i = 0; i < values.Length; i++)
          {
            values[i] = (Received[3 + 2 * i] * 256) + (Received[4 + 2 * i]);
          }
          // The device address from the reply is passed as the id, and ReadIndex of the most
          // recent read request as the first register.
          UpdateRegisters(Received[0], ReadIndex, values);
        }
        // Only the handled reply is removed, and the loop goes on with any reply that follows in
        // the same buffer.
        Received = Received.Skip(length).ToArray();
      }
      return true;
    }

    public override bool ReadRegisters(int id, int index, int count)
    {
      if (index >= 0 && count > 0)
      {
        // Stored before sending, so the reply can be matched to its start register.
        ReadIndex = index;
        return SendFrame(ModbusTcpProtocol.ReadFrame(id, index, count));
      }
      return false;
    }

    /// <summary>
    /// The same request as over TCP, in a frame of its own.
    /// </summary>
    public override bool WriteRegisters(int id, int index, int[] values)
    {
      int count = values.Length;
      if (index >= 0 && count > 0)
      {
        return SendFrame(ModbusTcpProtocol.WriteFrame(id, index, values));
      }
      return false;
    }
  }

  // ===========================================================================
  internal class ModbusTcpProtocol : DeviceProtocol
  {
    private const byte READ_REGS = 0x03;
    private const byte WRITE_REG = 0x06;
    private const byte WRITE_REGS = 0x10;
    private const byte WRITE_MASK = 0x16;
    /// <summary>
    /// Size of the Modbus TCP header that precedes the unit id: transaction id, protocol id and
    /// length, 2 bytes each.
    /// </summary>
    private const int TCP_HEADER = 6;
    // Replies do not carry the register number, so the one of the last read request is kept.
    private int ReadIndex;
    private byte[] Received = new byte[0];

    public ModbusTcpProtocol(string address, int port = 502, int timeout = 2000) : base(null)
    {
      Connection = new TCPConnection(address, port, timeout);
    }

    public override bool SendFrame(byte[] data)
    {
      var length = data.Length;
      var frame = new byte[TCP_HEADER + length];
      // Every request carries transaction id 1 and protocol id 0.
      frame[0] = 0;
      frame[1] = 1;
      frame[2] = 0;
      frame[3] = 0;
      // The length field counts the bytes after the header, including the unit id. Example: a
      // 6-byte read request gives length 6 and a 12-byte frame.
      frame[4] = (byte)((length >> 8) & 0xff);
      frame[5] = (byte)(length & 0xff);
      data.CopyTo(frame, TCP_HEADER);
      return base.SendFrame(frame);
    }

    /// <summary>
    /// Replies split over several receives are put together: each is the header and then as many
    /// bytes as its length field says. Read replies carry the unit id, function 3 and the byte
    /// count, then the registers high byte first.
    /// </summary>
    public override bool ReceiveFrame(byte[] data)
    {
      var buffer = new byte[Received.Length + data.Length];
      Received.CopyTo(buffer, 0);
      data.CopyTo(buffer, Received.Length);
      Received = buffer;
      // At least the header, the unit id and the function code must be there before the length
      // field and the function are read. TCP frames carry no CRC.
      while (Received.Length > TCP_HEADER + 1)
      {
        // Example: a read reply for 2 registers has length field 7 (unit id, function, count and 4
        // data bytes), so 13 bytes in all.
        var length = TCP_HEADER + (Received[4] * 256) + Received[5];
        if (Received.Length < length) break;
        if (Received[TCP_HEADER + 1] == READ_REGS)
        {
          var values = new int[Received[TCP_HEADER + 2] / 2];
          for (var i = 0; i < values.Length; i++)
          {
            values[i] = (Received[TCP_HEADER + 3 + 2 * i] * 256) + (Received[TCP_HEADER + 4 + 2 * i]);
          }
          UpdateRegisters(Received[TCP_HEADER], ReadIndex, values);
        }
        Received = Received.Skip(length).ToArray();
      }
      return true;
    }

    public override bool ReadRegisters(int id, int index, int count)
    {
      if (index >= 0 && count > 0)
      {
        ReadIndex = index;
        return SendFrame(ReadFrame(id, index, count));
      }
      return false;
    }

    internal static byte[] ReadFrame(int id, int index, int count)
    {
      // Example: device 1, register 100, 10 registers gives 01 03 00 64 00 0A.
      var frame = new byte[6];
      frame[0] = (byte)(id & 0xff);
      frame[1] = READ_REGS;
      frame[2] = (byte)((index >> 8) & 0xff);
      frame[3] = (byte)(index & 0xff);
      frame[4] = (byte)((count >> 8) & 0xff);
      frame[5] = (byte)(count & 0xff);
      return frame;
    }

    public override bool WriteRegisters(int id, int index, int[] values)
    {
      int count = values.Length;
      if (index >= 0 && count > 0)
      {
        return SendFrame(WriteFrame(id, index, values));
      }
      return false;
    }

    /// <summary>
    /// Each value packs the mask in its upper and the value in its lower 16 bits. One value with the
    /// full mask goes as write single register, one with a part mask as mask write (the device keeps
    /// the bits outside the mask), several as write multiple registers.
    /// </summary>
    internal static byte[] WriteFrame(int id, int index, int[] values)
    {
      int count = values.Length;
      var mask = (values[0] >> 16) & 0xffff;
      var value = values[0] & 0xffff;
      byte[] frame;
      if (count > 1)
      {
        // Layout: unit id, function 0x10, start register, quantity and a byte count, then each
        // value's low 16 bits, high byte first. Any mask in the upper bits is not sent for
        // multiple writes.
        frame = new byte[7 + (count * 2)];
        frame[1] = WRITE_REGS;
        frame[4] = (byte)((count >> 8) & 0xff);
        frame[5] = (byte)(count & 0xff);
        frame[6] = (byte)(count * 2);
        for (var i = 0; i < count; i++)
        {
          frame[7 + 2 * i] = (byte)((values[i] >> 8) & 0xff);
          frame[8 + 2 * i] = (byte)(values[i] & 0xff);
        }
      }
      else if (mask == 0xffff)
      {
        frame = new byte[6];
        frame[1] = WRITE_REG;
        frame[4] = (byte)(value >> 8);
        frame[5] = (byte)(value & 0xff);
      }
      else
      {
        // Example: setting bit 3 arrives as mask 0x0008 and value 0xFFFF, which gives AND mask
        // 0xFFF7 and OR mask 0x0008.
        var andMask = ~mask & 0xffff;
        var orMask = value & mask;
        frame = new byte[8];
        frame[1] = WRITE_MASK;
        frame[4] = (byte)(andMask >> 8);
        frame[5] = (byte)(andMask & 0xff);
        frame[6] = (byte)(orMask >> 8);
        frame[7] = (byte)(orMask & 0xff);
      }
      // All three layouts share the unit id and start register in bytes 0, 2 and 3, so they are
      // filled once after the branch.
      frame[0] = (byte)(id & 0xff);
      frame[2] = (byte)((index >> 8) & 0xff);
      frame[3] = (byte)(index & 0xff);
      return frame;
    }
  }
}

// -------------------------------------------------------------------------------------
