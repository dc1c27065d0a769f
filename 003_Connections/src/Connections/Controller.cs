using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Connections
{
	/// <summary>
	/// This class implements the protocol and event handling of
	/// the current connection driver.
	/// </summary>
	public class Controller
	{
		// frame sync bytes
		private const Byte SYNC0 = 0x01;		// sync byte 0
		private const Byte SYNC1 = 0x30;		// sync byte 1
		private const Byte DEBUG = 0x80;		// debug version

		// line characters
		private const char ESC = (char)27;			// escape
		private const char EQU = '=';			// equal
		private const char CR  = '\r';		// carriage return
		private const char NL  = '\n';		// new line

		// Referenced by allocators
		private System.Windows.Forms.Control Parent = null;
		private Download Loader = null;

		private Connection Connection = null;
		private Int32 Connections = 0;              // the currently active connections

		private DebugState DbgState = DebugState.Wait;
		private DebugFrame DbgFrame = null;
		private EscapeState EscState = EscapeState.Esc;
		private DebugEvent EscKind = DebugEvent.Empty;
		private String EscIdent = String.Empty;
		private String EscValue = String.Empty;

		private String SerialStream = String.Empty;
		private String WaitString = String.Empty;
		private ManualResetEvent WaitEvent = null;
		private object WaitLock = null;

		// connection parameters
		public String DeviceName = "AL100";         // the name of the device
		public String Interface = "USB1";           // the serial interface name
		public String DataFormat = "8N1";           // the serial data format (e.g. 7O2)
		public String Address = "127.0.0.1";		// the IP address of the device
		public Boolean Ethernet = false;            // true, if ethernet connection preferred over USB

		private Int32 BaudRate = 115200;            // the baudrate of the connection
		public Int32 Timeout = 2000;				// the connection timeout [ms]
		public Int32 Port = 1024;					// IP server port of contoller

		// event handler methods
		public EventHandler StatusChanged = null;
		public DebugEventHandler DebugMessage = null;
		public TraceEventHandler TraceMessage = null;
		public FaultEventHandler ErrorMessage = null;
		public ProgressEventHandler ProgressMessage = null;

		/// <summary>
		/// This constructor instantiates a connection controller.
		/// </summary>
		/// <param name="owner">Reference to the main window.</param>
		public Controller(System.Windows.Forms.Control owner)
		{
			Parent = owner;
			DbgFrame = new DebugFrame();
			WaitLock = new object();
			WaitEvent = new ManualResetEvent(false);

			Loader = new Download(this);
			Loader.ProgressChanged += OnDownloadChange;
			Loader.RunWorkerCompleted += OnDownloadComplete;
		}

		/// <summary>
		/// This method stores the settings in the Windows Registry.
		/// </summary>
		/// <param name="name">The registry sub-key.</param>
		public void SaveToRegistry(String name)
		{
			// Settings are written to the "Current" sub-key below name.
			Persistence.RegSection reg = new Persistence.RegSection(name + "\\Current", false);

			reg.SetString("Controller", DeviceName);
			reg.SetInteger("Baudrate", Baudrate);
			reg.SetString("Interface", Interface);
			reg.SetString("DataFormat", DataFormat);
			reg.SetBool("Ethernet", Ethernet);
			reg.SetInteger("Timeout", Timeout);
			reg.SetString("IPAddress", Address);
			reg.SetInteger("IPPort", Port);

			reg.Close();
		}

		/// <summary>
		/// This method fetches the settings from the Windows Registry.
		/// </summary>
		/// <param name="name">The registry sub-key.</param>
		public void LoadFromRegistry(String name)
		{
			Persistence.RegSection reg = new Persistence.RegSection(name + "\\Current", false);

			DeviceName = reg.GetString("Controller", "AL100");
			Baudrate = reg.GetInteger("Baudrate", 115200);
			Interface = reg.GetString("Interface", "USB1");
			DataFormat = reg.GetString("DataFormat", "8N1");
			Port = reg.GetInteger("IPPort", 1024);
			// The address default here differs from the field's initial value.
			Address = reg.GetString("IPAddress", "192.168.1.1");
			Timeout = reg.GetInteger("Timeout", 2000);
			Ethernet = reg.GetBool("Ethernet", false);

			reg.Close();
		}

		#region Connection methods

		/// <summary>
		/// This method returns the current connect status
		/// </summary>
		public Boolean IsConnected
		{
			get
			{
				// Connections counts nested Connect calls; the interface stays open until each one
				// has a matching Disconnect.
				return (Connections > 0);
			}
		}

		/// <summary>
		/// This methods opens the current attached interface.
		/// </summary>
		/// <returns>TRUE (1) if the connection could be established.</returns>
		public Boolean Connect()
		{
			// Only the first Connect opens the interface. Later calls just add to the count, and a
			// failed open returns false with no exception.
			if (!IsConnected)
			{
				try
				{
					if (Ethernet)
						Connection = new TCPConnection(Address, Port, Timeout);
					else
                        Connection = new USBConnection(Interface, Baudrate, DataFormat);

					if (Connection != null)
                    {
                        // Handlers are attached before Connect so that no data is lost. A failed
                        // attempt leaves this Connection in place with its handlers attached.
                        Connection.DataReceived += OnDataReceived;
                        Connection.ConnectionLost += OnConnectionLost;
					
						if (Connection.Connect())
						{
							Connections = 1;
							DoStatusChanged();
						}
					}
				}
				catch
				{}
			}
			else
				Connections++;

			return IsConnected;
		}

		/// <summary>
		/// This methods closes the current attached interface if all connections
		/// are closed again.
		/// </summary>
		public void Disconnect()
		{
			if (IsConnected)
			{
				Connections--;
				// The interface closes only when the last nested Connect has been balanced.
				if (Connections == 0)
                {
                    try
                    {
						Connection.Disconnect();
						DoStatusChanged();
                    }
                    catch
                    { }
                }
			}
		}

		/// <summary>
		/// This method returns the local address and port number.
		/// </summary>
		public String ConnectStatus
		{
			get
			{
				if (IsConnected)
					return Connection.ConnectStatus;
				else
					return "";
			}
		}

		/// <summary>
		/// This method changes the current connection baudrate.
		/// </summary>
		public Int32 Baudrate
		{
			get
			{
				return BaudRate;
			}
			set
			{
				// A change is passed straight to an existing connection; otherwise it takes effect
				// on the next Connect.
				if (BaudRate != value)
				{
					BaudRate = value;
					if (Connection != null)
					{
						Connection.BaudRate = BaudRate;
						DoStatusChanged();
					}
				}
			}
		}

        #endregion

        #region Protocol evaluation

        // define debug commands
        private enum DebugCommand {
            Sys           = (Byte)'\x80',
            sysReset      = (Byte)'\x81',
            sysVersion    = (Byte)'\x82',

            Read          = (Byte)'\x90',
            getAdc        = (Byte)'\x91',
            getPwm        = (Byte)'\x92',
            getPort       = (Byte)'\x93',
            getDrive      = (Byte)'\x94',
            getTimer      = (Byte)'\x95',
            getCounter    = (Byte)'\x96',
            getTrigger    = (Byte)'\x97',
            getRegister   = (Byte)'\x98',
            getDateTime   = (Byte)'\x99',
            Write         = (Byte)'\xa0',
            setAdc        = (Byte)'\xa1',
            setPwm        = (Byte)'\xa2',
            setPort       = (Byte)'\xa3',
            setDrive      = (Byte)'\xa4',
            setTimer      = (Byte)'\xa5',
            setCounter    = (Byte)'\xa6',
            setTrigger    = (Byte)'\xa7',
            setRegister   = (Byte)'\xa8',
            setDateTime   = (Byte)'\xa9',

            Program       = (Byte)'\xb0',
            getVars       = (Byte)'\xb1',
            getFuncs      = (Byte)'\xb2',
            getTasks      = (Byte)'\xb3',
            getMemory     = (Byte)'\xb4',
            getSymbol     = (Byte)'\xb5',
            getVariable   = (Byte)'\xb6',
            setVariable   = (Byte)'\xb7',
        }

        // define debug parser states
        private enum DebugState {
            Wait = 0,            // wait for sync byte
            Sync,                // sync byte 2
            Code,                // response code
            Length,              // frame length
            Values,              // frame payload
            Checksum,            // CRC16 checksum
        }

        // define escape parser states
        private enum EscapeState {
            Esc   = 0,           // wait for escape
            Code,                // response code
            Ident,               // variable identifier
            Value,               // new line
        }

        // define debug frame handler
        private class DebugFrame {
            public const Int32 MaxSize = 256;

            public Byte[] Frame = null;
            public Int32 Length = 0;        // expected frame length
            public Int32 Size = 0;          // current frame length

            public DebugFrame() {
                Frame = new Byte[MaxSize];
                Empty();
            }
            public void Empty() {
                Length = 0;
                Size = 0;
            }
            public Int32 Add(Byte data) {
                // Bytes past MaxSize are dropped silently, but Size no longer grows, so the Values
                // and Checksum states never see their expected size.
                if (Size < MaxSize)
                    Frame[Size++] = data;

                return Size;
            }

            public DebugCommand Command {
                get {
                    return (DebugCommand)Frame[0];
                }
            }
            public Int32 Index {
                get {
                    // Index is the big-endian 16-bit channel number at bytes 2 and 3. Example:
                    // 0x01, 0x02 gives 1*256+2 = 258.
                    return Frame[2] * 256 + Frame[3];
                }
            }
            public Int32 Count {
                get {
                    // Count is byte 4, the number of values that follow in the payload.
                    return Frame[4];
                }
            }
            /// <summary>
            /// Frames for other commands give an array of Count zeros, and Count comes from byte 4
            /// whatever the command is.
            /// </summary>
            public Int32[] ToArray() {
                Int32[] buffer = new Int32[Count];
                Int32 i = 0;
                switch (Command) {
                    case DebugCommand.getAdc:
                    case DebugCommand.getPwm:
                    case DebugCommand.getRegister:
                        while (i < Count) {
                            // 16-bit values are big-endian, two bytes each from byte 5. Example:
                            // value i=1 is read from bytes 7 and 8.
                            buffer[i] = Frame[5 + 2 * i] * 256 + Frame[6 + 2 * i];
                            i++;
                        }
                        break;
                    case DebugCommand.getPort:
                    case DebugCommand.getDrive:
                    case DebugCommand.getTimer:
                    case DebugCommand.getCounter:
                    case DebugCommand.getTrigger:
                    case DebugCommand.getDateTime:
                        while (i < Count) {
                            // 32-bit values are big-endian, four bytes each from byte 5; a top
                            // byte of 0x80 or more wraps to a negative Int32.
                            buffer[i] = Frame[5 + 4 * i] * 16777216 + Frame[6 + 4 * i] * 65536 + Frame[7 + 4 * i] * 256 + Frame[8 + 4 * i];
                            i++;
                        }
                        break;
                }
                return buffer;
            }
            public DebugEvent Event {
                get {
                    switch (Command) {
                        case DebugCommand.getAdc:
                            return DebugEvent.Adc;
                        case DebugCommand.getPwm:
                            return DebugEvent.Pwm;
                        case DebugCommand.getPort:
                            return DebugEvent.Port;
                        case DebugCommand.getDrive:
                            return DebugEvent.Drive;
                        case DebugCommand.getTimer:
                            return DebugEvent.Timer;
                        case DebugCommand.getTrigger:
                            return DebugEvent.Trigger;
                        case DebugCommand.getCounter:
                            return DebugEvent.Counter;
                        case DebugCommand.getRegister:
                            return DebugEvent.Register;
                        case DebugCommand.getDateTime:
                            return DebugEvent.DateTime;
                        default:
                            return DebugEvent.Confirmed;
                    }
                }
            }
        }

        /// <summary>
        /// This method converts a message string into an ascii byte array.
        /// </summary>
        /// <param name="message">The message string</param>
        /// <returns>Converted byte array.</returns>
        private Byte[] ConvertToAscii(String message)
        {
            // One byte per character: umlauts and ß get the single-byte codes below, and any other
            // character is cut to its low byte.
            Byte[] buffer = new Byte[message.Length];
            Int32 k = 0;
            foreach (char c in message)
            {
                switch (c)
                {
                    case 'ä': buffer[k] = 0x84; break;
                    case 'ö': buffer[k] = 0x94; break;
                    case 'ü': buffer[k] = 0x81; break;
                    case 'Ä': buffer[k] = 0x8e; break;
                    case 'Ö': buffer[k] = 0x99; break;
                    case 'Ü': buffer[k] = 0x9a; break;
                    case 'ß': buffer[k] = 0xe1; break;
                    default: buffer[k] = (Byte)c; break;
                }
                k++;
            }

            return buffer;
        }
        /// <summary>
        /// This method converts an ascii into an ansi string.
        /// </summary>
        /// <param name="buffer">The message buffer</param>
        /// <returns>Converted message string.</returns>
        private String ConvertToAnsi(String buffer)
        {
            String message = String.Empty;
            foreach (char c in buffer)
            {
                switch (c)
                {
                    case (char)0x84: message += "ä"; break;
                    case (char)0x94: message += "ö"; break;
                    case (char)0x81: message += "ü"; break;
                    case (char)0x8e: message += "Ä"; break;
                    case (char)0x99: message += "Ö"; break;
                    case (char)0x9a: message += "Ü"; break;
                    case (char)0xe1: message += "ß"; break;
                    // 0xC3 is dropped from the trace text.
                    case (char)0xc3: break;
                    default: message += c; break;
                }
            }
            return message;
        }

        /// <summary>
        /// This method calulates a CRC16 checksum.
        /// </summary>
        /// <param name="data">Receives a pointer to the buffer.</param>
        /// <param name="length">Receives the byte length of the buffer or -1 if zero terminated.</param>
        /// <returns>Calculated CRC16 checksum.</returns>
        private UInt16 CRC16(Byte[] data, Int32 length = -1)
        {
            // CRC16 with start value 0xFFFF and reversed polynomial 0xA001, one byte at a time
            // with the low bit first.
            UInt16 checksum = 0xFFFF;
            Int32 i = 0;

            // A negative length means the whole array.
            if (length < 0)
                length = data.Length;
            while (i < length)
            {
                checksum ^= data[i++];
                for (Int32 bits = 0; bits < 8; bits++)
                {
                    if ((checksum & 1) == 1)
                        checksum = (UInt16)((checksum >> 1) ^ 0xA001);
                    else
                        checksum = (UInt16)(checksum >> 1);
                }
            }

            return checksum;
        }

        /// <summary>
        /// This method implements the debug protocol of the controller,
        /// see also controller firmware.
        /// </summary>
        /// <param name="buffer">The received buffer.</param>
        /// <returns>Ascii string containing the debug messages.</returns>
        private String DebugProtocol(Byte[] buffer)
        {
            String message = "";
            int ii = 0;
            // Parser state lives in DbgState and DbgFrame between calls, so a frame split across
            // several received buffers is put together in order.
            while (ii < buffer.Length)
            {
                try
                {
                    Byte
                        c = buffer[ii++];
                    switch (DbgState)
                    {
                        case DebugState.Wait:
                            // Every byte outside a frame is trace text; only the first sync byte
                            // starts a frame.
                            if (c != SYNC0)
                                message += (char)c;
                            else
                                DbgState = DebugState.Sync;
                            break;
                        case DebugState.Sync:
                            // A first sync byte not followed by the second one was ordinary text,
                            // so both bytes go back into the message. continue skips nothing here
                            // because the index has already moved on.
                            if (c != SYNC1)
                            {
                                message += (Char)SYNC0;
                                message += (Char)c;
                                DbgState = DebugState.Wait;
                                continue;
                            }
                            DbgFrame.Empty();
                            DbgState = DebugState.Code;
                            break;
                        case DebugState.Code:
                            // Only bytes from Sys upward start a frame; a lower byte after the two
                            // sync bytes drops the frame, and the byte itself is not passed to the
                            // trace text.
                            if ((DebugCommand)c >= DebugCommand.Sys) {
                                DbgFrame.Add(c);
                                // The code byte has already been stored; Length now counts code,
                                // length byte and CRC, and the length byte adds the payload size.
                                DbgFrame.Length = 4;        // header plus CRC16
                                DbgState = DebugState.Length;
                            }
                            else
                                DbgState = DebugState.Wait;
                            break;
                        case DebugState.Length:
                            // Length starts at 4 for the code, length and two CRC bytes; the
                            // payload must keep the total under MaxSize or the frame is dropped
                            // and the parser waits for the next sync. Example: a length byte of 3
                            // gives Length 7, and a length byte of 0 goes on with the CRC.
                            if (DbgFrame.Length + c < DebugFrame.MaxSize) {
                                DbgFrame.Add(c);
                                DbgFrame.Length += c;
                                DbgState = (c > 0) ? DebugState.Values : DebugState.Checksum;
                            }
                            else
                                DbgState = DebugState.Wait;
                            break;
                        case DebugState.Values:
                            // Values runs until the frame holds all but its last two bytes, which
                            // are the CRC16 read in the Checksum state. Example: a length byte of
                            // 3 gives Length 7, so Values ends at size 5 and Checksum at size 7.
                            if (DbgFrame.Add(c) == DbgFrame.Length - 2)
                                DbgState = DebugState.Checksum;
                            break;
                        case DebugState.Checksum:
                            if (DbgFrame.Add(c) == DbgFrame.Length) {
                                // The CRC runs over code, length, payload and the two CRC bytes,
                                // which are sent low byte first, so a frame that arrived intact
                                // yields a remainder of zero.
                                if (CRC16(DbgFrame.Frame, DbgFrame.Length) == 0) {
                                    DebugEvent
                                        kind = DbgFrame.Event;
                                    Int32[]
                                        values = DbgFrame.ToArray();
                                    Int32
                                        index = DbgFrame.Index;
                                    DoDebugMessage(kind, index, values);
                                }
                                DbgState = DebugState.Wait;
                                DbgFrame.Empty();
                            }
                            break;
                    }
                }
                catch
                {
                    message = "";
                    DbgFrame.Empty();
                    DbgState = DebugState.Wait;
                }
            }
            return ConvertToAnsi(message);
        }

        /// <summary>
        /// This method implements the escape protocol of the controller,
        /// see also controller firmware.
        /// </summary>
        /// <param name="message">The received ansi message.</param>
        /// <returns>Ansi characters without escape protocol.</returns>
        private String EscapeProtocol(String message)
        {
            String buffer = String.Empty;
            int ii = 0;
            while (ii < message.Length)
            {
                try
                {
                    int
                        escIndex = message.IndexOf(ESC);
                    char
                        c = message[ii++];

                    switch (EscState)
                    {
                        case EscapeState.Esc:
                            if (escIndex >= 0)
                            {
                                // Text up to the escape goes to the output, then the message is
                                // cut after the escape so that parsing goes on from its first
                                // character.
                                buffer += message.Substring(ii - 1, escIndex - ii + 1);
                                message = message.Remove(0, escIndex + 1);
                                EscState = EscapeState.Code;
                                ii = 0;
                            }
                            else
                            {
                                // No escape is left, so the rest of the message is plain trace
                                // text.
                                buffer += message.Substring(ii - 1);
                                message = "";
                            }
                            break;
                        case EscapeState.Code:
                            if (c >= 'A' && c <= 'D')
                            {
                                // Codes 'A' to 'D' map onto ChannelA to ChannelD in order and
                                // carry no identifier, only a value.
                                EscKind = (DebugEvent)((Int32)DebugEvent.ChannelA + (c - 'A'));
                                EscState = EscapeState.Value;
                                EscValue = string.Empty;
                            }
                            else if (c == 'E')
                            {
                                EscKind = DebugEvent.Expression;
                                EscState = EscapeState.Ident;
                                EscIdent = string.Empty;
                            }
                            else
                            {
                                EscState = EscapeState.Esc;
                                // ESC followed by a new line is dropped with the new line.
                                if (c == NL)
                                {
                                    message = message.Remove(0, ii);
                                    ii = 0;
                                }
                                else
                                {
                                    buffer += ESC;
                                    ii--;
                                }
                            }
                            break;
                        case EscapeState.Ident:
                            if (c == EQU)
                            {
                                EscState = EscapeState.Value;
                                EscValue = String.Empty;
                            }
                            else
                                EscIdent += c;
                            break;
                        case EscapeState.Value:
                            if (c == CR)
                            {
                                DoDebugMessage(EscKind, EscIdent, EscValue);
                                // After CR the parser expects another code character at once, not
                                // plain text, so several values can follow one ESC. State lives in
                                // the fields between calls, so a sequence split across receives
                                // still parses.
                                EscState = EscapeState.Code;
                            }
                            else
                                EscValue += c;
                            break;
                    }
                }
                catch
                {
                    EscState = EscapeState.Esc;
                    buffer = string.Empty;
                    ii = 0;
                }
            }
            return buffer;
        }

        /// <summary>
        /// This event method is called asynchronous if new data was received.
        /// </summary>
        /// <param name="sender">Reference to the connection interface.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDataReceived(object sender, DataReceivedEventArgs e)
        {
            Connection conn = sender as Connection;
            // While a download runs, received data is not parsed. It is only collected for
            // WaitForString, and data arriving when no string is awaited is dropped.
            if (IsDownload)
            {
                lock (WaitLock)
                {
                    if (WaitString != String.Empty)
                    {
                        SerialStream += conn.ReceiveString();
                        // The sequence is searched in everything collected since WaitForString was
                        // called, so it may arrive split across several receives.
                        if (SerialStream.IndexOf(WaitString) >= 0)
                        {
                            WaitString = string.Empty;
                            WaitEvent.Set();
                        }
                    }
                }
            }
            else
            {
                Byte[] buffer = conn.ReceiveBuffer();
                if (buffer != null)
                {
                    // The binary frames are taken out first; the escape sequences are then parsed
                    // in the text that is left.
                    String message = DebugProtocol(buffer);
                    String log = EscapeProtocol(message);
                    if (log != String.Empty)
                        DoTraceMessage(log);
                    buffer = null;
                }
            }
        }

        /// <summary>
        /// This event method is called asynchronous if connection was lost.
        /// </summary>
        /// <param name="sender">Reference to the connection interface.</param>
        /// <param name="e">Event arguments.</param>
        private void OnConnectionLost(object sender, EventArgs e)
        {
            // A lost link clears the whole count at once; later Disconnect calls do nothing.
            Connections = 0;
            DoStatusChanged();
        }

        /// <summary>
        /// This event methods calls the delegates specified.
        /// </summary>
        protected void DoStatusChanged()
        {
            if (StatusChanged != null)
            {
                EventHandler eventx = new EventHandler(StatusChanged);
                EventArgs args = new EventArgs();
                // Every event is posted with BeginInvoke onto the owner's UI thread, because data
                // and download callbacks arrive on other threads. The owner control needs a window
                // handle for this.
                Parent.BeginInvoke(eventx, new Object[] { this, args });
            }
        }
        public void DoDebugMessage(DebugEvent kind, Int32 index, Int32[] values)
        {
            if (DebugMessage != null)
            {
                DebugEventHandler eventx = new DebugEventHandler(DebugMessage);
                DebugEventArgs args = new DebugEventArgs(kind, index, values);
                Parent.BeginInvoke(eventx, new Object[] { this, args });
            }
        }
        protected void DoDebugMessage(DebugEvent kind, String ident, String value)
        {
            if (DebugMessage != null)
            {
                DebugEventHandler eventx = new DebugEventHandler(DebugMessage);
                DebugEventArgs args = new DebugEventArgs(kind, ident, value);
                Parent.BeginInvoke(eventx, new Object[] { this, args });
            }
        }
        protected void DoTraceMessage(String message)
        {
            if (TraceMessage != null)
            {
                TraceEventHandler eventx = new TraceEventHandler(TraceMessage);
                TraceEventArgs args = new TraceEventArgs(message);
                Parent.BeginInvoke(eventx, new Object[] { this, args });
            }
        }
        protected void DoErrorMessage(String error)
        {
            if (ErrorMessage != null)
            {
                FaultEventHandler eventx = new FaultEventHandler(ErrorMessage);
                FaultEventArgs args = new FaultEventArgs(error);
                Parent.BeginInvoke(eventx, new Object[] { this, args });
            }
        }
        protected void DoProgressMessage(Int32 progress)
        {
            if (ProgressMessage != null)
            {
                ProgressEventHandler eventx = new ProgressEventHandler(ProgressMessage);
                ProgressEventArgs args = new ProgressEventArgs(progress);
                Parent.BeginInvoke(eventx, new Object[] { this, args });
            }
        }

        #endregion

        #region Debug interface

        /// <summary>
        /// This method sends a reset pulse through the DTR/RTS serial signals in order
        /// to perform a hardware reset of the controller. Only a serial connection
        /// supports this method.
        /// </summary>
        /// <returns>TRUE if signal was sent.</returns>
        public Boolean HardwareReset()
		{
			// The pulse on line 0 is held for 100 ms and the calling thread is blocked for that
			// time.
			if (IsConnected)
			{
				Connection.LineControl(0, true);
				Thread.Sleep(100);
				Connection.LineControl(0, false);
				return true;
			}

			return false;
		}

        /// <summary>
        /// This method transmits a byte buffer on the current debug interface.
        /// </summary>
        /// <param name="data">Receive a debug frame structure.</param>
		/// <returns>TRUE (1) if frame was sent on debug interface.</returns>
		public Boolean SendData(String data)
		{
			if (IsConnected)
			{
				Byte[] buffer = ConvertToAscii(data);

				Connection.WriteBuffer(buffer);

				return true;
			}

			return false;
		}

        /// <summary>
        /// This method transmits a byte buffer on the current debug interface.
        /// </summary>
        /// <param name="data">Receive a debug frame structure.</param>
		/// <returns>TRUE (1) if frame was sent on debug interface.</returns>
		public Boolean SendData(Byte[] data)
        {
            if (IsConnected)
            {
                Connection.WriteBuffer(data);

                return true;
            }

            return false;
        }

        /// <summary>
        /// This method transmits a debug frame over the debug interface of the controller.
        /// </summary>
        /// <param name="data">Receive the data bytes (start with the code and end with the values).</param>
        /// <returns>TRUE (1) if frame was sent on debug interface, otherwise FALSE (0)</returns>
        public Boolean SendFrame(Byte[] data)
        {
            // Wire frame: two sync bytes, the data, then the CRC16 of the data low byte first.
            // Example: 2 data bytes give a 6-byte frame.
            Byte[]
                buffer = new Byte[data.Length + 4];
            UInt16
            	crc = CRC16(data);

            buffer[0] = SYNC0;
            buffer[1] = SYNC1;
            data.CopyTo(buffer, 2);
            buffer[data.Length + 2] = (Byte)(crc & 0xFF);
            buffer[data.Length + 3] = (Byte)(crc >> 8);

			return SendData(buffer);
        }

        /// <summary>
        /// This method resets the debug protocol of the target controller.
        /// </summary>        
        public void Reset()
        {
            // Connect and Disconnect are paired so the interface is opened only for this reset if
            // nobody holds it, and stays open otherwise.
            if (Connect())
            {
                Byte[]
                    buffer = new Byte[2];

                buffer[0] = (Byte)DebugCommand.sysReset;
                buffer[1] = 0;

                SendFrame(buffer);

                Disconnect();
            }
        }
        /// <summary>
        /// This method fetches the version and date information.
        /// </summary>
        public Boolean GetVersion()
        {
            Byte[] buffer = new Byte[2];

            buffer[0] = (Byte)DebugCommand.sysVersion;
            buffer[1] = 0;

            return SendFrame(buffer);
        }

        //
        // channels
        //

        /// <summary>
        /// This method sends a read adc message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="count">The number of channels.</param>
        /// <returns>TRUE (1) if message was sent.</returns>
        public Boolean ReadAdc(UInt16 index, Byte count)
        {
            if (count > 0)
            {
                Byte[] buffer = new Byte[5];

                buffer[0] = (Byte)DebugCommand.getAdc;
                // The length byte counts the payload after it: two index bytes and one count byte.
                buffer[1] = 3;
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = count;

                return SendFrame(buffer);
            }
            else
                return false;
        }
        /// <summary>
        /// This method sends a read PWM message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="count">The number of channels.</param>
        /// <returns>TRUE (1) if message was sent.</returns>
        public Boolean ReadPwm(UInt16 index, Byte count)
        {
            if (count > 0)
            {
                Byte[] buffer = new Byte[5];

                buffer[0] = (Byte)DebugCommand.getPwm;
                buffer[1] = 3;
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = count;

                return SendFrame(buffer);
            }
            else
                return false;
        }
        /// <summary>
        /// This method sends a write PWM message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="values">The array of values.</param>
        public void WritePwm(UInt16 index, Int32[] values)
        {
            Int32 count = values.Length;
            if (count > 0)
            {
                Byte[] buffer = new Byte[count * 2 + 5];
                // pp is a byte and overflows past 255, so the value count must stay small.
                Byte pp = 5;

                buffer[0] = (Byte)DebugCommand.setPwm;
                // Payload length is index, count and two bytes per value; it is cast to a byte, so
                // more than 126 values wrap it.
                buffer[1] = (Byte)(count * 2 + 3);
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = (Byte)count;

                foreach (Int32 value in values)
                {
                    // Each PWM value is sent as 16-bit big-endian; higher bits are cut off.
                    buffer[pp++] = (Byte)(value >> 8);
                    buffer[pp++] = (Byte)(value & 0xFF);
                }

                SendFrame(buffer);
            }
        }

        /// <summary>
        /// This method sends a read digital port message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="count">The number of channels.</param>
        /// <returns>TRUE (1) if message was sent.</returns>
        public Boolean ReadPort(UInt16 index, Byte count)
        {
            if (count > 0)
            {
                Byte[] buffer = new Byte[5];

                buffer[0] = (Byte)DebugCommand.getPort;
                buffer[1] = 3;
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = count;

                return SendFrame(buffer);
            }
            else
                return false;
        }
        /// <summary>
        /// This method sends a write digital port message to the target.
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="values">The array of values.</param>
        public void WritePort(UInt16 index, Int32[] values)
        {
            Int32 count = values.Length;
            if (count > 0)
            {
                Byte[] buffer = new Byte[count * 4 + 5];
                Byte pp = 5;

                buffer[0] = (Byte)DebugCommand.setPort;
                // Payload length is index, count and four bytes per value; it is cast to a byte,
                // so more than 63 values wrap it.
                buffer[1] = (Byte)(count * 4 + 3);
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = (Byte)count;

                foreach (Int32 value in values)
                {
                    buffer[pp++] = (Byte)(value >> 24);
                    buffer[pp++] = (Byte)(value >> 16);
                    buffer[pp++] = (Byte)(value >> 8);
                    buffer[pp++] = (Byte)(value & 0xFF);
                }

                SendFrame(buffer);
            }
        }

        /// <summary>
        /// This method sends a read drive value message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="count">The number of channels.</param>
        /// <returns>TRUE (1) if message was sent.</returns>
        public Boolean ReadDrive(UInt16 index, Byte count)
        {
            if (count > 0)
            {
                Byte[] buffer = new Byte[5];

                buffer[0] = (Byte)DebugCommand.getDrive;
                buffer[1] = 3;
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = count;

                return SendFrame(buffer);
            }
            else
                return false;
        }
        /// <summary>
        /// This method sends a write drive value message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="values">The array of values.</param>
        public void WriteDrive(UInt16 index, Int32[] values)
        {
            Int32 count = values.Length;
            if (count > 0)
            {
                Byte[] buffer = new Byte[count * 4 + 5];
                Byte pp = 5;

                buffer[0] = (Byte)DebugCommand.setDrive;
                buffer[1] = (Byte)(count * 4 + 3);
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = (Byte)count;

                foreach (Int32 value in values)
                {
                    buffer[pp++] = (Byte)(value >> 24);
                    buffer[pp++] = (Byte)(value >> 16);
                    buffer[pp++] = (Byte)(value >> 8);
                    buffer[pp++] = (Byte)(value & 0xFF);
                }

                SendFrame(buffer);
            }
        }

        /// <summary>
        /// This method sends a read time value message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="count">The number of channels.</param>
        /// <returns>TRUE (1) if message was sent.</returns>
        public Boolean ReadTimer(UInt16 index, Byte count)
        {
            if (count > 0)
            {
                Byte[] buffer = new Byte[5];

                buffer[0] = (Byte)DebugCommand.getTimer;
                buffer[1] = 3;
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = count;

                return SendFrame(buffer);
            }
            else
                return false;
        }
        /// <summary>
        /// This method sends a write time value message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="values">The array of values.</param>
        public void WriteTimer(UInt16 index, Int32[] values)
        {
            Int32 count = values.Length;
            if (count > 0)
            {
                Byte[] buffer = new Byte[count * 4 + 5];
                Byte pp = 5;

                buffer[0] = (Byte)DebugCommand.setTimer;
                buffer[1] = (Byte)(count * 4 + 3);
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = (Byte)count;

                foreach (Int32 value in values)
                {
                    buffer[pp++] = (Byte)(value >> 24);
                    buffer[pp++] = (Byte)(value >> 16);
                    buffer[pp++] = (Byte)(value >> 8);
                    buffer[pp++] = (Byte)(value & 0xFF);
                }

                SendFrame(buffer);
            }
        }

        /// <summary>
        /// This method sends a read trigger value message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="count">The number of channels.</param>
        /// <returns>TRUE (1) if message was sent.</returns>
        public Boolean ReadTrigger(UInt16 index, Byte count)
        {
            if (count > 0)
            {
                Byte[] buffer = new Byte[5];

                buffer[0] = (Byte)DebugCommand.getTrigger;
                buffer[1] = 3;
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = count;

                return SendFrame(buffer);
            }
            else
                return false;
        }
        /// <summary>
        /// This method sends a write trigger value message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="values">The array of values.</param>
        public void WriteTrigger(UInt16 index, Int32[] values)
        {
            Int32 count = values.Length;
            if (count > 0)
            {
                Byte[] buffer = new Byte[count * 4 + 5];
                Byte pp = 5;

                buffer[0] = (Byte)DebugCommand.setTrigger;
                buffer[1] = (Byte)(count * 4 + 3);
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = (Byte)count;

                foreach (Int32 value in values)
                {
                    buffer[pp++] = (Byte)(value >> 24);
                    buffer[pp++] = (Byte)(value >> 16);
                    buffer[pp++] = (Byte)(value >> 8);
                    buffer[pp++] = (Byte)(value & 0xFF);
                }

                SendFrame(buffer);
            }
        }

        /// <summary>
        /// This method sends a read count value message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="count">The number of channels.</param>
        /// <returns>TRUE (1) if message was sent.</returns>
        public Boolean ReadCounter(UInt16 index, Byte count)
        {
            if (count > 0)
            {
                Byte[] buffer = new Byte[5];

                buffer[0] = (Byte)DebugCommand.getCounter;
                buffer[1] = 3;
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = count;

                return SendFrame(buffer);
            }
            else
                return false;
        }
        /// <summary>
        /// This method sends a write counter value message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="values">The array of values.</param>
        public void WriteCounter(UInt16 index, Int32[] values)
        {
            Int32 count = values.Length;
            if (count > 0)
            {
                Byte[] buffer = new Byte[count * 4 + 5];
                Byte pp = 5;

                buffer[0] = (Byte)DebugCommand.setCounter;
                buffer[1] = (Byte)(count * 4 + 3);
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = (Byte)count;

                foreach (Int32 value in values)
                {
                    buffer[pp++] = (Byte)(value >> 24);
                    buffer[pp++] = (Byte)(value >> 16);
                    buffer[pp++] = (Byte)(value >> 8);
                    buffer[pp++] = (Byte)(value & 0xFF);
                }

                SendFrame(buffer);
            }
        }

        /// <summary>
        /// This method sends a read register value message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="count">The number of channels.</param>
        /// <returns>TRUE (1) if message was sent.</returns>
        public Boolean ReadRegister(UInt16 index, Byte count)
        {
            if (count > 0)
            {
                Byte[] buffer = new Byte[5];

                buffer[0] = (Byte)DebugCommand.getRegister;
                buffer[1] = 3;
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = count;

                return SendFrame(buffer);
            }
            else
                return false;
        }
        /// <summary>
        /// This method sends a write register value message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="values">The array of values.</param>
        public void WriteRegister(UInt16 index, Int32[] values)
        {
            Int32 count = values.Length;
            if (count > 0)
            {
                Byte[] buffer = new Byte[count * 4 + 5];
                Byte pp = 5;

                buffer[0] = (Byte)DebugCommand.setRegister;
                buffer[1] = (Byte)(count * 4 + 3);
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = (Byte)count;

                foreach (Int32 value in values)
                {
                    buffer[pp++] = (Byte)(value >> 24);
                    buffer[pp++] = (Byte)(value >> 16);
                    buffer[pp++] = (Byte)(value >> 8);
                    buffer[pp++] = (Byte)(value & 0xFF);
                }

                SendFrame(buffer);
            }
        }

        /// <summary>
        /// This method sends a read datetime value message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="count">The number of channels.</param>
        /// <returns>TRUE (1) if message was sent.</returns>
        public Boolean ReadDateTime(UInt16 index, Byte count)
        {
            if (count > 0)
            {
                Byte[] buffer = new Byte[5];

                buffer[0] = (Byte)DebugCommand.getDateTime;
                buffer[1] = 3;
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = count;

                return SendFrame(buffer);
            }
            else
                return false;
        }
        /// <summary>
        /// This method sends a write datetime value message to the target. 
        /// </summary>
        /// <param name="index">The first channel index.</param>
        /// <param name="values">The array of values.</param>
        public void WriteDateTime(UInt16 index, Int32[] values)
        {
            Int32 count = values.Length;
            if (count > 0)
            {
                Byte[] buffer = new Byte[count * 4 + 5];
                Byte pp = 5;

                buffer[0] = (Byte)DebugCommand.setDateTime;
                buffer[1] = (Byte)(count * 4 + 3);
                buffer[2] = (Byte)(index >> 8);
                buffer[3] = (Byte)(index & 0xFF);
                buffer[4] = (Byte)count;

                foreach (Int32 value in values)
                {
                    buffer[pp++] = (Byte)(value >> 24);
                    buffer[pp++] = (Byte)(value >> 16);
                    buffer[pp++] = (Byte)(value >> 8);
                    buffer[pp++] = (Byte)(value & 0xFF);
                }

                SendFrame(buffer);
            }
        }
        #endregion

        #region Download methods

        /// <summary>
        /// This method waits for a character sequence in the serial input stream.
        /// </summary>
        /// <param name="sequence">The character sequence the routine waits for.</param>
        /// <param name="timeout">The wait timeout in [ms].</param>
        /// <returns>TRUE if character sequence was received.</returns>
        public Boolean WaitForString(String sequence, Int32 timeout)
        {
            // The stream is cleared and the event reset under the same lock the receive handler
            // takes, so a match can never be signalled for an earlier sequence.
            lock (WaitLock) {
                SerialStream = string.Empty;
                WaitString = sequence;
                WaitEvent.Reset();
            }

            // Text that arrived before this call is not seen, since the stream was just cleared.
            return WaitEvent.WaitOne(timeout);
        }

        /// <summary>
        /// This methods reads the current download state.
        /// </summary>
        /// <returns>TRUE (1) if a download is pending.</returns>
        public Boolean IsDownload
        {
            get
            {
                return Loader.IsBusy;
            }
        }

        /// <summary>
        /// This methods opens the current attached interface and starts the download of a file.
        /// </summary>
        /// <param name="filename">The path and name of the file</param>
        public void DownloadFile(String filename)
        {
            // The connection stays counted until OnDownloadComplete calls Disconnect, even if the
            // download fails.
            if (Connect())
            {
                Loader.FileName = filename;
                Loader.Start();
            }
        }

        /// <summary>
        /// This method aborts the download and/or clears the progress and error message handlers.
        /// </summary>
        public void DownloadCancel()
        {
            if (IsDownload)
                Loader.Cancel();

            // The progress and error handlers are cleared even when no download is running, so
            // callers must set them again for the next download.
            ProgressMessage = null;
            ErrorMessage = null;
        }

        /// <summary>
        /// This method updates the download progress.
        /// </summary>
        /// <param name="sender">The background worker thread.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDownloadChange(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            DoProgressMessage(e.ProgressPercentage);
        }

        /// <summary>
        /// This method reports the download result and closes the connection.
        /// </summary>
        /// <param name="sender">The background worker thread.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDownloadComplete(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // An empty Error string means success and is reported as 100 percent.
            if (Loader.Error == "")
                DoProgressMessage(100);
            else
                DoErrorMessage(Loader.Error);

            Disconnect();
        }

        #endregion
    }
}
