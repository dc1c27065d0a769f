/*
 * Adapts a TcpClient to the same connect, read and write members as the serial connection, and
 * buffers incoming bytes until the caller reads them. Connect starts an asynchronous connect and,
 * if it succeeds within Timeout, starts the receive loop. Each completed receive appends its bytes
 * to ReceivedData under ReceiveLock, posts the next receive and then raises DataReceived.
 * ReadBuffer, ReceiveBuffer and ReceiveString remove bytes from that buffer as they return them. A
 * zero-byte read or a receive error disconnects and raises ConnectionLost, while sends are posted
 * asynchronously and their errors are swallowed.
 */
using System;
using System.Net.Sockets;
using System.Text;

namespace Connections
{
	public class TCPConnection : TcpClient, Connection
	{
		public event DataReceivedEventHandler DataReceived = null;
		public event EventHandler ConnectionLost = null;

		public string Address = "127.0.0.1";
		public int Timeout = 2000;
		public int Port = 1024;

		/// <summary>
		/// Holds received bytes that have not been read yet. It is replaced with a new array, never
		/// resized in place, both when data is appended and when data is read.
		/// </summary>
		private byte[] ReceivedData = new byte[0];

		private object ReceiveLock = null;
		private object SendLock = null;

		/// <summary>
		/// Only stores settings; no socket connection is attempted until Connect is called.
		/// </summary>
		public TCPConnection(string address, int port, int timeout = 2000) : base()
		{
			ReceiveLock = new object();
			SendLock = new object();
			ReceiveBufferSize = 8192;
			SendBufferSize = 8192;
			Timeout = timeout;
			Address = address;
			Port = port;
			NoDelay = true;
		}

		public bool Connect()
		{
			try
			{
				var r = BeginConnect(Address, Port, Connecting, null);
				// Waits at most Timeout milliseconds; on failure the socket is closed, so a late
				// connect ends in Connecting and this returns false.
				if (r.AsyncWaitHandle.WaitOne(Timeout) && Connected)
				{
					BeginReceive();
					return true;
				}
			}
			catch { }
			// Reached on timeout, failure or exception, so every unsuccessful path releases the
			// client.
			Close();
			return false;
		}

		private void Connecting(IAsyncResult ar)
		{
			try { EndConnect(ar); }
			catch { }
		}

		public new bool Connected => base.Connected;

		public string ConnectStatus => (Connected) ? "TCP " + Address + " : " + Port.ToString() : string.Empty;

		private void BeginReceive()
		{
			try
			{
				// A new 1024-byte buffer is passed as the async state so EndReceive can copy from
				// it. Each receive takes at most 1024 bytes.
				var buffer = new byte[1024];
				Client.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, EndReceive, buffer);
			}
			catch { }
		}

		private void EndReceive(IAsyncResult ar)
		{
			try
			{
				var bytesRead = Client.EndReceive(ar);
				if (bytesRead > 0)
				{
					lock (ReceiveLock)
					{
						// Example: 3 unread bytes plus 5 new ones give an 8-byte array, with the
						// old bytes first and the new ones starting at offset 3.
						var buffer = new byte[ReceivedData.Length + bytesRead];
						var data = ar.AsyncState as byte[];
						Array.Copy(ReceivedData, buffer, ReceivedData.Length);
						Array.Copy(data, 0, buffer, ReceivedData.Length, bytesRead);
						ReceivedData = buffer;
					}
					// The next receive is posted before the handlers run, so receiving resumes
					// even while a handler is busy.
					BeginReceive();
					DoDataReceived();
				}
				else
				{
					// A read of zero bytes means the remote side closed the connection.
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
				// SendLock serializes only the posting of sends, not their completion.
				lock (SendLock)
				{
					Client.BeginSend(buffer, 0, count, SocketFlags.None, EndSend, null);
				}
			}
			catch { }
		}

		private void EndSend(IAsyncResult ar)
		{
			try { Client.EndSend(ar); }
			catch { }
		}

		public void Disconnect()
		{
			try
			{
				Client.Shutdown(SocketShutdown.Both);
				Client.Disconnect(false);
				Close();
			}
			catch { }
		}

		/// <summary>
		/// BaudRate, DataFormat and LineControl have no meaning over TCP. Their getters return 0 or
		/// empty and their setters do nothing.
		/// </summary>
		public int BaudRate
		{
			get { return 0; }
			set { }
		}

		public string DataFormat
		{
			get { return string.Empty; }
			set { }
		}

		public int BytesReceived => ReceivedData.Length;

		public void LineControl(byte line, bool state = false) { }

		public int ReadBuffer(byte[] buffer, int count = -1)
		{
			try
			{
				// Example with 10 bytes buffered: a count of 4 copies 4 bytes and keeps 6; a count
				// of -1 with a 16-byte buffer copies min(10, 16) = 10; a count of 0 returns 0.
				if (count > 0) count = Math.Min(BytesReceived, count);
				else if (count < 0) count = Math.Min(BytesReceived, buffer.Length);
				if (count > 0)
				{
					lock (ReceiveLock)
					{
						// The unread tail moves to a new array, so the next read starts at the
						// oldest unconsumed byte.
						var rest = new byte[BytesReceived - count];
						Array.Copy(ReceivedData, buffer, count);
						Array.Copy(ReceivedData, count, rest, 0, rest.Length);
						ReceivedData = rest;
					}
					return count;
				}
			}
			catch { }
			return 0;
		}

		public void WriteBuffer(byte[] buffer, int count = -1)
		{
			if (count < 0) count = buffer.Length;
			BeginSend(buffer, count);
		}

		public byte[] ReceiveBuffer()
		{
			try
			{
				// Sized to the current unread count and trimmed to what ReadBuffer actually
				// copied. An empty buffer yields an empty array.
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

		private void DoDataReceived()
		{
			// Handlers get no payload and must pull the data through ReadBuffer or ReceiveBuffer.
			if (DataReceived != null) DataReceived(this, DataReceivedEventArgs.Empty);
		}

		private void DoConnectionLost()
		{
			if (ConnectionLost != null) ConnectionLost(this, EventArgs.Empty);
		}
	}
}
