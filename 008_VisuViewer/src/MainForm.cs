using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Windows.Forms;

namespace VisuViewer
{
    /// <summary>
    /// Shows the pages of one package (.vpg, a zip of page0.vis, page1.vis, ... and imageN.png),
    /// page0 first, and links them to their controllers. A web server serves the package's folder.
    /// </summary>
    public class MainForm : Form
    {
        private readonly MenuStrip MainMenu;
        private readonly Controllers Controllers = new Controllers();
        private ZipArchive Package { get; set; }
        private HttpServer HttpServer { get; set; }

        internal VisuPage Page { get; private set; }

        public MainForm(string filename = "")
        {
            Text = "Viewer";
            ClientSize = new Size(800, 480);

            MainMenu = new MenuStrip();
            MainMenu.Renderer = new ToolStripProfessionalRenderer(new Themes.ThemeColorTable());
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.Add("&Open...", null, OnOpenClick);
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            fileMenu.DropDownItems.Add("E&xit", null, (sender, e) => Close());
            MainMenu.Items.Add(fileMenu);
            Controls.Add(MainMenu);
            MainMenuStrip = MainMenu;

            if (filename != "")
                OpenPackage(filename);
        }

        private void OnOpenClick(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Visu package (*.vpg)|*.vpg|All files (*.*)|*.*";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    OpenPackage(dialog.FileName);
            }
        }

        public void OpenPackage(string filename)
        {
            filename = Path.GetFullPath(filename);

            // A file that can't be read as a package is reported; what is shown stays.
            ZipArchive package;
            FileStream stream = null;
            try
            {
                stream = File.OpenRead(filename);
                package = new ZipArchive(stream, ZipArchiveMode.Read);
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
            {
                stream?.Dispose();
                MessageBox.Show(this, "Can't open " + filename + ":\n" + e.Message, "Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (Package != null)
                Package.Dispose();
            Controllers.RemoveAll();
            Package = package;

            ShowPage("page0.vis");

            // Where another program holds the web port, the viewer goes on without its web server.
            try
            {
                if (HttpServer == null)
                    HttpServer = new HttpServer(this, Properties.Settings.Default.HttpPort);
                HttpServer.Folder = Path.GetDirectoryName(filename);
            }
            catch (SocketException)
            {
            }
        }

        /// <summary>
        /// Replaces the current page with the named page of the package. A name the package lacks
        /// leaves the current page.
        /// </summary>
        private void ShowPage(string name)
        {
            ZipArchiveEntry entry = Package.GetEntry(name);

            if (entry != null)
            {
                VisuPage page;

                using (Stream stream = entry.Open())
                    page = new VisuPage(this, stream);

                page.PageRequest = OnPageRequest;
                page.ImageRequest = OnImageRequest;
                page.ConnectRequest = OnConnectRequest;
                page.ReadRegister = OnReadRegister;
                page.WriteRegister = OnWriteRegister;
                // docked last, so it fills the room below the menu
                page.BringToFront();

                if (Page != null)
                {
                    Page.StopUpdates();
                    Page.Dispose();
                }
                Page = page;

                Text = page.PageName + " - Viewer";
                ClientSize = new Size(page.PageWidth, page.PageHeight + MainMenu.Height);
                if (page.PageMaximize)
                    WindowState = FormWindowState.Maximized;

                page.StartUpdates();
            }
        }

        private void OnPageRequest(object sender, PageRequestArgs e)
        {
            ShowPage(e.PageName);
        }

        private void OnImageRequest(object sender, ImageRequestArgs e)
        {
            ZipArchiveEntry entry = Package.GetEntry(e.ImageName);

            if (entry != null)
            {
                // the image reads from its stream while drawn, so it gets a copy of its own
                MemoryStream image = new MemoryStream();

                using (Stream stream = entry.Open())
                    stream.CopyTo(image);
                e.Image = Image.FromStream(image);
            }
        }

        /// <summary>
        /// Each device of the pages gets one controller, made with the page's connection. It is asked
        /// to connect on every update until it is.
        /// </summary>
        private void OnConnectRequest(object sender, ConnectRequestArgs e)
        {
            Controller controller = Controllers.GetController(e.Controller);

            if (controller == null)
            {
                controller = new Controller(e.Protocol, e.Controller, e.Address, e.Port, e.Timeout, e.Serial, e.Format, e.Baudrate);
                Controllers.Add(controller);
            }

            e.Connected = controller.Connected || controller.Connect();

            // A lost connection is closed for good, so the next request makes a new controller.
            if (!e.Connected)
            {
                controller.Disconnect();
                Controllers.Remove(controller);
            }
        }

        private void OnReadRegister(object sender, RegisterRequestArgs e)
        {
            Controller controller = Controllers.GetController(e.Controller);

            if (controller != null)
                e.Value = controller.ReadRegister(e.Register);
        }

        private void OnWriteRegister(object sender, RegisterRequestArgs e)
        {
            Controller controller = Controllers.GetController(e.Controller);

            if (controller != null)
            {
                if (e.Bitnum >= 0)
                    controller.WriteRegisterBit(e.Register, e.Bitnum, e.Value);
                else
                    controller.WriteRegister(e.Register, e.Value);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Controllers.RemoveAll();
            base.OnFormClosed(e);
        }
    }
}
