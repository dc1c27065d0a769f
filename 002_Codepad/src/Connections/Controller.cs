/*
 * Connects to a controller over TCP or USB, sends it CRC-checked command frames and decodes what
 * it sends back. Incoming bytes first pass through a binary frame parser that pulls out debug
 * frames, then through an escape-sequence parser that pulls out channel and expression values;
 * whatever text is left is raised as trace output. Both parsers keep their state in fields, so a
 * frame or sequence split across several receive events is still put back together. Connect and
 * Disconnect keep a reference count, so nested callers share one link. Every notification is
 * posted to the owner control's thread with BeginInvoke.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;

namespace Connections
{
	/// <summary>
	/// A single Connection object at a time is held in Connection, and its use is counted in
	/// Connections. Download runs on a BackgroundWorker-style Loader; while it is busy, received
	/// data is matched against a wait string instead of being parsed.
	/// </summary>
	public class Controller
	{
		/// <summary>
		/// When true, Connect builds a TCPConnection from Address, Port and Timeout; otherwise it
		/// builds a USBConnection from Interface, Baudrate and DataFormat.
		/// </summary>
		public bool Ethernet = false;
		public string DeviceName = "AL100";
		public string Interface = "USB1";
		public string DataFormat = "8N1";
		public string Address = "127.0.0.1";
		/// <summary>
		/// Backing field of the Baudrate property; set it through the property so an open
		/// connection is updated too.
		/// </summary>
		private int BaudRate = 115200;
		/// <summary>
		/// Only passed to TCPConnection; the USB path does not use it.
		/// </summary>
		public int Timeout = 2000;
		public int Port = 1024;
		
		// Constructor
		public Controller(Control owner)
		{
			// Parent must be a live control, because every Do... notifier calls
			// Parent.BeginInvoke.
			Parent = owner;
			DbgFrame = new DebugFrame();
			WaitLock = new object();
			WaitEvent = new ManualResetEvent(false);
			// Loader's progress and completion events are routed to OnDownloadChange and
			// OnDownloadComplete, which forward them as ProgressMessage or ErrorMessage and close
			// the download's connection.
			Loader = new Download(this);
			Loader.ProgressChanged += new ProgressChangedEventHandler(OnDownloadChange);
			Loader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnDownloadComplete);
		}
		
		/// <summary>
		/// Writes the current settings under the "Current" subkey of name; LoadFromRegistry reads
		/// the same value names back.
		/// </summary>
		public void SaveToRegistry(string name)
		{
			var reg = new Codepad.RegSection(name + @"\Current", false);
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
		/// Baudrate is assigned through its property, so if a Connection already exists the new
		/// rate is pushed to it and StatusChanged is raised. Each default in the second argument is
		/// used when its value is absent.
		/// </summary>
		public void LoadFromRegistry(string name)
		{
			var reg = new Codepad.RegSection(name + @"\Current", false);
            DeviceName = reg.GetString("Controller", "AL100");
            Baudrate = reg.GetInteger("Baudrate", 115200);
            Interface = reg.GetString("Interface", "USB1");
            DataFormat = reg.GetString("DataFormat", "8N1");
            Port = reg.GetInteger("IPPort", 1024);
            Address = reg.GetString("IPAddress", "192.168.1.1");
            Timeout = reg.GetInteger("Timeout", 2000);
            Ethernet = reg.GetBool("Ethernet", false);
            reg.Close();
		}

		/// <summary>
		/// True while at least one Connect call is not yet balanced by Disconnect and the link has
		/// not been reported lost.
		/// </summary>
		public bool IsConnected {
			get {
				return (Connections > 0);
			}
		}
		
		/// <summary>
		/// The first call creates a new connection, hooks its events and opens it; Connections
		/// becomes 1 only if Connection.Connect returns true. Later calls just add to the count.
		/// Any exception is swallowed, so a failed open simply returns false.
		/// </summary>
		public bool Connect()
		{
			if(!IsConnected) {
				try {
					if(Ethernet) {
						Connection = new TCPConnection(Address, Port, Timeout);
					} else {
						Connection = new USBConnection(Interface, Baudrate, DataFormat);
					}
					if(Connection != null) {
						Connection.DataReceived += new DataReceivedEventHandler(OnDataReceived);
						Connection.ConnectionLost += new EventHandler(OnConnectionLost);
						if(Connection.Connect()) {
							Connections = 1;
							DoStatusChanged();
						}
					}
				} catch {}
			} else {
				// Each extra Connect needs a matching Disconnect before the link is closed.
				Connections++;
			}
			return IsConnected;
		}
		
		/// <summary>
		/// Decrements the count and only closes the link when it reaches zero. Example: Connect,
		/// Connect, Disconnect leaves the link open with a count of 1.
		/// </summary>
		public void Disconnect()
		{
			if(IsConnected) {
				Connections--;
				if(Connections == 0) {
					try {
						Connection.Disconnect();
						DoStatusChanged();
					} catch {}
				}
			}
		}
			
		/// <summary>
		/// Returns the connection's own status text, or an empty string when not connected.
		/// </summary>
		public string ConnectStatus {
			get	{
				if(IsConnected) {
					return Connection.ConnectStatus;
				}
				return "";
			}
		}
		
		/// <summary>
		/// Setting the same value does nothing; a changed value is passed to any existing
		/// Connection, even a closed one, and raises StatusChanged.
		/// </summary>
		public int Baudrate {
			get {
				return BaudRate;
			}
			set {
				if(BaudRate != value) {
					BaudRate = value;
					if(this.Connection != null) {
						this.Connection.BaudRate = BaudRate;
						DoStatusChanged();
					}
				}
			}
		}
		
		/// <summary>
		/// Produces one byte per character: seven German letters get fixed single-byte codes, every
		/// other character is cut to its low eight bits. SendData(string) relies on this.
		/// </summary>
		private byte[] ConvertToAscii(string message)
		{
			byte[] buffer = new byte[message.Length];
			int index = 0;
			foreach(char chr in message) {
				switch(chr) {
					case 'ä': buffer[index] = 0x84; break;
					case 'ö': buffer[index] = 0x94; break;
					case 'ü': buffer[index] = 0x81; break;
					case 'Ä': buffer[index] = 0x8e; break;
					case 'Ö': buffer[index] = 0x99; break;
					case 'Ü': buffer[index] = 0x9a; break;
					case 'ß': buffer[index] = 0xe1; break;
					default: buffer[index] = (byte)chr; break;
				}
				index++;
			}
			return buffer;
		}
		
		/// <summary>
		/// Reverses the mapping used by ConvertToAscii for text read as one char per byte, and
		/// drops every 'Ã' character.
		/// </summary>
		private string ConvertToAnsi(string buffer)
		{
			string message = String.Empty;
			foreach(char chr in buffer) {
				switch(chr) {
					case 'Ã': continue;
					case '\x0084': message += "ä"; break;
					case '\x0094': message += "ö"; break;
					case '\x0081': message += "ü"; break;
					case '\x008e': message += "Ä"; break;
					case '\x0099': message += "Ö"; break;
					case '\x009a': message += "Ü"; break;
					case '\x00e1': message += "ß"; break;
					default: message += chr.ToString(); break;
				}
			}
			return message;
		}
		
		/// <summary>
		/// Bitwise reflected CRC-16 with start value 0xFFFF. Because the sender appends it low byte
		/// first, running it over a frame that includes its own CRC yields 0, which is how
		/// DebugProtocol checks received frames. A negative length means the whole array.
		/// </summary>
		private UInt16 CRC16(byte[] data, int length = -1)
		{
			UInt16 crc = 0xffff;
			int index = 0;
			
			if(length < 0)	length = data.Length;
			while(index < length) {
				crc ^= data[index++];
				for(int n = 0; n < 8; n++) {
					if((crc & 0x0001) == 0x0001) {
						crc = (UInt16)((crc >> 1) ^ 0xa001);
					} else {
						crc >>= 1;
					}
				}
			}
			return crc;
		}
		
		/// <summary>
		/// States of the binary frame parser; the current one is held in DbgState between calls.
		/// </summary>
		private enum DebugState { Wait = 0, Sync, Code, Length, Values, Checksum };
		
		/// <summary>
		/// Splits a received buffer into plain text and binary debug frames. A frame starts with
		/// SYNC0 then SYNC1; the sync bytes are not stored, and the frame buffer holds code, length
		/// byte, payload and two CRC bytes. A valid frame raises DebugMessage; every other byte is
		/// returned as text.
		/// </summary>
		private string DebugProtocol(byte[] buffer)
		{
			string message = "";

			int index = 0;
			// DbgState and DbgFrame are fields, so a frame cut across two receive events continues
			// where it left off.
			while(index < buffer.Length) {
				try {
					byte data = buffer[index++];
					switch(DbgState) {
						case DebugState.Wait:
							// Bytes outside a frame are kept as text, one char per byte.
							if(data == SYNC0) {
								DbgState = DebugState.Sync;
							} else {
								message += ((char)data).ToString();
							}
							break;
					
						case DebugState.Sync:
							// A SYNC0 not followed by SYNC1 was ordinary text, so both bytes are
							// put back into the message.
							if(data == SYNC1) {
								DbgFrame.Empty();
								DbgState = DebugState.Code;
							} else {
								message += ((char)SYNC0).ToString();
								message += ((char)data).ToString();
								DbgState = DebugState.Wait;
							}
							break;
						
						case DebugState.Code:
							// Code bytes below DEBUG are not accepted; that byte is discarded and
							// the parser waits for the next sync.
							if(data >= DEBUG) {
								DbgFrame.Add(data);
								DbgFrame.Length = 4; // minimum length
								DbgState = DebugState.Length;
							} else {
								DbgState = DebugState.Wait;
							}
							break;

						case DebugState.Length:
							// DbgFrame.Length counts the code byte, the length byte and two CRC
							// bytes (4) plus the payload. A length byte above 251 would overflow
							// the 256-byte buffer, so it drops back to Wait. Example: length byte
							// 3 gives a 7-byte frame, and length byte 0 goes on with the CRC.
							if(DbgFrame.Length + data < DebugFrame.MaxSize) {
								DbgFrame.Add(data);
								DbgFrame.Length += data;
								DbgState = (data > 0) ? DebugState.Values : DebugState.Checksum;
							} else {
								DbgState = DebugState.Wait;
							}
							break;
						
						case DebugState.Values:
							// Add returns the new byte count; at Length-2 only the two CRC bytes
							// remain.
							if(DbgFrame.Add(data) == DbgFrame.Length-2) {
								DbgState = DebugState.Checksum;
							}
							break;

						case DebugState.Checksum:
							if(DbgFrame.Add(data) == DbgFrame.Length) {
								// A frame that fails the CRC is dropped silently and the parser
								// resets.
								if(CRC16(DbgFrame.Frame, DbgFrame.Length) == 0) {
									DebugEvent kind = DbgFrame.Event;
									int[] erg = DbgFrame.ToArray();
									int frameIndex = DbgFrame.Index;
									DoDebugMessage(kind, frameIndex, erg);
								}
								DbgState = DebugState.Wait;
								DbgFrame.Empty();
							}
							break;
					}
				}
				catch {
					// Any exception throws away the text gathered so far in this call and resets
					// the frame parser.
					message = "";
					DbgFrame.Empty();
					DbgState = DebugState.Wait;
				}
			}
			// Text goes through ConvertToAnsi before EscapeProtocol sees it.
			return ConvertToAnsi(message);

		}
		
		/// <summary>
		/// States of the escape-sequence parser, kept in EscState with the partial kind, identifier
		/// and value between calls.
		/// </summary>
		private enum EscapeState { Esc = 0, Code, Ident, Value };
		private EscapeState EscState = EscapeState.Esc;
		private DebugEvent EscKind;
		private string EscIdent = string.Empty;
		private string EscValue = string.Empty;
		
		/// <summary>
		/// Removes escape sequences from text and returns what remains as trace. ESC followed by A
		/// to D starts a channel value ended by CR; ESC E starts an identifier ended by '=' and
		/// then a value ended by CR. After a value the parser stays in Code, so another code letter
		/// can follow without a new ESC. ESC followed by a newline ends the sequence and swallows
		/// the newline. Example: "x\x1BZy" returns "x\x1BZy", because Z is no code and ESC is put
		/// back.
		/// </summary>
		private string EscapeProtocol(string message)
		{
			string trace = string.Empty;
			int index = 0;
			
			while(index < message.Length) {
				try {
					// Recomputed each pass because message is shortened in place, which also
					// resets index.
					int mark = message.IndexOf(ESC);
					char chr = message[index++];
					switch(EscState) {
						case EscapeState.Esc:
							if(mark >= 0) {
								// Copies the text from the current character up to the ESC, not
								// including it, then cuts message just past the ESC.
								trace += message.Substring(index-1, mark-index+1);
								message = message.Remove(0, mark+1);
								EscState = EscapeState.Code;
								index = 0;
							} else {
								trace += message.Substring(index-1);
								message = "";
							}
							break;

						case EscapeState.Code:
							if(chr >= 'A' && chr <= 'D') {
								// Codes A to D map onto ChannelA to ChannelD, so those members
								// must stay consecutive and in this order.
								EscKind = DebugEvent.ChannelA + (chr-'A');
								EscState = EscapeState.Value;
								EscValue = string.Empty;
							} else if(chr == 'E') {
								EscKind = DebugEvent.Expression;
								EscState = EscapeState.Ident;
								EscIdent = string.Empty;
							} else {
								EscState = EscapeState.Esc;
								// Drops everything read so far, the newline included, and restarts
								// scanning at the new start.
								if(chr == NL) {
									message = message.Remove(0, index);
									index = 0;
								} else {
									// Puts the ESC back into the trace and steps back so this
									// character is read again as text in Esc state.
									trace += ESC;
									index--;
								}
							}
							break;

						case EscapeState.Ident:
							if(chr == EQU) {
								EscState = EscapeState.Value;
								EscValue = string.Empty;
							} else {
								EscIdent += chr.ToString();
							}
							break;

						case EscapeState.Value:
							if(chr == CR) {
								DoDebugMessage(EscKind, EscIdent, EscValue);
								// Returns to Code, not Esc, so values can follow one another
								// directly.
								EscState = EscapeState.Code;
							} else {
								EscValue += chr.ToString();
							}
							break;
					}
				}
				catch {
					// On error the trace gathered so far is discarded and scanning starts over
					// from index 0 in Esc state.
					EscState = EscapeState.Esc;
					trace = string.Empty;
					index = 0;
				}
			}
			return trace;
		}

		/// <summary>
		/// While a download is running, received text only feeds WaitForString; otherwise the bytes
		/// go through DebugProtocol, then EscapeProtocol, and any leftover text is raised as
		/// TraceMessage.
		/// </summary>
		private void OnDataReceived(object sender, DataReceivedEventArgs e)
		{
			
			Connection connect = (sender as Connection);
			
			if(IsDownload) {
				
				lock(WaitLock) {
					// With no wait string set, nothing is read during a download, so the data
					// stays with the connection.
					if(WaitString != String.Empty) {
						SerialStream += connect.ReceiveString();
						if(SerialStream.IndexOf(WaitString) >= 0) {
							SerialStream = String.Empty;
							WaitString = String.Empty;
							WaitEvent.Set();
						}
					}
				}
				
			} else {
				
				// A null buffer is skipped.
				byte[] bytes = connect.ReceiveBuffer();
				if(bytes != null) {
					string erg = DebugProtocol(bytes);
					string trace = EscapeProtocol(erg);
					if(trace != string.Empty) {
						DoTraceMessage(trace);
					}
				}
				
			}
			
		}
		
		/// <summary>
		/// Drops the whole reference count at once, whatever number of Connect calls are still
		/// open.
		/// </summary>
		private void OnConnectionLost(object sender, EventArgs e)
		{
			Connections = 0;
			DoStatusChanged();
		}
		
		/// <summary>
		/// Shared with WaitForString; all four are used under WaitLock or are set once in the
		/// constructor.
		/// </summary>
		private string SerialStream = string.Empty;
		private string WaitString = string.Empty;
		private ManualResetEvent WaitEvent;
		private object WaitLock;
		
		private const byte SYNC0 = 0x01;
		private const byte SYNC1 = 0x30;
		private const byte DEBUG = 0x80;
		private const char ESC = '\x1B';
		private const char EQU = '=';
		private const char CR = '\r';
		private const char NL = '\n';
		
		private Control Parent = null;
		private Download Loader = null;

		private Connection Connection = null;
		/// <summary>
		/// Reference count of open Connect calls; IsConnected is derived from it.
		/// </summary>
		private int Connections = 0;
		
		/// <summary>
		/// Command codes sent in the first byte of a frame; each group counts up from its base
		/// value, so getAdc is Read plus 1.
		/// </summary>
		private enum DebugCommand {
			Sys = 0x80, sysReset, sysVersion,			
			Read = 0x90, getAdc, getPwm, getPort, getDrive, getTimer, getCounter, getTrigger, getRegister, getDateTime,
			Write = 0xa0, setAdc, setPwm, setPort, setDrive, setTimer, setCounter, setTrigger, setRegister, setDateTime,
			Program = 0xb0, getVars, getFuncs, getTasks, getMemory, getSymbol, getVariable, setVariable
		};

		/// <summary>
		/// Reusable buffer for one received frame; after the two sync bytes it holds code, length
		/// byte, index high and low, value count, values, and CRC.
		/// </summary>
		private class DebugFrame {
			public const int MaxSize = 256;
			public byte[] Frame;
			/// <summary>
			/// Length is the expected total size set by DebugProtocol; Size is the number of bytes
			/// stored so far.
			/// </summary>
			public int Length;
			public int Size;
			
			public DebugFrame() {
				Frame = new byte[MaxSize];
				Empty();
			}
			
			public void Empty() {
				Length = 0;
				Size = 0;
			}
			
			/// <summary>
			/// Bytes beyond MaxSize are ignored, but the count is still returned.
			/// </summary>
			public int Add(byte data) {
				if(Size < MaxSize) {
					Frame[Size++] = data;
				}
				return Size;
			}
			
			public DebugCommand Command => (DebugCommand)Frame[0];
			
			/// <summary>
			/// Index is read big-endian from payload bytes 2 and 3.
			/// </summary>
			public int Index => (Frame[2] * 256) + Frame[3];
			
			public int Count => Frame[4];
			
			/// <summary>
			/// Decodes Count big-endian values after the header: two bytes each for ADC, PWM and
			/// register replies, four bytes each for the others listed. Any other command gives an
			/// array of Count zeros.
			/// </summary>
			public int[] ToArray()
			{
				int[] erg = new int[Count];
				int n = 0;
				switch(Command) {
					case DebugCommand.getAdc:
					case DebugCommand.getPwm:
					case DebugCommand.getRegister:
						for(; n < Count; n++) erg[n] = (Frame[5 + (n*2)] << 8) | Frame[6 + (n*2)];
						break;

					case DebugCommand.getPort:
					case DebugCommand.getDrive:
					case DebugCommand.getTimer:
					case DebugCommand.getCounter:
					case DebugCommand.getTrigger:
					case DebugCommand.getDateTime:
						for(; n < Count; n++) erg[n] = (Frame[5 + (n*4)] << 24) | (Frame[6 + (n*4)] << 16) | (Frame[7 + (n*4)] << 8) | Frame[8 + (n*4)];
						break;
				}
				return erg;
			}
			
			/// <summary>
			/// Any command without its own case, such as a write acknowledgement, is reported as
			/// Confirmed.
			/// </summary>
			public DebugEvent Event {
				get {
					switch(Command) {
						case DebugCommand.getAdc: return DebugEvent.Adc;
						case DebugCommand.getPwm: return DebugEvent.Pwm;
						case DebugCommand.getPort: return DebugEvent.Port;
						case DebugCommand.getDrive: return DebugEvent.Drive;
						case DebugCommand.getTimer: return DebugEvent.Timer;
						case DebugCommand.getTrigger: return DebugEvent.Trigger;
						case DebugCommand.getCounter: return DebugEvent.Counter;
						case DebugCommand.getRegister: return DebugEvent.Register;
						case DebugCommand.getDateTime: return DebugEvent.DateTime;
						default: return DebugEvent.Confirmed;
					}
				}
			}
		}
		
		private DebugState DbgState = DebugState.Wait;
		private DebugFrame DbgFrame;
		
		/// <summary>
		/// Public delegate fields rather than events; a subscriber assigns or combines a handler
		/// directly, and null means nobody is notified.
		/// </summary>
		public EventHandler StatusChanged = null;
		
		public DebugEventHandler DebugMessage = null;
		
		public TraceEventHandler TraceMessage = null;
		
		public FaultEventHandler ErrorMessage = null;
		
		public ProgressEventHandler ProgressMessage = null;
		
		/// <summary>
		/// BeginInvoke queues the call on Parent's thread and returns without waiting, so handlers
		/// run later on that thread.
		/// </summary>
		protected void DoStatusChanged()
		{
			if(StatusChanged != null) {
				EventHandler status = this.StatusChanged.Invoke;
				EventArgs args = new EventArgs();
				this.Parent.BeginInvoke(status, this, args);
			}
		}
		
		/// <summary>
		/// Reports a decoded binary frame: its kind, start index and values.
		/// </summary>
		public void DoDebugMessage(DebugEvent kind, int index, int[] values)
		{
			if(DebugMessage != null) {
				DebugEventHandler debug = this.DebugMessage.Invoke;
				DebugEventArgs args = new DebugEventArgs(kind, index, values);
				this.Parent.BeginInvoke(debug, this, args);
			}
		}
		
		/// <summary>
		/// Reports an escape-sequence value with its identifier, which is empty for channels A to
		/// D.
		/// </summary>
		protected void DoDebugMessage(DebugEvent kind, string ident, string value)
		{
			if(DebugMessage != null) {
				DebugEventHandler debug = this.DebugMessage.Invoke;
				DebugEventArgs args = new DebugEventArgs(kind, ident, value);
				this.Parent.BeginInvoke(debug, this, args);
			}
		}
		
		protected void DoTraceMessage(string message)
		{
			if(TraceMessage != null) {
				TraceEventHandler trace = this.TraceMessage.Invoke;
				TraceEventArgs args = new TraceEventArgs(message);
				this.Parent.BeginInvoke(trace, this, args);
			}
		}
		
		protected void DoErrorMessage(string error)
		{
			if(ErrorMessage != null) {
				FaultEventHandler fault = this.ErrorMessage.Invoke;
				FaultEventArgs args = new FaultEventArgs(error);
				this.Parent.BeginInvoke(fault, this, args);
			}
		}
		
		protected void DoProgressMessage(int progress)
		{
			if(ProgressMessage != null) {
				ProgressEventHandler progressEvt = this.ProgressMessage.Invoke;
				ProgressEventArgs args = new ProgressEventArgs(progress);
				this.Parent.BeginInvoke(progressEvt, this, args);
			}
		}
		
		/// <summary>
		/// Calls LineControl(0, true), waits 100 ms, then calls LineControl(0, false) on the open
		/// connection; returns false without doing anything when not connected.
		/// </summary>
		public bool HardwareReset()
		{
			if(IsConnected) {
				this.Connection.LineControl(0, true);
				Thread.Sleep(100);
				this.Connection.LineControl(0, false);
				return true;
			}
			return false;
		}
				
		/// <summary>
		/// The string is converted with ConvertToAscii, one byte per character, and written
		/// unframed.
		/// </summary>
		public bool SendData(string data)
		{
			if(IsConnected) {
				byte[] buffer = ConvertToAscii(data);
				this.Connection.WriteBuffer(buffer);
				return true;
			} else {
				return false;
			}
		}
		
		public bool SendData(byte[] data)
		{
			if(IsConnected) {
				this.Connection.WriteBuffer(data);
				return true;
			} else {
				return false;
			}
		}
		
		/// <summary>
		/// Builds SYNC0, SYNC1, data, then the CRC of data alone, low byte first. Example:
		/// GetVersion's two data bytes give a six-byte frame. Returns false when not connected,
		/// through SendData.
		/// </summary>
		public bool SendFrame(byte[] data)
		{
			byte[] frame = new byte[data.Length+4];
			ushort crc = CRC16(data);
			
			frame[0] = SYNC0;
			frame[1] = SYNC1;
			data.CopyTo(frame, 2);
			frame[data.Length+2] = (byte)(crc & 0xff);
			frame[data.Length+3] = (byte)((crc >> 8) & 0xff);
			
			return SendData(frame);
		}
		
		/// <summary>
		/// Connect and Disconnect around the send mean an already open link stays open, while a
		/// closed one is opened just for this frame.
		/// </summary>
		public void Reset()
		{
			if(Connect()) {
			    byte[] buffer = { (byte)DebugCommand.sysReset, 0x00 };
  				SendFrame(buffer);			
				Disconnect();
			}
		}
		
		/// <summary>
		/// Sends without connecting first, so it returns false unless a connection is already open.
		/// </summary>
		public bool GetVersion()
		{
			byte[] buffer = new byte[2];
			buffer[0] = (byte)DebugCommand.sysVersion;
			buffer[1] = 0x00;
			return SendFrame(buffer);
		}
		
		/// <summary>
		/// Request layout: code, length byte 3 (two index bytes plus one count byte), index
		/// big-endian, count. A count of 0 sends nothing and returns false; the reply comes back
		/// through DebugMessage.
		/// </summary>
		public bool ReadAdc(UInt16 index, byte count)
		{
			if(count > 0) {
				byte[] buffer = new byte[5];
				buffer[0] = (byte)DebugCommand.getAdc;
				buffer[1] = 0x03;
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = count;
				return SendFrame(buffer);
			}
			return false;
		}
		
		public bool ReadPwm(UInt16 index, byte count)
		{
			if(count > 0) {
				byte[] buffer = new byte[5];
				buffer[0] = (byte)DebugCommand.getPwm;
				buffer[1] = 0x03;
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = count;
				return SendFrame(buffer);
			}
			return false;
		}
		
		/// <summary>
		/// Sends each value as two big-endian bytes; the length byte is twice the value count plus
		/// 3 for index and count. An empty array sends nothing.
		/// </summary>
		public void WritePwm(UInt16 index, int[] values)
		{
			int size = values.Length;
			if(size > 0) {
				byte[] buffer = new byte[(size*2)+5];
				byte cnt = 5;
				buffer[0] = (byte)DebugCommand.setPwm;
				buffer[1] = (byte)((size*2) + 3);
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = (byte)size;
				foreach(int n in values) {
					buffer[cnt++] = (byte)(n >> 8);
					buffer[cnt++] = (byte)(n & 0xff);
				}
				SendFrame(buffer);
			}
		}
		
		public bool ReadPort(UInt16 index, byte count)
		{
			if(count > 0) {
				byte[] buffer = new byte[5];
				buffer[0] = (byte)DebugCommand.getPort;
				buffer[1] = 0x03;
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = count;
				return SendFrame(buffer);
			}
			return false;
		}
		
		/// <summary>
		/// Sends each value as four big-endian bytes. Example: index 0x0102 and one value
		/// 0x11223344 gives length byte 7 and payload 01 02 01 11 22 33 44 after the code.
		/// </summary>
		public void WritePort(UInt16 index, int[] values)
		{
			int size = values.Length;
			if(size > 0) {
				byte[] buffer = new byte[(size*4)+5];
				byte cnt = 5;
				buffer[0] = (byte)DebugCommand.setPort;
				buffer[1] = (byte)((size*4) + 3);
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = (byte)size;
				foreach(int n in values) {
					buffer[cnt++] = (byte)(n >> 24);
					buffer[cnt++] = (byte)(n >> 16);
					buffer[cnt++] = (byte)(n >> 8);
					buffer[cnt++] = (byte)(n & 0xff);
				}
				SendFrame(buffer);
			}
		}
		
		public bool ReadDrive(UInt16 index, byte count)
		{
			if(count > 0) {
				byte[] buffer = new byte[5];
				buffer[0] = (byte)DebugCommand.getDrive;
				buffer[1] = 0x03;
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = count;
				return SendFrame(buffer);
			}
			return false;
		}
		
		public void WriteDrive(UInt16 index, int[] values)
		{
			int size = values.Length;
			if(size > 0) {
				byte[] buffer = new byte[(size*4)+5];
				byte cnt = 5;
				buffer[0] = (byte)DebugCommand.setDrive;
				buffer[1] = (byte)((size*4) + 3);
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = (byte)size;
				foreach(int n in values) {
					buffer[cnt++] = (byte)(n >> 24);
					buffer[cnt++] = (byte)(n >> 16);
					buffer[cnt++] = (byte)(n >> 8);
					buffer[cnt++] = (byte)(n & 0xff);
				}
				SendFrame(buffer);
			}
		}
		
		public bool ReadTimer(UInt16 index, byte count)
		{
			if(count > 0) {
				byte[] buffer = new byte[5];
				buffer[0] = (byte)DebugCommand.getTimer;
				buffer[1] = 0x03;
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = count;
				return SendFrame(buffer);
			}
			return false;
		}
		
		public void WriteTimer(UInt16 index, int[] values)
		{
			int size = values.Length;
			if(size > 0) {
				byte[] buffer = new byte[(size*4)+5];
				byte cnt = 5;
				buffer[0] = (byte)DebugCommand.setTimer;
				buffer[1] = (byte)((size*4) + 3);
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = (byte)size;
				foreach(int n in values) {
					buffer[cnt++] = (byte)(n >> 24);
					buffer[cnt++] = (byte)(n >> 16);
					buffer[cnt++] = (byte)(n >> 8);
					buffer[cnt++] = (byte)(n & 0xff);
				}
				SendFrame(buffer);
			}
		}
		
		public bool ReadTrigger(UInt16 index, byte count)
		{
			if(count > 0) {
				byte[] buffer = new byte[5];
				buffer[0] = (byte)DebugCommand.getTrigger;
				buffer[1] = 0x03;
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = count;
				return SendFrame(buffer);
			}
			return false;
		}
		
		public void WriteTrigger(UInt16 index, int[] values)
		{
			int size = values.Length;
			if(size > 0) {
				byte[] buffer = new byte[(size*4)+5];
				byte cnt = 5;
				buffer[0] = (byte)DebugCommand.setTrigger;
				buffer[1] = (byte)((size*4) + 3);
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = (byte)size;
				foreach(int n in values) {
					buffer[cnt++] = (byte)(n >> 24);
					buffer[cnt++] = (byte)(n >> 16);
					buffer[cnt++] = (byte)(n >> 8);
					buffer[cnt++] = (byte)(n & 0xff);
				}
				SendFrame(buffer);
			}
		}
		
		public bool ReadCounter(UInt16 index, byte count)
		{
			if(count > 0) {
				byte[] buffer = new byte[5];
				buffer[0] = (byte)DebugCommand.getCounter;
				buffer[1] = 0x03;
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = count;
				return SendFrame(buffer);
			}
			return false;
		}
		
		public void WriteCounter(UInt16 index, int[] values)
		{
			int size = values.Length;
			if(size > 0) {
				byte[] buffer = new byte[(size*4)+5];
				byte cnt = 5;
				buffer[0] = (byte)DebugCommand.setCounter;
				buffer[1] = (byte)((size*4) + 3);
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = (byte)size;
				foreach(int n in values) {
					buffer[cnt++] = (byte)(n >> 24);
					buffer[cnt++] = (byte)(n >> 16);
					buffer[cnt++] = (byte)(n >> 8);
					buffer[cnt++] = (byte)(n & 0xff);
				}
				SendFrame(buffer);
			}
		}

		public bool ReadRegister(UInt16 index, byte count)
		{
			if(count > 0) {
				byte[] buffer = new byte[5];
				buffer[0] = (byte)DebugCommand.getRegister;
				buffer[1] = 0x03;
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = count;
				return SendFrame(buffer);
			}
			return false;
		}
		
		public void WriteRegister(UInt16 index, int[] values)
		{
			int size = values.Length;
			if(size > 0) {
				byte[] buffer = new byte[(size*4)+5];
				byte cnt = 5;
				buffer[0] = (byte)DebugCommand.setRegister;
				buffer[1] = (byte)((size*4) + 3);
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = (byte)size;
				foreach(int n in values) {
					buffer[cnt++] = (byte)(n >> 24);
					buffer[cnt++] = (byte)(n >> 16);
					buffer[cnt++] = (byte)(n >> 8);
					buffer[cnt++] = (byte)(n & 0xff);
				}
				SendFrame(buffer);
			}
		}

		public bool ReadDateTime(UInt16 index, byte count)
		{
			if(count > 0) {
				byte[] buffer = new byte[5];
				buffer[0] = (byte)DebugCommand.getDateTime;
				buffer[1] = 0x03;
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = count;
				return SendFrame(buffer);
			}
			return false;
		}
		
		public void WriteDateTime(UInt16 index, int[] values)
		{
			int size = values.Length;
			if(size > 0) {
				byte[] buffer = new byte[(size*4)+5];
				byte cnt = 5;
				buffer[0] = (byte)DebugCommand.setDateTime;
				buffer[1] = (byte)((size*4) + 3);
				buffer[2] = (byte)(index >> 8);
				buffer[3] = (byte)(index & 0xff);
				buffer[4] = (byte)size;
				foreach(int n in values) {
					buffer[cnt++] = (byte)(n >> 24);
					buffer[cnt++] = (byte)(n >> 16);
					buffer[cnt++] = (byte)(n >> 8);
					buffer[cnt++] = (byte)(n & 0xff);
				}
				SendFrame(buffer);
			}
		}

		/// <summary>
		/// Clears the received text and arms the match under the lock before waiting, so data that
		/// arrives meanwhile is checked against the new sequence. Returns true if OnDataReceived
		/// saw the sequence within timeout milliseconds. Matching only happens while IsDownload is
		/// true.
		/// </summary>
		public bool WaitForString(string sequence, int timeout)
		{
			lock(WaitLock) {
				this.SerialStream = String.Empty;
				this.WaitString = sequence;
				WaitEvent.Reset();
			}
			return WaitEvent.WaitOne(timeout);
		}
		
		/// <summary>
		/// Routes OnDataReceived to the wait path while the loader is busy.
		/// </summary>
		public bool IsDownload {
			get {
				return Loader.IsBusy;
			}
		}
		
		/// <summary>
		/// Does nothing when the connection cannot be opened; otherwise the Connect here is
		/// balanced by Disconnect in OnDownloadComplete.
		/// </summary>
		public void DownloadFile(string filename)
		{
			if(this.Connect()) {
				Loader.FileName = filename;
				Loader.Start();
			}
		}
		
		/// <summary>
		/// Also clears the ProgressMessage and ErrorMessage handlers, so callers must assign them
		/// again before the next download.
		/// </summary>
		public void DownloadCancel()
		{
			if(IsDownload) {
				Loader.Cancel();
			}
			ProgressMessage = null;
			ErrorMessage = null;
		}
		
		private void OnDownloadChange(object sender, ProgressChangedEventArgs e)
		{
			DoProgressMessage(e.ProgressPercentage);
		}
		
		/// <summary>
		/// An empty Loader.Error means success and reports 100 percent; either way the connection
		/// taken by DownloadFile is released.
		/// </summary>
		private void OnDownloadComplete(object sender, RunWorkerCompletedEventArgs e)
		{
			if(Loader.Error == "") {
				DoProgressMessage(100);
			} else {
				DoErrorMessage(Loader.Error);
			}
			Disconnect();
		}
	}
}
