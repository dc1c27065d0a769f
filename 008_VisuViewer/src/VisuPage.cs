/*
 * Builds a page from a text description read out of a stream, then keeps it refreshed with a
 * Windows Forms timer. On each tick while the page is visible, it asks the host whether the device
 * is connected and updates the items only when it is. Item requests for pages, images, register
 * reads and writes, and connection checks are routed to handler delegates the host assigns. Invoke
 * runs a handler on the UI thread and waits, so its answer can be copied back. BeginInvoke queues
 * the handler and returns at once. Each handler receives a copy of the arguments, made by the
 * argument classes' copy constructors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace VisuViewer
{
    public class VisuPage : VisuPageViewer
    {
        //
        // Page updates
        //
        long CycleTime
        {
            get;
            set;
        }
        /// <summary>
        /// Stays null until the first StartUpdates call creates it.
        /// </summary>
        private Timer UpdateTimer
        {
            get;
            set;
        }
        /// <summary>
        /// The whole stream is read into one string before parsing. Disposing the StreamReader also
        /// closes the stream passed in.
        /// </summary>
        public VisuPage(Control owner, Stream stream) : base(owner)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                string fields = reader.ReadToEnd();
                // PageInfo, which the properties below return, is filled by this parse.
                this.ReadFromString(fields);
            }

        }
        //
        // Access PageInfo as ...
        //
        public int PageWidth
        {
            // These accessors only pass through PageInfo fields and reflect whatever the parse
            // produced.
            get
            {
                return PageInfo.Width;
            }
        }
        public int PageHeight
        {
            get
            {
                return PageInfo.Height;
            }
        }
        public string PageName
        {
            get
            {
                return PageInfo.Name;
            }
        }
        public Boolean PageMaximize
        {
            get
            {
                return PageInfo.Maximize;
            }
        }
        public string ProtocolName
        {
            get
            {
                return PageInfo.ProtocolName;
            }
        }
        public int Device
        {
            get {
                return PageInfo.Device;
            }
        }
        public string DeviceConnection
        {
            get
            {
                return PageInfo.ConnectionInfo;
            }
        }

        //
        // Page updating ............
        //
        public void StartUpdates(int interval = 100)
        {
            // The timer is created, and its interval set, only on the first call.
            // StartUpdates(250), StopUpdates(), then StartUpdates(50) still ticks every 250 ms.
            if (UpdateTimer == null)
            {
                UpdateTimer = new Timer();
                UpdateTimer.Tick += new EventHandler(OnUpdatePage);
                UpdateTimer.Interval = interval;
            }
            UpdateTimer.Start();
        }
        /// <summary>
        /// Calling this before StartUpdates does nothing, and stopping keeps the timer for a later
        /// restart.
        /// </summary>
        public void StopUpdates()
        {
            if (UpdateTimer != null)
            {
                UpdateTimer.Stop();
            }
        }
        private void OnUpdatePage(object sender, EventArgs e)
        {
            // A hidden page skips both the connection check and the item update.
            if (Visible)
            {
                // Connected starts false. With no ConnectRequest handler assigned, it stays false
                // and items are never updated.
                ConnectRequestArgs args = new ConnectRequestArgs(PageInfo);
                OnConnectRequest(args);
                if (args.Connected)
                {
                    UpdateItems(CycleTime);
                }
            }
            // This runs on every tick, visible or not. It counts timer milliseconds since the
            // first start: five ticks at 100 ms give 500. Time while stopped is not counted.
            CycleTime += UpdateTimer.Interval;
        }
        //
        // Defining PageRequest
        //
        public PageRequestHandler PageRequest { get; set; }
        public override void OnPageRequest(PageRequestArgs e)
        {
            if (PageRequest != null)
            {
                var handler = new PageRequestHandler(PageRequest);
                var args = new PageRequestArgs(e);
                // The request is queued on the UI thread and this method returns before the
                // handler runs.
                BeginInvoke(handler, new object[] { this, args });
            }
        }
        //
        // Defining ImageRequest
        //
        public ImageRequestHandler ImageRequest { get; set; }
        public override void OnImageRequest(ImageRequestArgs e)
        {
            if (ImageRequest != null)
            {
                var handler = new ImageRequestHandler(ImageRequest);
                var args = new ImageRequestArgs(e);
                // Invoke blocks until the handler returns, so the image it set on the copy can be
                // copied back. With no handler, e.Image is left as it was.
                Invoke(handler, new object[] { this, args });
                e.Image = args.Image;
            }
        }
        //
        // Defining ReadRegister ........
        //
        public ReadRegisterHandler ReadRegister { get; set; }
        //
        //  Request to read a register from a device
        //
        public override void OnReadRegister(RegisterRequestArgs e)
        {
            if (ReadRegister != null)
            {
                var handler = new ReadRegisterHandler(ReadRegister);
                var args = new RegisterRequestArgs(e);
                // The handler's Value is copied back after the synchronous call. With no handler,
                // e.Value keeps its incoming value.
                Invoke(handler, new object[] { this, args });
                e.Value = args.Value;
            }
        }
        //
        //  Defining WriteRegister ..
        //
        public WriteRegisterHandler WriteRegister { get; set; }
        //
        //  Request to write a register to a device
        //
        public override void OnWriteRegister(RegisterRequestArgs e)
        {
            if (WriteRegister != null)
            {
                var handler = new WriteRegisterHandler(WriteRegister);
                var args = new RegisterRequestArgs(e);
                // The write is queued and nothing is returned to the caller.
                BeginInvoke(handler, new object[] { this, args });
            }
        }
        //
        // Defining ConnectRequest
        //
        public ConnectRequestHandler ConnectRequest { get; set; }
        protected override void OnConnectRequest(ConnectRequestArgs e)
        {
            if (ConnectRequest != null)
            {
                var handler = new ConnectRequestHandler(ConnectRequest);
                var args = new ConnectRequestArgs(e);
                // The synchronous call lets the handler's Connected answer flow back to
                // OnUpdatePage.
                Invoke(handler, new object[] { this, args });
                e.Connected = args.Connected;
            }
        }
    }
    //
    // VisuPage Argument definitions .....
    //
    //
    // PageRequest argument......
    //
    public class PageRequestArgs : EventArgs
    {
        public string PageName { get; set; }
        public PageRequestArgs(string name)
        {
            PageName = name;
        }
        public PageRequestArgs(PageRequestArgs args)
        {
            PageName = args.PageName;
        }
    }
    //
    // ImageRequest argument .........
    //
    public class ImageRequestArgs : EventArgs
    {
        public string ImageName { get; set; }
        public Image Image { get; set; }
        public ImageRequestArgs(string name)
        {
            ImageName = name;
        }
        /// <summary>
        /// Only the name is copied, so the handler's copy starts with no image.
        /// </summary>
        public ImageRequestArgs(ImageRequestArgs args)
        {
            ImageName = args.ImageName;
        }
    }
    //
    //  ConnectRequest argument------
    //
    public class ConnectRequestArgs : EventArgs
    {
        /// <summary>
        /// These are set only by the two constructors. Both assign every one of them, so the
        /// initializers below are always replaced.
        /// </summary>
        public Protocol Protocol { get; private set; }
        public int Controller { get; private set; }
        public Boolean Connected { get; set; }
        public string Address { get; private set; } = "192.168.1.1";
        public string Serial { get; private set; } = "USB10";
        public string Format { get; private set; } = "8N1";
        public int Baudrate { get; private set; } = 115200;
        public int Timeout { get; private set; } = 2000;
        public int Port { get; private set; } = 1024;

        public ConnectRequestArgs(VisuPageInfo pageinfo)
        {
            // The page's protocol value is cast straight to the Protocol enum.
            Protocol = (Protocol)pageinfo.Protocol;
            Controller = pageinfo.Device;
            // The enum name carries a four-letter prefix: "Baud115200" gives 115200. Int32.Parse
            // throws FormatException if the rest is not digits.
            Baudrate = Int32.Parse(pageinfo.Baudrate.ToString().Remove(0, 4)); // Remove the "Baud" part of name
            // For example, "Data8N1" gives "8N1".
            Format = pageinfo.Format.ToString().Remove(0, 4); //  Remove the "Data" part of name
            // Serial holds the enum member's name as text.
            Serial = pageinfo.Serial.ToString();
            Timeout = pageinfo.Timeout;
            Address = pageinfo.Address;
            Port = pageinfo.Port;
        }
        public ConnectRequestArgs(ConnectRequestArgs args)
        {
            Controller = args.Controller;
            // Connected is copied too, so a handler sees the current value and may change it.
            Connected = args.Connected;
            Protocol = args.Protocol;
            Baudrate = args.Baudrate;
            Address = args.Address;
            Timeout = args.Timeout;
            Format = args.Format;
            Serial = args.Serial;
            Port = args.Port;
        }
    }
    //
    //  Register Request argument
    //
    public class RegisterRequestArgs : EventArgs
    {
        public int Controller { get; set; }
        public int Register { get; set; }
        /// <summary>
        /// The three-argument constructor leaves this at -1. The four-argument and copy
        /// constructors set it.
        /// </summary>
        public int Bitnum { get; set; } = -1;
        public int Value { get; set; }

        public RegisterRequestArgs(int controller, int register, int bitnum, int value)
        {
            Controller = controller;
            Register = register;
            Bitnum = bitnum;
            Value = value;
        }

        /// <summary>
        /// When value is omitted, Value is 0.
        /// </summary>
        public RegisterRequestArgs(int controller, int register, int value = 0)
        {
            Controller = controller;
            Register = register;
            Value = value;
        }

        public RegisterRequestArgs(RegisterRequestArgs args)
        {
            Controller = args.Controller;
            Register = args.Register;
            Bitnum = args.Bitnum;
            Value = args.Value;
        }
    }
}
