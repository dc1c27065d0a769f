// Stands in for the controller device (AL100) that the IDE, the download utility and the visu
// viewer talk to over TCP. It listens on 127.0.0.1 only and keeps its state in memory: the debug
// frames (01 30 code len payload crcLo crcHi) for reset, version and the get/set tables, the
// Intel-hex download after a reset, and Modbus TCP on a second port over the same registers.
// Start in-process with new Device(port, modbusPort).Start(), or from the console:
//   mono bin/DeviceStub.exe [port=1024] [modbusPort=1502]
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceStub
{
	public class Device
	{
		public const String Version = "AL100 stand-in V1.1.0";

		// tables sized as the IDE's monitor shows them (a drive has 4 values)
		public readonly Int32[] Adc = new Int32[10], Pwm = new Int32[7], Port = new Int32[6], Drive = new Int32[8],
			Timer = new Int32[10], Counter = new Int32[10], Trigger = new Int32[10], DateTime = new Int32[3];
		public readonly UInt16[] Register = new UInt16[2000];

		// the records of the last download, and whether its end record arrived
		public readonly List<String> Records = new List<String>();
		public Boolean Downloaded = false;
		public Action<String> Log = null;

		private readonly TcpListener Listener, ModbusListener;
		private readonly List<NetworkStream> Hosts = new List<NetworkStream>();
		private Boolean Loading = false;

		public Device(Int32 port, Int32 modbusPort = 0)
		{
			Listener = new TcpListener(IPAddress.Loopback, port);
			if (modbusPort > 0)
				ModbusListener = new TcpListener(IPAddress.Loopback, modbusPort);
		}

		public void Start()
		{
			Listener.Start();
			new Thread(() => Accept(Listener, Serve)) { IsBackground = true }.Start();
			if (ModbusListener != null)
			{
				ModbusListener.Start();
				new Thread(() => Accept(ModbusListener, ServeModbus)) { IsBackground = true }.Start();
			}
		}

		public void Stop()
		{
			Listener.Stop();
			ModbusListener?.Stop();
		}

		private static void Accept(TcpListener listener, Action<NetworkStream> serve)
		{
			try
			{
				while (true)
				{
					var client = listener.AcceptTcpClient();
					client.NoDelay = true;
					new Thread(() => { try { using (client) serve(client.GetStream()); } catch { } }) { IsBackground = true }.Start();
				}
			}
			catch { }	// listener stopped
		}

		private void Say(String text)
		{
			Log?.Invoke(text);
		}

		public static UInt16 CRC16(Byte[] data, Int32 start, Int32 length)
		{
			UInt16 crc = 0xFFFF;
			for (Int32 i = start; i < start + length; i++)
			{
				crc ^= data[i];
				for (Int32 bit = 0; bit < 8; bit++)
					crc = (UInt16)((crc & 1) == 1 ? (crc >> 1) ^ 0xA001 : crc >> 1);
			}
			return crc;
		}

		// What a running program prints goes to every host on the debug port, escape sequences
		// (ESC E name=value CR, ESC A..D value CR) included, one byte per char as the device sends.
		public void Print(String text)
		{
			lock (Hosts)
				foreach (var stream in Hosts)
					Send(stream, Encoding.GetEncoding(28591).GetBytes(text));
		}

		// Debug protocol: frames and, after a reset, Intel-hex records without line ends.
		private void Serve(NetworkStream stream)
		{
			lock (Hosts)
				Hosts.Add(stream);
			try { Serve(stream, new List<Byte>()); }
			finally { lock (Hosts) Hosts.Remove(stream); }
		}

		private void Serve(NetworkStream stream, List<Byte> input)
		{
			var buffer = new Byte[1024];
			Int32 n;
			while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
			{
				for (Int32 i = 0; i < n; i++)
					input.Add(buffer[i]);
				while (input.Count > 0)
				{
					Int32 used = 0;
					if (input[0] == 0x01)
					{
						if (input.Count >= 2 && input[1] != 0x30)
							used = 1;
						else if (input.Count >= 4 && input.Count >= input[3] + 6)
						{
							used = input[3] + 6;
							var frame = input.GetRange(2, used - 2).ToArray();
							if (CRC16(frame, 0, frame.Length) == 0)
								Frame(stream, frame);
						}
					}
					else if (input[0] == (Byte)':' && Loading)
					{
						if (input.Count >= 3)
						{
							Int32 length = 11 + 2 * Convert.ToInt32(Encoding.ASCII.GetString(input.ToArray(), 1, 2), 16);
							if (input.Count >= length)
							{
								used = length;
								Record(stream, Encoding.ASCII.GetString(input.ToArray(), 0, length));
							}
						}
					}
					else
						used = 1;	// text outside frames and records is dropped
					if (used == 0)
						break;
					input.RemoveRange(0, used);
				}
			}
		}

		private void Send(NetworkStream stream, Byte[] data)
		{
			lock (stream)
				stream.Write(data, 0, data.Length);
		}

		private void SendFrame(NetworkStream stream, Byte[] data)
		{
			var frame = new Byte[data.Length + 4];
			UInt16 crc = CRC16(data, 0, data.Length);
			frame[0] = 0x01;
			frame[1] = 0x30;
			data.CopyTo(frame, 2);
			frame[data.Length + 2] = (Byte)(crc & 0xFF);
			frame[data.Length + 3] = (Byte)(crc >> 8);
			Send(stream, frame);
		}

		private Array Table(Int32 kind)
		{
			switch (kind)
			{
				case 1: return Adc;
				case 2: return Pwm;
				case 3: return Port;
				case 4: return Drive;
				case 5: return Timer;
				case 6: return Counter;
				case 7: return Trigger;
				case 8: return Register;
				case 9: return DateTime;
				default: return null;
			}
		}

		// frame = code len payload crcLo crcHi
		private void Frame(NetworkStream stream, Byte[] frame)
		{
			Byte code = frame[0];
			// 0x91-0x99 get and 0xA1-0xA9 set the tables
			Array table = (code & 0xF0) == 0x90 || (code & 0xF0) == 0xA0 ? Table(code & 0x0F) : null;
			if (code == 0x81)
			{
				// The host waits 50 ms after the reset before it listens for the answer.
				Say("reset");
				lock (Records)
				{
					Loading = true;
					Downloaded = false;
					Records.Clear();
				}
				Thread.Sleep(200);
				Send(stream, Encoding.ASCII.GetBytes("OK"));
			}
			else if (code == 0x82)
			{
				var text = Encoding.ASCII.GetBytes(Version);
				var reply = new Byte[text.Length + 2];
				reply[0] = code;
				reply[1] = (Byte)text.Length;
				text.CopyTo(reply, 2);
				SendFrame(stream, reply);
			}
			else if (table != null && frame[1] >= 3)
			{
				Int32 kind = code & 0x0F;
				Int32 index = frame[2] * 256 + frame[3], count = frame[4];
				// a drive index names a drive of 4 values
				if (kind == 4)
					index *= 4;
				if ((code & 0xF0) == 0x90)
				{
					Int32 size = (kind == 1 || kind == 2 || kind == 8) ? 2 : 4;
					var reply = new Byte[5 + count * size];
					Array.Copy(frame, reply, 5);
					reply[1] = (Byte)(3 + count * size);
					for (Int32 i = 0; i < count; i++)
					{
						Int32 value = index + i < table.Length ? Convert.ToInt32(table.GetValue(index + i)) : 0;
						for (Int32 b = 0; b < size; b++)
							reply[5 + i * size + b] = (Byte)(value >> (8 * (size - 1 - b)));
					}
					SendFrame(stream, reply);
				}
				else if ((code & 0xF0) == 0xA0 && count > 0)
				{
					// The hosts send 2-byte Pwm values and 4-byte values for the rest; a register
					// value carries its write mask in the upper 16 bits.
					Int32 size = (frame[1] - 3) / count;
					for (Int32 i = 0; i < count && index + i < table.Length; i++)
					{
						Int32 value = 0;
						for (Int32 b = 0; b < size; b++)
							value = (value << 8) | frame[5 + i * size + b];
						if (kind == 8)
							lock (Register)
							{
								Int32 mask = size == 4 ? (value >> 16) & 0xFFFF : 0xFFFF;
								Register[index + i] = (UInt16)((Register[index + i] & ~mask) | (value & mask));
							}
						else if (kind == 3)
							// a port value carries its mask the same way; the mask is kept above the bits
							Port[index + i] = (value & ~0xFFFF) | (Port[index + i] & ~(value >> 16) & 0xFFFF) | (value & (value >> 16) & 0xFFFF);
						else
							table.SetValue(value, index + i);
					}
					Say(String.Format("set {0:X2} [{1}] x{2}", code, index, count));
				}
			}
		}

		private void Record(NetworkStream stream, String record)
		{
			lock (Records)
			{
				Records.Add(record);
				// type 01 is the end record
				if (record.Substring(7, 2) == "01")
				{
					Loading = false;
					Downloaded = true;
					Say("download complete, " + Records.Count + " records");
				}
			}
			// Like the device, answer after a moment: the host only listens once it has sent.
			Thread.Sleep(10);
			Send(stream, Encoding.ASCII.GetBytes("."));
		}

		// Modbus TCP: header (transaction, protocol, length, unit), then function and data.
		private void ServeModbus(NetworkStream stream)
		{
			var header = new Byte[7];
			while (Read(stream, header, 7))
			{
				var pdu = new Byte[header[4] * 256 + header[5] - 1];
				if (!Read(stream, pdu, pdu.Length))
					break;
				Int32 address = pdu[1] * 256 + pdu[2], value = pdu[3] * 256 + pdu[4];
				Byte[] reply;
				lock (Register)
				{
					switch (pdu[0])
					{
						case 0x03:
							reply = new Byte[2 + 2 * value];
							reply[0] = pdu[0];
							reply[1] = (Byte)(2 * value);
							for (Int32 i = 0; i < value; i++)
							{
								Int32 r = address + i < Register.Length ? Register[address + i] : 0;
								reply[2 + 2 * i] = (Byte)(r >> 8);
								reply[3 + 2 * i] = (Byte)r;
							}
							break;
						case 0x06:
							if (address < Register.Length)
								Register[address] = (UInt16)value;
							reply = new Byte[5];
							Array.Copy(pdu, reply, 5);
							break;
						case 0x10:
							for (Int32 i = 0; i < value && address + i < Register.Length; i++)
								Register[address + i] = (UInt16)(pdu[6 + 2 * i] * 256 + pdu[7 + 2 * i]);
							reply = new Byte[5];
							Array.Copy(pdu, reply, 5);
							break;
						case 0x16:
							Int32 or = pdu[5] * 256 + pdu[6];
							if (address < Register.Length)
								Register[address] = (UInt16)((Register[address] & value) | (or & ~value));
							reply = new Byte[7];
							Array.Copy(pdu, reply, 7);
							break;
						default:
							reply = new Byte[] { (Byte)(pdu[0] | 0x80), 0x01 };	// illegal function
							break;
					}
				}
				var answer = new Byte[7 + reply.Length];
				Array.Copy(header, answer, 4);
				answer[4] = (Byte)((reply.Length + 1) >> 8);
				answer[5] = (Byte)(reply.Length + 1);
				answer[6] = header[6];
				reply.CopyTo(answer, 7);
				Send(stream, answer);
			}
		}

		private static Boolean Read(NetworkStream stream, Byte[] buffer, Int32 count)
		{
			Int32 done = 0, n;
			while (done < count && (n = stream.Read(buffer, done, count - done)) > 0)
				done += n;
			return done == count;
		}
	}

	public static class Program
	{
		public static void Main(String[] args)
		{
			Int32 port = args.Length > 0 ? Int32.Parse(args[0]) : 1024;
			Int32 modbus = args.Length > 1 ? Int32.Parse(args[1]) : 1502;
			var device = new Device(port, modbus) { Log = Console.WriteLine };
			device.Start();
			Console.WriteLine("Device stand-in on 127.0.0.1:{0}, Modbus TCP on 127.0.0.1:{1}", port, modbus);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
