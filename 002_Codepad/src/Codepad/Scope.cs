/*
 * Records timed values on four channels and draws them as an oscilloscope trace below a toolbar.
 * Values reach the Channel objects through AddValue only while a recording runs, each stamped with
 * the current clock in milliseconds. The toolbar changes the time window, the shown channels and
 * dot drawing, and each change repaints. While recording, a 100 ms timer moves StartTime forward
 * and repaints. OnPaint draws the grid, then lets each Channel draw its own curve clipped to the
 * plot area, with its range labels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Codepad
{
    /// <summary>
    /// Oscilloscope pane: four channels (Channel.cs) that record the values the program sends
    /// (ESC A..D value CR) against time in milliseconds. The window shows TotalTime from
    /// StartTime on and follows the newest values while recording. Record raises StartRecording
    /// first; a handler that cancels it keeps the recording off.
    /// </summary>
    public class Scope : UserControl
    {
        public event CancelEventHandler StartRecording;

        /// <summary>
        /// Left edge of the visible window, on the Now clock; Record and Clear reset it, and the
        /// refresh timer moves it forward.
        /// </summary>
        public long StartTime { get; private set; }
        /// <summary>
        /// Width of the window in ms; the 10000 start matches TimeBox's first selection, index 2
        /// ("10 s").
        /// </summary>
        public long TotalTime { get; private set; } = 10000;

        /// <summary>
        /// Window widths in ms, in the same order as the TimeBox entries, so a combo index maps
        /// straight to an entry; LoadFromRegistry searches it to turn a saved width back into an
        /// index.
        /// </summary>
        private static readonly long[] TimeBases = { 1000, 5000, 10000, 30000, 60000, 300000 };
        /// <summary>
        /// One colour per channel A..D, used for the channel's curve, its range labels and its
        /// toolbar button text.
        /// </summary>
        private static readonly Color[] Colors = { Color.Crimson, Color.RoyalBlue, Color.ForestGreen, Color.DarkOrange };

        private Channel[] Channels = new Channel[4];
        private ToolStripButton[] ChannelButtons = new ToolStripButton[4];
        private ToolStripButton RecordButton;
        private ToolStripButton DotsButton;
        private ToolStripComboBox TimeBox;
        private ToolStrip Tools;
        private Timer RefreshTimer;
        private bool Recording;
        private bool Inverse;

        private static long Now
        {
            // Whole milliseconds of the local DateTime, e.g. 25 000 000 ticks give 2500 ms; stamps
            // and StartTime all use this clock, so only their differences matter.
            get { return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond; }
        }

        public Scope(Control parent)
        {
            Parent = parent;
            Dock = DockStyle.Fill;
            DoubleBuffered = true;
            ResizeRedraw = true;

            Tools = new ToolStrip();
            Tools.GripStyle = ToolStripGripStyle.Hidden;
            Tools.Renderer = new ToolStripProfessionalRenderer(new Themes.ThemeColorTable());
            RecordButton = new ToolStripButton("Record");
            RecordButton.Click += OnRecordClick;
            Tools.Items.Add(RecordButton);
            Tools.Items.Add(new ToolStripButton("Clear", null, OnClearClick));
            Tools.Items.Add(new ToolStripSeparator());
            TimeBox = new ToolStripComboBox();
            TimeBox.DropDownStyle = ComboBoxStyle.DropDownList;
            TimeBox.Items.AddRange(new object[] { "1 s", "5 s", "10 s", "30 s", "1 min", "5 min" });
            // The selection is made before the handler is attached, so this does not call
            // OnTimeBaseChange and TotalTime keeps its 10000 start.
            TimeBox.SelectedIndex = 2;
            TimeBox.SelectedIndexChanged += OnTimeBaseChange;
            Tools.Items.Add(TimeBox);
            Tools.Items.Add(new ToolStripSeparator());
            for (int n = 0; n < 4; n++)
            {
                // Channel n gets number n, which OnPaint uses to place that channel's range
                // labels.
                Channels[n] = new Channel(this, n, Colors[n]);
                ChannelButtons[n] = new ToolStripButton("ABCD".Substring(n, 1));
                ChannelButtons[n].ForeColor = Colors[n];
                ChannelButtons[n].CheckOnClick = true;
                ChannelButtons[n].Checked = true;
                // CheckedChanged is attached after Checked is set, so this first state does not
                // call OnChannelChange.
                ChannelButtons[n].CheckedChanged += OnChannelChange;
                Tools.Items.Add(ChannelButtons[n]);
            }
            DotsButton = new ToolStripButton("Dots");
            DotsButton.CheckOnClick = true;
            DotsButton.CheckedChanged += OnChannelChange;
            Tools.Items.Add(DotsButton);
            Controls.Add(Tools);

            RefreshTimer = new Timer();
            // The timer is started and stopped only by OnRecordClick, so it ticks just while a
            // recording runs.
            RefreshTimer.Interval = 100;
            RefreshTimer.Tick += OnRefreshTimer;
        }

        /// <summary>
        /// True gives a black plot area with darker grid lines; setting it repaints at once.
        /// </summary>
        public bool InverseView
        {
            get { return Inverse; }
            set
            {
                Inverse = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Values arriving while no recording runs, or for a channel above 3, are dropped.
        /// </summary>
        public void AddValue(byte channel, double value)
        {
            if (Recording && channel < Channels.Length)
            {
                Channels[channel].AddValue(Now, value);
            }
        }

        public void LoadFromRegistry(string name)
        {
            var reg = new RegSection(name);
            // The saved width (10000 if none) is looked up in TimeBases; a width not in the table,
            // e.g. 15000, gives -1 and falls back to index 2. A changed selection sets TotalTime
            // through OnTimeBaseChange.
            int index = Array.IndexOf(TimeBases, (long)reg.GetInteger("TimeBase", 10000));
            TimeBox.SelectedIndex = index >= 0 ? index : 2;
            DotsButton.Checked = reg.GetBool("ShowDots", false);
            for (int n = 0; n < 4; n++)
            {
                // A channel is shown only when its stored value is exactly 1; a changed Checked
                // state calls OnChannelChange, which passes it on to the channel.
                ChannelButtons[n].Checked = reg.GetInteger("Channel" + "ABCD".Substring(n, 1), 1) == 1;
            }
            reg.Close();
        }

        public void SaveToRegistry(string name)
        {
            var reg = new RegSection(name);
            // TotalTime is stored as it is, in ms, the form LoadFromRegistry looks up in
            // TimeBases.
            reg.SetInteger("TimeBase", (int)TotalTime);
            reg.SetBool("ShowDots", DotsButton.Checked);
            for (int n = 0; n < 4; n++)
            {
                reg.SetInteger("Channel" + "ABCD".Substring(n, 1), ChannelButtons[n].Checked ? 1 : 0);
            }
            reg.Close();
        }

        private void OnRecordClick(object sender, EventArgs e)
        {
            if (!Recording)
            {
                var args = new CancelEventArgs();
                StartRecording?.Invoke(this, args);
                // On a veto the method returns before the curves are cleared or the button
                // changes, so the pane stays as it was.
                if (args.Cancel)
                {
                    return;
                }
                // A new recording wipes the old curves and starts the window at the current time.
                foreach (var channel in Channels)
                {
                    channel.Clear();
                }
                StartTime = Now;
                Recording = true;
                RefreshTimer.Start();
            }
            else
            {
                Recording = false;
                RefreshTimer.Stop();
            }
            // Reached on start and on stop; only a cancelled start skips it.
            RecordButton.Text = Recording ? "Stop" : "Record";
            RecordButton.Checked = Recording;
            Invalidate();
        }

        private void OnClearClick(object sender, EventArgs e)
        {
            // Clearing leaves the recording state alone; while recording, new values keep arriving
            // from the new StartTime.
            foreach (var channel in Channels)
            {
                channel.Clear();
            }
            StartTime = Now;
            Invalidate();
        }

        private void OnTimeBaseChange(object sender, EventArgs e)
        {
            TotalTime = TimeBases[TimeBox.SelectedIndex];
            Invalidate();
        }

        private void OnChannelChange(object sender, EventArgs e)
        {
            // All buttons are read at once, so one handler serves every channel button and Dots.
            for (int n = 0; n < 4; n++)
            {
                Channels[n].Enabled = ChannelButtons[n].Checked;
                Channels[n].ShowDots = DotsButton.Checked;
            }
            Invalidate();
        }

        private void OnRefreshTimer(object sender, EventArgs e)
        {
            // The window scrolls so the newest time stays at its right edge.
            if (Now > StartTime + TotalTime)
            {
                // E.g. with TotalTime 10000 and StartTime 0, at Now = 12500 the window moves to
                // start at 2500.
                StartTime = Now - TotalTime;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Plot area under the toolbar; one pixel comes off width and height so the grid lines
            // drawn at Right and Bottom stay inside the control. A control too small for it paints
            // nothing.
            var bounds = new Rectangle(0, Tools.Height, ClientSize.Width - 1, ClientSize.Height - Tools.Height - 1);
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            var graphics = e.Graphics;
            var grid = new Pen(Inverse ? Color.FromArgb(60, 60, 60) : Color.FromArgb(220, 220, 220));
            graphics.FillRectangle(new SolidBrush(Inverse ? Color.Black : BackColor), bounds);
            // Ten divisions across the time window and eight from bottom to top.
            for (int i = 0; i <= 10; i++)
            {
                // Integer math spaces the lines evenly: with Width 500, i = 3 gives x = Left +
                // 150.
                int x = bounds.Left + bounds.Width * i / 10;
                graphics.DrawLine(grid, x, bounds.Top, x, bounds.Bottom);
            }
            for (int i = 0; i <= 8; i++)
            {
                int y = bounds.Top + bounds.Height * i / 8;
                graphics.DrawLine(grid, bounds.Left, y, bounds.Right, y);
            }

            // Clipping keeps curves and labels that reach past the plot area's edges inside it.
            graphics.SetClip(bounds);
            foreach (var channel in Channels)
            {
                channel.DrawCurve(graphics, bounds);
                // Each enabled channel shows its range: the maximum at the top, the minimum at the
                // bottom, side by side in the channel's colour.
                if (channel.Enabled)
                {
                    var brush = new SolidBrush(channel.LineColor);
                    // Labels sit 70 pixels apart by channel number, so channel C (number 2) starts
                    // at Left + 144.
                    int x = bounds.Left + 4 + channel.Number * 70;
                    graphics.DrawString(channel.MaxValue, Font, brush, x, bounds.Top + 2);
                    graphics.DrawString(channel.MinValue, Font, brush, x, bounds.Bottom - Font.Height - 2);
                }
            }
            graphics.ResetClip();
        }
    }
}
