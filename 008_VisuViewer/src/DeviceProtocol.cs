/*
 * Wraps a Connection so that incoming data and connection loss reach overridable methods, and
 * outgoing frames are written only while connected. Setting Connection subscribes to its events.
 * Received bytes are pulled from the connection's buffer into ReceiveFrame. Register reads and
 * writes are left for subclasses. Decoded register values go back to listeners through
 * UpdateRegisters and the OnResponse callback.
 */
using System;

namespace VisuViewer
{
    class DeviceProtocol
    {
        private Connection _Connection;

        public DeviceProtocol(Connection connection = null)
        {
            this.Connection = connection;
        }

        public ResponseEventHandler OnResponse { get; set; }


        protected virtual void OnConnectionLost(Object sender,EventArgs e)
        {
            ConnectionLost();
        }

        /// <summary>
        /// The event arguments are ignored; the bytes are read from the connection's own buffer.
        /// </summary>
        protected virtual void OnDataReceive(Object sender,ReceiveEventArgs e)
        {
            ReceiveFrame(this.Connection.ReceiveBuffer());
        }

        public Connection Connection
        {
            get => _Connection;
            set
            {
                _Connection = value;

                // A null connection is stored without subscribing, so it raises no events.
                if(_Connection!=null)
                {
                    _Connection.ConnectionLost += OnConnectionLost;
                    _Connection.DataReceived += OnDataReceive;
                }
            }
        }

        /// <summary>
        /// Exceptions from Connect are swallowed, so callers learn of failure only through the
        /// returned Connected state.
        /// </summary>
        public bool Connect()
        {
            try
            {
                this.Connection.Connect();
            }
            catch{}

            return this.Connection.Connected;
        }

        public bool Connected => this.Connection.Connected;


        public void Disconnect()
        {
            this.Connection.Disconnect();
        }

        public virtual void ConnectionLost()
        {

        }

        /// <summary>
        /// Starts at 0xFFFF and uses the reflected polynomial 0xA001, the Modbus CRC-16. A negative
        /// length covers the whole array. With a first byte of 0x00, the first bit step shifts
        /// 0xFFFF to 0x7FFF and XORs it to 0xDFFE.
        /// </summary>
        public ushort Crc16(byte[] data, int length=-1)
        {
            ushort crc = 0xFFFF;
            int i = 0;


            if (length<0)
            {
                length = data.Length;
            }

            while (i < length)
            {
                crc ^= data[i++];
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 0x0001) == 0x0001)
                    {
                        crc = (ushort)((crc >> 1) ^ 0xA001);
                    }
                    else
                    {
                        crc = (ushort)(crc >> 1);
                    }
                }
            }

            return crc;
        }

        public virtual bool SendFrame(byte[] data)
        {
            // When disconnected, nothing is written and false is returned.
            if (Connected)
            {
                this.Connection.WriteBuffer(data, -1);
                return true;
            }

            return false;
        }


        /// <summary>
        /// The base class ignores incoming frames; subclasses override this to parse them.
        /// </summary>
        public virtual bool ReceiveFrame(byte[] data)
        {
            return false;
        }

        public virtual bool ReadRegisters(int id,int index,int count)
        {
            return false;
        }

        public virtual bool WriteRegisters(int id,int index,int[] values)
        {
            return false;
        }

        public virtual void UpdateRegisters(int id,int index,int[] values)
        {
            // With no handler attached, decoded values are dropped.
            if(OnResponse!=null)
            {
                OnResponse.Invoke(this,new ResponseEventArgs(id,index,values));
            }
        }
    }
}
