/*
 * Turns a multiline TextBox into a terminal console. Typed characters are caught in WndProc and
 * raised as SendData events, and are optionally echoed. Incoming text from any thread goes through
 * Append into a buffer that a 50 ms UI timer flushes. Both echoed and flushed text pass through
 * AddText. AddText handles carriage return, form feed and backspace, replaces other control and
 * non-ASCII characters (except the listed umlauts) with dots, or shows every character as hex.
 * AppendText then wraps the result at MaxLineLength columns and keeps the caret at the end.
 */
using System;
using System.Text;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace Terminal
{
    /// <summary>
    /// Carries the text to send; the char constructor wraps a single keystroke.
    /// </summary>
    public class SendEventArgs : EventArgs
    {
        public SendEventArgs(char data)
        {
            Data = data.ToString();
        }

        public SendEventArgs(string data = "")
        {
            Data = data;
        }

        public string Data;
    }

    public class TraceTextBox : TextBox
    {
        #region Member

        readonly Font Consolas = new Font("Consolas", 10);

        readonly ToolStripMenuItem PasteMenuItem;
        readonly ToolStripMenuItem ClearMenuItem;
        readonly ToolStripMenuItem CopyMenuItem;
        /// <summary>
        /// AppendBuffer collects text from Append under AppendLock until the timer tick moves it
        /// into the box.
        /// </summary>
        readonly StringBuilder AppendBuffer;
        readonly object AppendLock;
        readonly Timer AppendTimer;
        
        /// <summary>
        /// LocalEcho shows typed and pasted text in the box too. CRLFOut sends Enter as "\r\n".
        /// CRLFIn shows a received "\r" as a line break by adding '\n' after it.
        /// </summary>
        public bool LocalEcho { get; set; } = true;
        public bool CRLFOut { get; set; } = true;
        public bool CRLFIn { get; set; } = true;

        public bool FormatAsHex { get; set; } = false;
        /// <summary>
        /// Column at which AppendText breaks lines, in both text and hex mode.
        /// </summary>
        public int MaxLineLength { get; set; } = 120;
        /// <summary>
        /// When no handler is set, typed text is not sent, but it is still echoed.
        /// </summary>
        public SendEventHandler SendData;

        #endregion

        #region Init / Exit
        
        public TraceTextBox(Control owner)
        {
            Parent = owner;
            Font = Consolas;
            // 0 lifts the character limit so a long session is not cut off.
            MaxLength = 0;
            
            Dock = DockStyle.Fill;
            Cursor = Cursors.Default;
            ForeColor = Color.Navy;
            BackColor = SystemColors.Window;
            BorderStyle = BorderStyle.None;
            ScrollBars = ScrollBars.Vertical;
            DoubleBuffered = true;

            PasteMenuItem = new ToolStripMenuItem("&Paste", Codepad.Properties.Resources.Paste);
            PasteMenuItem.Click += OnPasteContentClick;
            PasteMenuItem.ShortcutKeys = Keys.V | Keys.Control;
            PasteMenuItem.ImageTransparentColor = Color.White;
            PasteMenuItem.Padding = new Padding(0, 1, 0, 1);
            PasteMenuItem.Margin = new Padding(0, 1, 0, 1);

            CopyMenuItem = new ToolStripMenuItem("Copy &All        ", Codepad.Properties.Resources.Copy);
            CopyMenuItem.Click += OnCopyContentClick;
            CopyMenuItem.ShortcutKeys = Keys.C | Keys.Control;
            CopyMenuItem.ImageTransparentColor = Color.White;
            CopyMenuItem.Padding = new Padding(0, 1, 0, 1);
            CopyMenuItem.Margin = new Padding(0, 1, 0, 1);
            
            ClearMenuItem = new ToolStripMenuItem("&Clear Console", Codepad.Properties.Resources.Delete);
            ClearMenuItem.Click += OnClearContentClick;
            ClearMenuItem.ImageTransparentColor = Color.White;
            ClearMenuItem.Padding = new Padding(0, 1, 0, 1);
            ClearMenuItem.Margin = new Padding(0, 1, 0, 1);
            
            // Mono gives a TextBox a ContextMenu of its own, which would be shown instead of the strip.
            ContextMenu = null;
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Items.Add(PasteMenuItem);
            ContextMenuStrip.Items.Add(CopyMenuItem);
            ContextMenuStrip.Items.Add("-");
            ContextMenuStrip.Items.Add(ClearMenuItem);
            ContextMenuStrip.Opening += OnContextMenuOpening;
            ContextMenuStrip.Renderer = new ToolStripProfessionalRenderer(new Themes.ThemeColorTable());
            ContextMenuStrip.ImageScalingSize = new Size(16, 16);
            
            AppendLock = new object();
            AppendBuffer = new StringBuilder();
            // This is a Windows Forms timer, so OnAppendBuffer runs on the UI thread. Append
            // called from a receive thread passes itself on to the UI thread first.
            AppendTimer = new Timer();
            AppendTimer.Tick += OnAppendBuffer;
            AppendTimer.Interval = 50; // in ms, small value to see the effect while transferring MBytes :-)
            
            // Without these, Enter and Tab would be taken by the form instead of arriving in
            // WndProc as WM_CHAR.
            this.AcceptsReturn = true;
            this.AcceptsTab = true;
            this.WordWrap = false;
            this.Multiline = true;
            this.Visible = true;
        }

        #endregion

        #region Face

        /// <summary>
        /// Mouse moves are swallowed so dragging cannot select. A left click only puts the caret at
        /// the end. Arrow keys are ignored so the caret stays at the end, where new text is
        /// appended.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_MOUSEMOVE = 0x0200;
            const int WM_LBUTTONDOWN = 0x0201;
            const int WM_KEYDOWN = 0x0100;
            const int WM_CHAR = 0x0102;

            const int VK_INSERT = 0x2D;
            switch (m.Msg)
            {
                case WM_MOUSEMOVE:
                    return;

                case WM_LBUTTONDOWN:
                    SelectionStart = TextLength;
                    Focus();
                    return;

                case WM_KEYDOWN:

                    int key = (int)m.WParam;
                    switch (key)
                    {
                        case VK_INSERT:

                            // Shift+Insert pastes the clipboard the same way as the Paste menu
                            // item.
                            if (ModifierKeys.HasFlag(Keys.Shift))
                            {
                                if (Clipboard.ContainsText())
                                {
                                    string s = Clipboard.GetText();
                                    if (LocalEcho)
                                        AddText(s);
                                    SendText(s);
                                }
                            }
                            else if (ModifierKeys.HasFlag(Keys.Control))
                            {
                                // Ctrl+Insert copies only the current line. Example: with
                                // "ab\ncd", start is 3 and the length is 2, so "cd" is copied;
                                // text with no '\n' is copied whole.
                                int start = Text.LastIndexOf('\n') + 1;
                                int length = Math.Min(Text.Length, Text.Length - start);
                                string s = Text.Substring(start, length);
                                if (s != string.Empty)
                                    Clipboard.SetText(s);
                                else
                                    Clipboard.Clear();
                            }
                            return;

                        case (int)Keys.Left:
                        case (int)Keys.Right:
                        case (int)Keys.Up:
                        case (int)Keys.Down:
                            return;
                    }
                    break;

                case WM_CHAR:

                    char ch = (char)m.WParam;
                    // Every typed character is sent first. Without local echo the message is
                    // swallowed, so the box never shows it.
                    SendChar(ch);
                    if (LocalEcho)
                    {
                        if (FormatAsHex)
                        {
                            // In hex mode Enter echoes "0d", plus "0a" when CRLFOut sends the
                            // pair.
                            byte b = (byte)ch;
                            AppendText(b.ToString("x2") + " ");
                            if (b == '\r' && CRLFOut)
                                AppendText("0a ");
                            return;
                        }
                        else
                        {

                            int lineLength = TextLength;
                            // With width 120 and 119 characters after the last '\n', the
                            // difference is 120, so a line break is added and the new character
                            // starts the next line.
                            if (lineLength - Text.LastIndexOf('\n') >= MaxLineLength && ch != '\r')
                                Text = Text + Environment.NewLine;

                            // Backspace (8) right after a line break is ignored so it cannot join
                            // lines.
                            if (lineLength > 0 && ch == 8 && Text[lineLength - 1] == '\n')
                                return;

                            // The caret is moved to the end before base.WndProc inserts the
                            // character there.
                            SelectionStart = TextLength;
                        }
                    }
                    else
                        return;
                    break;
                
                default:
                    break;
            }

            base.WndProc(ref m);
        }


        /// <summary>
        /// Enter arrives here as '\r'; CRLFOut decides whether it goes out as "\r\n" or alone.
        /// </summary>
        void SendChar(char ch)
        {
            if (SendData != null)
            {
                if (ch == '\r')
                {
                    if (CRLFOut)
                        SendData(this, new SendEventArgs("\r\n"));
                    else
                        SendData(this, new SendEventArgs("\r"));
                }
                else
                    SendData(this, new SendEventArgs(ch));
            }
        }


        /// <summary>
        /// With CRLFOut every "\r" is expanded, and a pasted "\r\n" goes out once as "\r\n".
        /// </summary>
        void SendText(string text)
        {
            // Example: "a\r\nb\rc" first becomes "a\rb\rc", then "a\r\nb\r\nc".
            if (CRLFOut)
                text = text.Replace("\r\n", "\r").Replace("\r", "\r\n");
            if (SendData != null)
                SendData(this, new SendEventArgs(text));
        }


        /// <summary>
        /// CurrLength gives the length of the text after the last Environment.NewLine, which is the
        /// width already used on the current line.
        /// </summary>
        void AppendText(string text)
        {
            int CurrLength(string lines)
            {
                int nLine = lines.LastIndexOf(Environment.NewLine);
                if (nLine >= 0)
                    return lines.Length - nLine - Environment.NewLine.Length;
                return lines.Length;
            }

            if (FormatAsHex)
            {
                while (text.Length > 0)
                {
                    int linLen = CurrLength(Text);
                    int linMax = MaxLineLength - linLen;
                    // The start is trimmed on each pass so a wrapped hex line does not begin with
                    // the separating space. Example: with width 120 and 117 columns used, "ab cd "
                    // puts "ab " on this line and "cd " on the next.
                    text = text.TrimStart();
                    if (text.Length > linMax)
                    {
                        base.AppendText(text.Substring(0, linMax));
                        base.AppendText(Environment.NewLine);
                        text = text.Remove(0, linMax);
                    }
                    else
                    {
                        base.AppendText(text);
                        break;
                    }
                }
            }
            else
            {
                // Splitting on '\n' drops each '\n'. A piece ending in '\r' gets its '\n' back, so
                // only "\r\n" makes a line break. A bare '\n' gives none, and the empty pieces
                // left by doubled '\n' are skipped.
                var lines = text.Split('\n');
                foreach (var line in lines)
                {
                    string ln = line;
                    if (ln.Length > 0)
                    {
                        if (ln[ln.Length - 1] == '\r')
                            ln = ln + "\n";
                    }
                    while (ln.Length > 0)
                    {
                        int linLen = CurrLength(Text);
                        // Whatever exceeds the space left goes to a new line; the line end takes
                        // no space. Example: with width 120, 130 chars on an empty line give 120
                        // chars, a break, then 10.
                        int linMax = MaxLineLength - linLen;
                        if (ln.TrimEnd('\r', '\n').Length > linMax)
                        {
                            base.AppendText(ln.Substring(0, linMax));
                            base.AppendText(Environment.NewLine);
                            ln = ln.Remove(0, linMax);
                        }
                        else
                        {
                            base.AppendText(ln);
                            break;
                        }
                    }
                }
            }
            // The caret goes to the end and the box scrolls so the newest output is visible.
            SelectionStart = TextLength;
            ScrollToCaret();
        }


        /// <summary>
        /// In hex mode each char is cast to byte, keeping only its low 8 bits: "A\r" gives "41 0d
        /// ". In text mode "a\x01ß" gives "a.ß".
        /// </summary>
        void AddText(string text)
        {
            char[] umlauts = { 'Ä', 'Ö', 'Ü', 'ä', 'ö', 'ü', 'ß' };
            string dump = string.Empty;
            for (int i = 0; i < text.Length;)
            {
                if (FormatAsHex)
                {
                    byte b = (byte)text[i++];
                    dump += b.ToString("x2") + " ";
                }
                else
                {
                    char c = text[i++];
                    switch (c)
                    {
                        case '\r':
                            // With CRLFIn, '\r' goes into the dump followed by '\n', so it starts
                            // a new line.
                            if (CRLFIn)
                            {
                                dump += c.ToString();
                                c = '\n';
                            }
                            break;

                        case '\x0C': // Form feed
                            // Form feed clears the box and drops the characters gathered so far.
                            Text = "";
                            dump = "";
                            continue;

                        case '\x08': // Backspace
                            // Backspace first writes out the pending characters so that it removes
                            // the last one shown, not one still in the dump.
                            AppendText(dump);
                            if (TextLength > 0)
                                Text = Text.Substring(0, TextLength - 1);
                            dump = "";
                            continue;

                        case '\t':
                        case '\n':
                            break;

                        default:

                            // Characters below space, or above '~' and not in the umlaut list, are
                            // shown as '.'.
                            if (c < 0x20 || (c > 0x7E && !umlauts.Contains(c)))
                                c = '.';
                            break;
                    }

                    dump += c.ToString();
                }
            }
            AppendText(dump);
        }


        public void Append(string text)
        {
            // Slow down text auto update and fix reentrant array access in string.Split()
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(Append), text);
                return;
            }

            // Enabling the timer on each call means ticks happen only while text is pending, since
            // OnAppendBuffer turns the timer off.
            lock (AppendLock)
            {
                AppendTimer.Enabled = true;
                AppendBuffer.Append(text);
            }
        }

        /// <summary>
        /// Takes the whole buffer and stops the timer under the lock, then renders outside it, so
        /// all text from one 50 ms window is shown in a single AddText pass.
        /// </summary>
        void OnAppendBuffer(object sender, EventArgs e)
        {
            if (AppendBuffer.Length > 0)
            {
                string text;
                lock (AppendLock)
                {
                    text = AppendBuffer.ToString();
                    AppendTimer.Enabled = false;
                    AppendBuffer.Clear();
                }
                AddText(text);
            }
        }

        #endregion

        #region Handler

        void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Copy and Clear need text in the box, and Paste needs text on the clipboard, checked
            // each time the menu opens.
            bool isText = Text != string.Empty;
            bool isClip = Clipboard.ContainsText();

            CopyMenuItem.Enabled = isText;
            PasteMenuItem.Enabled = isClip;
            ClearMenuItem.Enabled = isText;
        }

        /// <summary>
        /// Echoes the pasted text if LocalEcho is on, then sends it through SendText, so CRLFOut
        /// applies to it.
        /// </summary>
        void OnPasteContentClick(object sender, EventArgs e)
        {
            string s = Clipboard.GetText();
            if (LocalEcho)
                AddText(s);
            SendText(s);
        }

        void OnCopyContentClick(object sender, EventArgs e)
        {
            // Copies the whole console, unlike Ctrl+Insert, which copies only the current line.
            if (Text != string.Empty)
                Clipboard.SetText(Text);
        }

        void OnClearContentClick(object sender, EventArgs e)
        {
            // Text still waiting in AppendBuffer appears after the clear, on the next tick.
            Clear();
        }

        #endregion
    }
}
