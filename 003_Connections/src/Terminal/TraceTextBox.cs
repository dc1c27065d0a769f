/*
 * A multiline text box that acts as a terminal console. WndProc intercepts keystrokes, raises them
 * through SendData and optionally echoes them. Incoming text arrives through Append, which buffers
 * it under a lock and starts a 50 ms timer. The timer's tick drains the buffer into AddText, which
 * filters control characters or converts them to hex. AddText then calls AppendText, which wraps
 * lines at MaxLineLength and scrolls to the end. A themed context menu offers copy-all and clear.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using DownloadUtility.Properties;
using Themes;

using SysEnv = System.Environment;

namespace Terminal {
  class TraceTextBox : TextBox {
    private readonly Font Consolas = new Font("Consolas", 10);
    private readonly ToolStripMenuItem ClearMenuItem = null;
    private readonly ToolStripMenuItem CopyMenuItem = null;
    /// <summary>
    /// Collects text from Append between timer ticks; guarded by AppendLock.
    /// </summary>
    private readonly StringBuilder AppendBuffer = null;

    private object AppendLock { get; set; } = null;
    private Timer AppendTimer { get; set; } = null;

    public Int32 MaxLineLength { get; set; } = 120;
    public Boolean FormatAsHex { get; set; } = false;
    public Boolean LocalEcho { get; set; } = true;
    public Boolean CRLFOut { get; set; } = true;
    public Boolean CRLFIn { get; set; } = true;

    public SendEventHandler SendData = null;

    public TraceTextBox(Control owner) {
      Parent = owner;
      Font = Consolas;
      MaxLength = 0;
      Dock = DockStyle.Fill;
      Cursor = Cursors.Default;
      ForeColor = Color.Navy;
      BackColor = SystemColors.Window;
      BorderStyle = BorderStyle.None;
      ScrollBars = ScrollBars.Vertical;

      CopyMenuItem = new ToolStripMenuItem("Copy &All        ");
      CopyMenuItem.Click += OnCopyContentClick;
      CopyMenuItem.ShortcutKeys = Keys.C | Keys.Control;
      CopyMenuItem.ImageTransparentColor = Color.White;
      CopyMenuItem.Padding = new Padding(0, 1, 0, 1);
      CopyMenuItem.Margin = new Padding(0, 1, 0, 1);
      ClearMenuItem = new ToolStripMenuItem("&Clear Console", Resources.Delete);
      ClearMenuItem.Click += OnClearContentClick;
      ClearMenuItem.ImageTransparentColor = Color.White;
      ClearMenuItem.Padding = new Padding(0, 1, 0, 1);
      ClearMenuItem.Margin = new Padding(0, 1, 0, 1);
      ContextMenuStrip = new ContextMenuStrip();
      ContextMenuStrip.Items.Add(CopyMenuItem);
      ContextMenuStrip.Items.Add("-");
      ContextMenuStrip.Items.Add(ClearMenuItem);
      ContextMenuStrip.Opening += OnContextMenuOpening;
      ContextMenuStrip.Renderer = new ToolStripProfessionalRenderer(new ThemeColorTable());
      ContextMenuStrip.ImageScalingSize = new Size(16, 16);

      AppendLock = new object();
      AppendBuffer = new StringBuilder();
      AppendTimer = new Timer();
      AppendTimer.Tick += OnAppendBuffer;
      // Interval is in milliseconds, so text arriving within one tick is drawn by a single AddText
      // call.
      AppendTimer.Interval = 50;
      AcceptsReturn = true;
      AcceptsTab = true;
      WordWrap = false;
      Multiline = true;
      Visible = true;
    }

    protected override void WndProc(ref Message m) {
      switch (m.Msg) {
        case 0x200:
          // ignore mouse movement
          return;
        case 0x201:
          // always keep focus when clicked mouse at textbox
          SelectionStart = TextLength;
          Focus();
          return;
        case 0x204:
          // right mouse button down
          break;
        case 0x100:
          // ignore arrow keys, insert key pastes or copies
          var key = m.WParam.ToInt32();
          if (key >= (Int32) Keys.Left && key <= (Int32) Keys.Down) return;
          if (key == (Int32) Keys.Insert) {
            // Shift+Insert sends the clipboard text, showing it through AddText first when
            // LocalEcho is on; the message never reaches base.WndProc, so the box does not paste
            // it itself.
            if (ModifierKeys.HasFlag(Keys.Shift)) {
              if (Clipboard.ContainsText()) {
                var txt = Clipboard.GetText();
                if (LocalEcho) AddText(txt);
                SendText(txt);
              }
            } else if (ModifierKeys.HasFlag(Keys.Control))  {
              // Ctrl+Insert copies only the last line: for Text "ab\r\ncd", i is 4 and sub is
              // "cd"; an empty last line clears the clipboard.
              var i = Text.LastIndexOf('\n') + 1;
              var n = Math.Min(Text.Length, Text.Length - i);
              var sub = Text.Substring(i, n);
              if (sub != String.Empty) Clipboard.SetText(sub);
              else Clipboard.Clear();
            }
            return;
          }
          break;
        case 0x102:
          // sent charcode
          Char ch = (Char) m.WParam.ToInt32();
          // The character is sent before any echo; with LocalEcho off the message is swallowed, so
          // nothing is typed into the box.
          SendChar(ch);
          if (LocalEcho) {
            if (FormatAsHex) {
              // Hex echo is written directly and the message swallowed; Enter with CRLFOut shows
              // "0d 0a ", matching what SendChar sends.
              Byte b = (Byte) ch;
              AppendText(b.ToString("x2") + " ");
              if (b == '\r' && CRLFOut) AppendText("0a ");
              return;
            }
            Int32 len = TextLength;
            // col is the 1-based column of the next character; with MaxLineLength 120 and 119
            // characters on the line, col is 120 and a line break is inserted first.
            Int32 col = len - Text.LastIndexOf('\n');
            if (col >= MaxLineLength && ch != '\r') Text += SysEnv.NewLine;
            // Backspace right after a line break is dropped, so typing cannot delete the break.
            if (len > 0 && ch == 8 && Text[len - 1] == '\n') return;
            SelectionStart = TextLength;
          }
          else return;
          break;
          
        case 0x202:
          // left mouse button up
          break;
        case 0x203:
          // left mouse button double click
          break;
      }
      base.WndProc(ref m);
    }

    private void SendChar(Char ch) {
      if (SendData != null) {
        switch (ch) {
          case '\r':
            if (CRLFOut) SendData(this, new SendEventArgs("\r\n"));
            else SendData(this, new SendEventArgs("\r"));
            break;
          default:
            SendData(this, new SendEventArgs(ch));
            break;
        }
      }
    }

    private void SendText(String text) {
      // Any CR becomes CRLF, and an existing "\r\n" stays one "\r\n".
      if (CRLFOut) text = text.Replace("\r\n", "\r").Replace("\r", "\r\n");
      if (SendData != null) SendData(this, new SendEventArgs(text));
    }

    private void AppendText(String text) {
      if (FormatAsHex) {
        while (text.Length > 0) {
          // Each pass fills the current line up to MaxLineLength, then breaks. For example, with
          // 117 characters on the line, "41 42 " puts "41 " there and "42 " on a new line. Leading
          // blanks are trimmed so a wrapped line never starts with a space.
          var w = LineWidth(Text);
          var n = MaxLineLength - w;
          text = text.TrimStart();
          if (text.Length > n) {
            base.AppendText(text.Substring(0, n));
            base.AppendText(SysEnv.NewLine);
            text = text.Remove(0, n);
          }
          else {
            base.AppendText(text);
            break;
          }
        }
      }
      else {
        var lines = text.Split('\n');
        foreach (var line in lines) {
          var s = line;
          // Split removes every '\n'; a piece ending in '\r' gets it back, so "a\r\nb" still shows
          // as two lines.
          if (s.Length > 0 && s[s.Length - 1] == '\r') s = s + '\n';
          while (s.Length > 0) {
            var w = LineWidth(Text);
            var n = MaxLineLength - w;
            // The line end takes no space, so it is never cut off from its line.
            if (s.TrimEnd('\r', '\n').Length > n) {
              base.AppendText(s.Substring(0, n));
              base.AppendText(SysEnv.NewLine);
              s = s.Remove(0, n);
            }
            else {
              base.AppendText(s);
              break;
            }
          }
        }
      }
      SelectionStart = TextLength;
      ScrollToCaret();
    }

    private void AddText(String text) {
      // exch lists non-ASCII letters shown as they are; any other character below space or above
      // '~' becomes '.'.
      var exch = new Char[] {
        'Ä',
        'Ö',
        'Ü',
        'ä',
        'ö',
        'ü',
        'ß'
      };
      var add = "";
      var i = 0;
      while (i < text.Length) {
        // In hex mode every character, control characters included, becomes two hex digits and a
        // space; the cast keeps only the low 8 bits.
        if (FormatAsHex) {
          Byte b = (Byte) text[i++];
          add += b.ToString("x2") + " ";
        }
        else {
          Char c = text[i++];
          switch (c) {
            case '\t':
            case '\n':
              break;
            case '\r':
              // With CRLFIn a received CR is shown as CR plus LF, so text ending lines with CR
              // alone still starts new lines.
              if (CRLFIn) {
                add += c.ToString();
                c = '\n';
              }
              break;
            case '\f':
              // Form feed clears the display and drops the text gathered so far.
              Text = "";
              add = "";
              continue;
            case '\b':
              // Pending text is flushed first so backspace removes the last character actually
              // shown.
              AppendText(add);
              if (TextLength > 0) Text = Text.Substring(0, TextLength - 1);
              add = "";
              continue;
            default:
              if (c < 32 || (c > '~' && !exch.Contains(c))) c = '.';
              break;
          }
          add += c.ToString();
        }
      }
      AppendText(add);
    }

    /// <summary>
    /// May be called from any thread; another thread passes it on to the UI thread. The text is
    /// buffered under the lock, and the timer later flushes it in one piece.
    /// </summary>
    public void Append(String text) {
      if (InvokeRequired) { BeginInvoke(new Action<String>(Append), text); return; }
      lock (AppendLock) {
        AppendTimer.Enabled = true;
        AppendBuffer.Append(text);
      }
    }

    private void OnAppendBuffer(Object sender, EventArgs e) {
      // The length check only skips empty ticks; copy, timer stop and clear happen together under
      // the lock so text appended between them is not lost.
      if (AppendBuffer.Length > 0) {
        string append;
        lock (AppendLock) {
          append = AppendBuffer.ToString();
          AppendTimer.Enabled = false;
          AppendBuffer.Clear();
        }
        AddText(append);
      }
    }

    private void OnContextMenuOpening(object sender, CancelEventArgs e) {
      var hasText = Text != String.Empty;
      CopyMenuItem.Enabled = hasText;
      ClearMenuItem.Enabled = hasText;
    }

    private void OnPasteContentClick(Object sender, EventArgs e) {
      var text = Clipboard.GetText();
      if (LocalEcho) AddText(text);
      SendText(text);
    }

    private void OnCopyContentClick(Object sender, EventArgs e) {
      if (Text != String.Empty) Clipboard.SetText(Text);
    }

    private void OnClearContentClick(Object sender, EventArgs e) {
      Clear();
    }

    /// <summary>
    /// Width of the last line, counting characters after the final NewLine, whose CR LF pair the -2
    /// skips: "ab\r\ncde" gives 3.
    /// </summary>
    internal static Int32 LineWidth(String lines) {
      var i = lines.LastIndexOf(SysEnv.NewLine);
      if (i >= 0) return lines.Length - i - 2;
      return lines.Length;
    }
  }
}
