/*
 * Shows a device's inputs, outputs, clock, drives, timers, counters and registers as a collapsible
 * two-column list, and exchanges values with the device through request events. A fixed property
 * tree is built once. A one-shot refresh timer flattens the tree's visible, expanded part into
 * Items whenever something changes. A request timer runs only while Active is true and asks for
 * one expanded group per tick through ReadRequest; replies come in through the Set methods, which
 * write display text into nodes and start the refresh timer again. Confirmed edit dialogs send
 * their values out through WriteRequest, and both events are posted to Parent with BeginInvoke.
 */
namespace Codepad
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;

    /// <summary>
    /// After each rebuild Items[0] is the header string and every later item is a Property, so code
    /// that hit-tests or reads rows skips index 0 or checks the type.
    /// </summary>
    internal class SetupGridView : FastListBox
    {
        /// <summary>
        /// Raised, posted through Parent, with a kind, a start index and a count for each group the
        /// request timer wants read; answers are taken in through the Set methods.
        /// </summary>
        public RequestEventHandler ReadRequest;
        /// <summary>
        /// Raised through Parent with a kind, an index and the values from an edit dialog once the
        /// user confirms it.
        /// </summary>
        public RequestEventHandler WriteRequest;

        /// <summary>
        /// Row height from the last OnMeasureItem call, reused by OnMouseDown to size the expander
        /// hit area.
        /// </summary>
        private int LineHeight;
        /// <summary>
        /// True from a left press on the header's splitter zone until a button is released; while
        /// it is set, mouse moves drag Column.
        /// </summary>
        private bool MoveSplitter;
        /// <summary>
        /// Enabled only through Active; each tick sends at most one read request.
        /// </summary>
        private System.Windows.Forms.Timer RequestTimer;
        /// <summary>
        /// One-shot: started after any change to the tree and stopped by its own handler, so
        /// several Starts before a tick give a single rebuild.
        /// </summary>
        private System.Windows.Forms.Timer RefreshTimer;
        /// <summary>
        /// Root of the tree built once in the constructor; the public Property fields below point
        /// into it.
        /// </summary>
        private PropertyList Properties = null;
        protected System.Windows.Forms.ToolStripMenuItem CloseAllMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem OpenPropertyMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem ClosePropertyMenuItem;

        /// <summary>
        /// Group nodes, plus the three clock rows, kept for direct access by the request timer and
        /// the Set methods.
        /// </summary>
        public Property Adcs = null;
        public Property Pwms = null;
        public Property Ports = null;
        public Property Timers = null;
        public Property Counters = null;
        public Property Registers = null;
        public Property Drives = null;
        public Property Clock = null;
        public Property Date = null;
        public Property Time = null;
        public Property Dow = null;

        /// <summary>
        /// Left column width in pixels, which is the splitter between names and values; the
        /// constructor replaces the 200 default with half the width.
        /// </summary>
        private int Column0 = 200;
        /// <summary>
        /// Builds the context menu and the tree and schedules the first rebuild; reading stays off
        /// until Active is set to true.
        /// </summary>
        public SetupGridView(Control parent)
        {
            Parent = parent;
            Dock = DockStyle.Fill;

            DrawMode = DrawMode.OwnerDrawVariable;
            BackColor = SystemColors.Window;
            BorderStyle = BorderStyle.None;
            SelectionMode = SelectionMode.One;
            Visible = true;
            ResizeRedraw = true;
            HorizontalScrollbar = true;

            RefreshTimer = new System.Windows.Forms.Timer();
            RefreshTimer.Interval = 10;
            RefreshTimer.Tick += new System.EventHandler(this.OnRefreshTimer);
            RequestTimer = new System.Windows.Forms.Timer();
            RequestTimer.Interval = 90;
            RequestTimer.Tick += new System.EventHandler(this.OnRequestTimer);

            OpenPropertyMenuItem = new ToolStripMenuItem("&Open Group");
            OpenPropertyMenuItem.Click += new EventHandler(OnOpenSelectionClick);
            OpenPropertyMenuItem.ImageTransparentColor = Color.White;
            OpenPropertyMenuItem.Padding = new Padding(0, 1, 0, 1);
            OpenPropertyMenuItem.Margin = new Padding(0, 1, 0, 1);

            ClosePropertyMenuItem = new ToolStripMenuItem("&Close Group");
            ClosePropertyMenuItem.Click += new EventHandler(OnCloseSelectionClick);
            ClosePropertyMenuItem.ImageTransparentColor = Color.White;
            ClosePropertyMenuItem.Padding = new Padding(0, 1, 0, 1);
            ClosePropertyMenuItem.Margin = new Padding(0, 1, 0, 1);

            CloseAllMenuItem = new ToolStripMenuItem("Close &All");
            CloseAllMenuItem.Click += new EventHandler(OnCloseAllClick);
            CloseAllMenuItem.ImageTransparentColor = Color.White;
            CloseAllMenuItem.Padding = new Padding(0, 1, 0, 1);
            CloseAllMenuItem.Margin = new Padding(0, 1, 0, 1);

            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Items.Add(OpenPropertyMenuItem);
            ContextMenuStrip.Items.Add(ClosePropertyMenuItem);
            ContextMenuStrip.Items.Add("-");
            ContextMenuStrip.Items.Add(CloseAllMenuItem);
            ContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
            ContextMenuStrip.Renderer = new ToolStripProfessionalRenderer(new Themes.ThemeColorTable());
            ContextMenuStrip.ImageScalingSize = new Size(16, 16);

            // The tree must exist before RefreshTimer's first tick, which flattens it into Items.
            Properties = BuildPropertyTree();
            RefreshTimer.Start();

            Column = Width / 2;
        }

        /// <summary>
        /// Builds the fixed tree. Each group's children get indexes 0..n-1, which are sent as the
        /// request index, except that registers carry their absolute number; top-level groups get
        /// index 0.
        /// </summary>
        private PropertyList BuildPropertyTree()
        {
            var properties = new PropertyList(null);
            Property register = null;

            int x = 0;

            Adcs = properties.AddProperty(PropertyKind.Adc, "Adcs", 0);
            for (int i = 0; i < 10; i++)
            {
                Adcs.Nodes.AddProperty(PropertyKind.Adc, "Adc" + i.ToString(), i);
            }

            Ports = properties.AddProperty(PropertyKind.Port, "Ports", 0);
            for (int i = 0; i < 6; i++)
            {
                Ports.Nodes.AddProperty(PropertyKind.Port, "Port" + i.ToString(), i);
            }

            Pwms = properties.AddProperty(PropertyKind.Pwm, "Pwms", 0);
            for (int i = 0; i < 7; i++)
            {
                Pwms.Nodes.AddProperty(PropertyKind.Pwm, "Pwm" + i.ToString(), i);
            }

            // Children are added as Day, Date, Time, so Nodes[0..2] hold them in that order while
            // their indexes run 2, 1, 0; SetDateTime and the clock dialog rely on this order.
            Clock = properties.AddProperty(PropertyKind.DateTime, "Clock", 0);
            Dow = Clock.Nodes.AddProperty(PropertyKind.DateTime, "Day", 2);
            Date = Clock.Nodes.AddProperty(PropertyKind.DateTime, "Date", 1);
            Time = Clock.Nodes.AddProperty(PropertyKind.DateTime, "Time", 0);

            // Two drives, each with four children; SetDrive and EnterValue address them by
            // position 0..3 as Move, Speed, Slope, Position.
            Drives = properties.AddProperty(PropertyKind.Drive, "Drives", 0);
            for (int i = 0; i < 2; i++)
            {
                var drive = Drives.Nodes.AddProperty(PropertyKind.Drive, "Drive" + i.ToString(), i);
                drive.Nodes.AddProperty(PropertyKind.Drive, "Move", 0);
                drive.Nodes.AddProperty(PropertyKind.Drive, "Speed", 1);
                drive.Nodes.AddProperty(PropertyKind.Drive, "Slope", 2);
                drive.Nodes.AddProperty(PropertyKind.Drive, "Position", 3);
            }

            Timers = properties.AddProperty(PropertyKind.Timer, "Timers", 0);
            for (int i = 0; i < 10; i++)
            {
                Timers.Nodes.AddProperty(PropertyKind.Timer, "Timer" + i.ToString(), i);
            }

            Counters = properties.AddProperty(PropertyKind.Counter, "Counters", 0);
            for (int i = 0; i < 10; i++)
            {
                Counters.Nodes.AddProperty(PropertyKind.Counter, "Counter" + i.ToString(), i);
            }

            // 2000 registers in 200 groups of ten. A group's index is x, which equals i at that
            // point and so is its first register's number; for example the third group is named
            // "Regs[20..29]" with index 20.
            Registers = properties.AddProperty(PropertyKind.Register, "Registers", 0);
            for (int i = 0; i < 2000;)
            {
                var node = Registers.Nodes.AddProperty(PropertyKind.Register, "Regs[" + i.ToString() + ".." + (i + 9).ToString() + "]", x);
                for (int j = 0; j < 10; j++, i++)
                {
                    var reg = node.Nodes.AddProperty(PropertyKind.Register, "Regs[" + i.ToString() + "]", x++);

                    // Chains every register to the next one through Next across group boundaries,
                    // so Regs[9].Next is Regs[10].
                    if (register != null)
                    {
                        register.Next = reg;
                        register = register.Next;
                    }
                    else
                    {
                        register = reg;
                    }
                }
            }

            return properties;
        }

        /// <summary>
        /// Depth-first walk that adds each visible node and, only for expanded groups, its children
        /// right after it, giving the on-screen order; collapsed subtrees keep their own Expanded
        /// flags but add no rows.
        /// </summary>
        private void AddProperties(PropertyList properties)
        {
            foreach (var node in properties)
            {
                if (node.Visible)
                {
                    Items.Add(node);

                    if (node.HasNodes && node.Expanded)
                    {
                        AddProperties(node.Nodes);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds Items from the tree. Selection and scroll position are restored by index, not
        /// by item, and only if the new list is long enough; a previous index of -1 passes the
        /// check and leaves nothing selected.
        /// </summary>
        private void OnRefreshTimer(object sender, EventArgs e)
        {
            int oldIndex = SelectedIndex;
            int oldTopIndex = TopIndex;
            // Stopping first makes the timer one-shot, so a later Start from any handler schedules
            // exactly one more rebuild.
            RefreshTimer.Stop();

            // BeginUpdate and EndUpdate bracket the clear-and-refill so the list is not repainted
            // half built.
            BeginUpdate();
            Items.Clear();

            // The '=' splits the header like any item: " Variable" lands in the left column and "
            // Value" in the right.
            Items.Add(" Variable= Value");
            AddProperties(Properties);

            if (Items.Count > oldIndex) { SelectedIndex = oldIndex; }
            if (Items.Count > oldTopIndex) { TopIndex = oldTopIndex; }

            EndUpdate();
        }

        /// <summary>
        /// Turns reading on or off; setting it to true also invalidates the whole tree before the
        /// next tick.
        /// </summary>
        public bool Active
        {
            get
            {
                return RequestTimer.Enabled;
            }
            set
            {
                RequestTimer.Enabled = value;

                if (value == true)
                {
                    Properties.Invalidate(true);
                }
            }
        }

        /// <summary>
        /// Sends at most one read per tick, to the first expanded group whose Updated flag is
        /// false, in the order ADC, PWM, port, clock, drives, timers, counters, register groups,
        /// and then marks that group Updated. Nothing is read unless Parent exists and this control
        /// is child 0 of Parent's Controls, the front of its z-order.
        /// </summary>
        private void OnRequestTimer(object sender, EventArgs e)
        {
            if (Parent != null)
            {
                if (Parent.Controls != null)
                {
                    if (Parent.Controls.GetChildIndex(this) == 0)
                    {
                        if (Adcs.Expanded == true && Adcs.Updated == false)
                        {
                            DoReadRequest(DataKind.Adc, 0, Adcs.Nodes.Count);
                            Adcs.Updated = true;
                            return;
                        }
                        else if (Pwms.Expanded == true && Pwms.Updated == false)
                        {
                            DoReadRequest(DataKind.Pwm, 0, Pwms.Nodes.Count);
                            Pwms.Updated = true;
                            return;
                        }
                        else if (Ports.Expanded == true && Ports.Updated == false)
                        {
                            DoReadRequest(DataKind.Port, 0, Ports.Nodes.Count);
                            Ports.Updated = true;
                            return;
                        }
                        else if (Clock.Expanded == true && Clock.Updated == false)
                        {
                            DoReadRequest(DataKind.DateTime, 0, Clock.Nodes.Count);
                            Clock.Updated = true;
                            return;
                        }
                        else if (Drives.Expanded == true)
                        {
                            int i = 0;
                            foreach (var drive in Drives.Nodes)
                            {
                                if (drive.Expanded == true && drive.Updated == false)
                                {
                                    DoReadRequest(DataKind.Drive, i, drive.Nodes.Count);
                                    drive.Updated = true;
                                    return;
                                }
                                i++;
                            }
                        }

                        // Runs only when none of the groups above issued a request, since each of
                        // those returns.
                        if (Timers.Expanded == true && Timers.Updated == false)
                        {
                            DoReadRequest(DataKind.Timer, 0, Timers.Nodes.Count);
                            Timers.Updated = true;
                            return;
                        }
                        else if (Counters.Expanded == true && Counters.Updated == false)
                        {
                            DoReadRequest(DataKind.Counter, 0, Counters.Nodes.Count);
                            Counters.Updated = true;
                            return;
                        }
                        else if (Registers.Expanded == true)
                        {
                            int x = 0;
                            foreach (var group in Registers.Nodes)
                            {
                                if (group.Expanded == true && group.Updated == false)
                                {
                                    DoReadRequest(DataKind.Register, x, group.Nodes.Count);
                                    group.Updated = true;
                                    return;
                                }
                                x += group.Nodes.Count;
                            }
                        }

                        // Reached only when no expanded group is waiting.
                        Properties.Invalidate(true);
                    }
                }
            }
        }

        /// <summary>
        /// index is cast to ushort and count to byte for the event args; register indexes up to
        /// 1999 and counts up to 10 used here fit those types.
        /// </summary>
        private void DoReadRequest(DataKind kind, int index = 0, int count = 10)
        {
            if (ReadRequest != null)
            {
                var trigger = new RequestEventHandler(ReadRequest);
                var e = new RequestEventArgs(kind, (ushort)index, (byte)count);
                // BeginInvoke returns at once; the handler runs later from Parent's message loop.
                Parent.BeginInvoke(trigger, this, e);
            }
        }

        /// <summary>
        /// Writes values into consecutive ADC rows starting at index. A block that would run past
        /// the last row is dropped whole: index 8 with three values gives 11 &gt; 10, so nothing
        /// changes and no refresh starts.
        /// </summary>
        public void SetAdc(int index, int[] values)
        {
            if ((index + values.Length) <= Adcs.Nodes.Count)
            {
                foreach (var value in values)
                {
                    Adcs.Nodes[index++].Value = value.ToString();
                }
                RefreshTimer.Start();
            }
        }

        /// <summary>
        /// Same range rule as SetAdc over the seven PWM rows.
        /// </summary>
        public void SetPwm(int index, int[] values)
        {
            if ((index + values.Length) <= Pwms.Nodes.Count)
            {
                foreach (var value in values)
                {
                    Pwms.Nodes[index++].Value = value.ToString();
                }
                RefreshTimer.Start();
            }
        }

        /// <summary>
        /// Each value packs flags in its upper 16 bits and the port bits in the lower 16:
        /// 0x000300A5 gives Flags 3 and the text "%0000 0000 1010 0101". The flags become the mask
        /// of the port edit dialog.
        /// </summary>
        public void SetPort(int index, int[] values)
        {
            if ((index + values.Length) <= Ports.Nodes.Count)
            {
                foreach (var value in values)
                {
                    Property node = Ports.Nodes[index++];

                    ushort flags = (ushort)(value >> 16);
                    ushort bits = (ushort)(value & 0xffff);
                    node.Flags = flags;
                    node.Value = ToBinary(bits);
                }
                RefreshTimer.Start();
            }

            // Builds the text from the lowest bit up by prepending each digit; after the 4th, 8th
            // and 12th digits a space goes in front, and after the 16th a '%', so the groups of
            // four read most significant first.
            string ToBinary(ushort value)
            {
                string result = "";
                int bit = 0;
                while (bit++ < 16)
                {
                    result = ((value % 2) == 1 ? "1" : "0") + result;
                    if (bit == 16)
                    {
                        result = "%" + result;
                    }
                    else if ((bit % 4) == 0)
                    {
                        result = " " + result;
                    }
                    value /= 2;
                }
                return result;
            }
        }

        /// <summary>
        /// Only index is range-checked. values must have exactly as many entries as the drive has
        /// children, four, or the rows stay unchanged, though a refresh is still started.
        /// </summary>
        public void SetDrive(int index, int[] values)
        {
            if (index < Drives.Nodes.Count)
            {
                var drive = Drives.Nodes[index];
                if (drive.Nodes.Count == values.Length)
                {
                    drive.Nodes[0].Value = values[0].ToString();
                    drive.Nodes[1].Value = values[1].ToString();
                    drive.Nodes[2].Value = values[2].ToString();
                    drive.Nodes[3].Value = values[3].ToString();
                }
                RefreshTimer.Start();
            }
        }

        /// <summary>
        /// Each value is divided by 1000 and shown with three decimals, so 1500 becomes "1.500";
        /// the en-US culture fixes '.' as the separator whatever the user's locale.
        /// </summary>
        public void SetTimer(int index, int[] values)
        {
            if ((index + values.Length) <= Timers.Nodes.Count)
            {
                foreach (var value in values)
                {
                    double v = value / 1000.0;
                    var culture = new System.Globalization.CultureInfo("en-US");
                    Timers.Nodes[index++].Value = v.ToString("0.000", culture);
                }
                RefreshTimer.Start();
            }
        }

        /// <summary>
        /// Same range rule as SetAdc over the ten counter rows.
        /// </summary>
        public void SetCounter(int index, int[] values)
        {
            if ((index + values.Length) <= Counters.Nodes.Count)
            {
                foreach (var value in values)
                {
                    Counters.Nodes[index++].Value = value.ToString();
                }
                RefreshTimer.Start();
            }
        }

        /// <summary>
        /// index must be exactly the first register of a group, a multiple of ten with this tree,
        /// and is then made relative to that group. Index 20 with ten values fills "Regs[20..29]";
        /// index 25 matches no group and changes nothing, and a block running past the group's end
        /// is dropped.
        /// </summary>
        public void SetRegister(int index, int[] values)
        {
            int i = 0;
            foreach (var group in Registers.Nodes)
            {
                if (index == i)
                {
                    index -= i;
                    if ((index + values.Length) <= group.Nodes.Count)
                    {
                        foreach (var value in values)
                        {
                            group.Nodes[index++].Value = value.ToString();
                        }
                        RefreshTimer.Start();
                    }
                    break;
                }
                i += group.Nodes.Count;
            }
        }

        /// <summary>
        /// values must hold three entries, in the order time, date, weekday; each is decoded to
        /// text and stored in the Clock row that shows it.
        /// </summary>
        public void SetDateTime(int index, int[] values)
        {
            // 0 is Sunday through 6 for Saturday; any other number yields an empty string.
            string DecodeDay(int day)
            {
                switch (day)
                {
                    case 0: return "Sunday";
                    case 1: return "Monday";
                    case 2: return "Tuesday";
                    case 3: return "Wednesday";
                    case 4: return "Thursday";
                    case 5: return "Friday";
                    case 6: return "Saturday";
                    default: return "";
                }
            }

            // Seconds since midnight become hh:mm:ss, so 3725 gives 01:02:05; values outside one
            // day show "invalid time".
            string DecodeTime(int time)
            {
                if (time >= 0 && time <= 86399)
                {
                    byte s = (byte)(time % 60);
                    byte m = (byte)((time % 3600) / 60);
                    byte h = (byte)(time / 3600);
                    return string.Format("{0:00}:{1:00}:{2:00}", h, m, s);
                }
                return "invalid time";
            }

            // Seconds counted from the start of 2000 become dd.MM.yyyy: the time of day is cut
            // off, then whole years and whole months are subtracted, and the remainder is the day
            // offset. Every year divisible by four counts as a leap year. Trace: 5097600 seconds
            // is 59 days; January takes 31, leaving 28, which is less than February 2000's 29, so
            // the result is 29.02.2000.
            string DecodeDate(int date)
            {
                byte[] days_month = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
                if (date >= 0 && date <= 2145916799)
                {
                    int days = (date - (date % 86400)) / 86400;
                    int year = 2000;
                    int month = 1;
                    int day = 1;
                    int count;
                    while (days >= 365)
                    {
                        count = (year % 4 != 0) ? 365 : 366;
                        if (count <= days)
                        {
                            days -= count;
                            year++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Stops with fewer than 28 days left, since no month is shorter, or as soon as
                    // the current month is longer than what remains.
                    while (days >= 28)
                    {
                        count = days_month[month - 1];
                        if (month == 2 && year % 4 == 0)
                        {
                            count++;
                        }
                        if (count <= days)
                        {
                            days -= count;
                            month++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    day += days;

                    return string.Format("{0:00}.{1:00}.{2:0000}", day, month, year);
                }
                return "invalid date";
            }

            // The node order is Day, Date, Time while the incoming order is time, date, weekday,
            // hence the crossed indexes.
            if (Clock.Nodes.Count == values.Length)
            {
                Clock.Nodes[0].Value = DecodeDay(values[2]);
                Clock.Nodes[1].Value = DecodeDate(values[1]);
                Clock.Nodes[2].Value = DecodeTime(values[0]);
                RefreshTimer.Start();
            }
        }

        /// <summary>
        /// Opens an edit dialog for a leaf row according to its kind and, if the user confirms,
        /// posts the result through WriteRequest. Kinds without a branch, such as ADC rows, open
        /// nothing.
        /// </summary>
        void EnterValue(Property property)
        {
            // The dialog limits PWM values to 0..10000.
            if (property.Kind == PropertyKind.Pwm)
            {
                var dialog = new ValueDialog(false, false, false);
                dialog.Text = "Assign To Pwm" + property.Index.ToString();
                dialog.Init = property.Value;
                dialog.Max = 10000;
                dialog.Min = 0;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    DoWriteRequest(DataKind.Pwm, property.Index, dialog.Value);
                }
                return;
            }

            // The current bit text and the port's Flags, taken from the upper half of the last
            // read, are handed to the dialog as its initial value and mask.
            if (property.Kind == PropertyKind.Port)
            {
                var dialog = new PortDialog();
                dialog.Text = "Assign To Port" + property.Index.ToString();
                dialog.Init = property.Value;
                dialog.Mask = property.Flags;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    DoWriteRequest(DataKind.Port, property.Index, dialog.Value);
                }
                return;
            }

            // Whichever of the four drive rows was chosen, the dialog shows all four values of its
            // parent drive, and the write goes to the drive's index, not the row's.
            if (property.Kind == PropertyKind.Drive)
            {
                var dialog = new DriveDialog();
                var drive = property.Parent;
                dialog.Text = "Assign to Drive" + drive.Index.ToString();
                dialog.Move = drive.Nodes[0].Value;
                dialog.Speed = drive.Nodes[1].Value;
                dialog.Slope = drive.Nodes[2].Value;
                dialog.Position = drive.Nodes[3].Value;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    DoWriteRequest(DataKind.Drive, drive.Index, dialog.Value);
                }
                return;
            }

            if (property.Kind == PropertyKind.Timer)
            {
                var dialog = new ValueDialog(true, false, false);
                dialog.Text = "Assign To Timer" + property.Index.ToString();
                dialog.Init = property.Value;
                dialog.Max = int.MaxValue;
                dialog.Min = 0;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    DoWriteRequest(DataKind.Timer, property.Index, dialog.Value);
                }
                return;
            }

            if (property.Kind == PropertyKind.Counter)
            {
                var dialog = new ValueDialog(false, true, false);
                dialog.Text = "Assign To Counter" + property.Index.ToString();
                dialog.Init = property.Value;
                dialog.Max = int.MaxValue;
                dialog.Min = int.MinValue;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    DoWriteRequest(DataKind.Counter, property.Index, dialog.Value);
                }
                return;
            }

            if (property.Kind == PropertyKind.Trigger)
            {
                var dialog = new ValueDialog(false, false, false);
                dialog.Text = "Assign To Trigger" + property.Index.ToString();
                dialog.Init = property.Value;
                dialog.Max = int.MaxValue;
                dialog.Min = int.MinValue;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    DoWriteRequest(DataKind.Trigger, property.Index, dialog.Value);
                }
                return;
            }

            // The range runs from short.MinValue to ushort.MaxValue, so both signed and unsigned
            // 16-bit entries pass. The dialog gets the register's index and its Values rather than
            // its Value.
            if (property.Kind == PropertyKind.Register)
            {
                var dialog = new RegisterDialog();
                dialog.Text = "Assign To Regs[" + property.Index.ToString() + "]";
                dialog.Index = property.Index;
                dialog.Init = property.Values;
                dialog.Max = ushort.MaxValue;
                dialog.Min = short.MinValue;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    DoWriteRequest(DataKind.Register, property.Index, dialog.Value);
                }
                return;
            }

            // The dialog is filled from Nodes[1] and Nodes[2] whichever clock row was chosen. Its
            // value is time, date and weekday, written from the clock's own index as they are read.
            if (property.Kind == PropertyKind.DateTime)
            {
                var dialog = new DateTimeDialog();
                dialog.Text = "Assign To Clock";
                dialog.Date = Clock.Nodes[1].Value;
                dialog.Time = Clock.Nodes[2].Value;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    DoWriteRequest(DataKind.DateTime, Clock.Index, dialog.Value);
                }
                return;
            }
        }

        /// <summary>
        /// Same posting pattern as DoReadRequest; index is cast to ushort and values are passed on
        /// as the dialog returned them.
        /// </summary>
        private void DoWriteRequest(DataKind kind, int index, int[] values)
        {
            if (WriteRequest != null)
            {
                var trigger = new RequestEventHandler(WriteRequest);
                var e = new RequestEventArgs(kind, (ushort)index, values);
                Parent.BeginInvoke(trigger, this, e);
            }
        }

        /// <summary>
        /// Setting a new width repaints the whole list at once; setting the same width does
        /// nothing.
        /// </summary>
        public int Column
        {
            get
            {
                return Column0;
            }
            set
            {
                if (Column0 != value)
                {
                    Column0 = value;
                    this.Refresh();
                }
            }
        }
        /// <summary>
        /// Every row gets the height of "Wg", which covers ascenders and descenders, plus 2 pixels;
        /// that height is cached in LineHeight for hit tests.
        /// </summary>
        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            var size = e.Graphics.MeasureString("Wg", Font).ToSize();
            e.ItemHeight = size.Height + 2;
            LineHeight = e.ItemHeight;
        }

        /// <summary>
        /// Draws one row into an offscreen buffer and copies it in one step. Names go in the left
        /// column, indented by level, with an expander box for groups; the value goes in the right
        /// column from Column on, with a vertical divider and a bottom rule. Rows with no width, no
        /// height or index -1 are skipped.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Bounds.Width > 0)
            {
                if (e.Bounds.Height > 0)
                {
                    if (e.Index >= 0)
                    {
                        using var b = BufferedGraphicsManager.Current.Allocate(e.Graphics, e.Bounds);
                        // Mono's buffer doesn't shift its drawing to the bounds as .NET's does.
                        if (Type.GetType("Mono.Runtime") != null) b.Graphics.TranslateTransform(-e.Bounds.X, -e.Bounds.Y);

                        Rectangle bounds = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                        Rectangle leftbound = new Rectangle(e.Bounds.X, e.Bounds.Y, Column, e.Bounds.Height);
                        Rectangle rightbound = new Rectangle(Column, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                        using Pen framepen = new Pen(Color.FromArgb(175, 175, 175));
                        using Pen linepen = new Pen(Color.FromArgb(210, 210, 210));
                        using Pen iconpen = new Pen(Color.FromArgb(50, 50, 50));
                        using SolidBrush foreground = new SolidBrush(Color.Black);
                        using SolidBrush valuecolor = new SolidBrush(Color.Crimson);
                        using SolidBrush background = new SolidBrush(BackColor);
                        Property property = Items[e.Index] as Property;
                        string value = Items[e.Index].ToString();
                        string name = "";
                        int height = e.Bounds.Height;
                        // The indent is one row height per level plus one more, leaving room for
                        // the expander: with a height of 17, top-level text starts at 17 + 2
                        // pixels and level 1 text at 34 + 2. The header row and any item that is
                        // not a Property get no indent.
                        int shift = property != null ? property.Level * height + height : 0;

                        {
                            // Text before the first '=' is the name and the rest the value; with
                            // no '=', or one at the very start, everything goes to the value
                            // column and the name stays empty.
                            int i = value.IndexOf('=');
                            if (i > 0)
                            {
                                name = value.Substring(0, i);
                                value = value.Substring(i + 1);
                            }
                        }

                        // The header's colours take priority over selection, so row 0 never shows
                        // as selected.
                        if (e.Index == 0)
                        {
                            background.Color = SystemColors.ButtonFace;
                            valuecolor.Color = Color.Black;
                            foreground.Color = Color.Black;
                        }
                        else if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                        {
                            background.Color = Color.DarkGray;
                            valuecolor.Color = Color.White;
                            iconpen.Color = Color.White;
                            framepen.Color = Color.White;
                            foreground.Color = Color.White;
                        }

                        {
                            b.Graphics.FillRectangle(background, leftbound);
                            b.Graphics.DrawString(name, e.Font, foreground, leftbound.Left + shift + 2, leftbound.Top + 1);

                            if (property != null)
                            {
                                if (property.HasNodes == true)
                                {
                                    // The box side is 45% of the row height, rounded, so 17 gives
                                    // 8; it sits just left of the text start, centred vertically.
                                    // The minus bar is always drawn and the vertical bar only for
                                    // collapsed groups, which makes a plus.
                                    int isize = Convert.ToInt32(Math.Round(height * 0.45));
                                    Rectangle iconbound = new Rectangle(leftbound.Left + shift - isize - 2, leftbound.Top + (height - isize) / 2, isize, isize);
                                    b.Graphics.DrawRectangle(framepen, iconbound);
                                    b.Graphics.DrawLine(iconpen, iconbound.Left + 2, iconbound.Top + iconbound.Height / 2, iconbound.Right - 2, iconbound.Top + iconbound.Height / 2);
                                    if (property.Expanded == false)
                                    {
                                        b.Graphics.DrawLine(iconpen, iconbound.Left + iconbound.Width / 2, iconbound.Top + 2, iconbound.Left + iconbound.Width / 2, iconbound.Top + iconbound.Height - 2);
                                    }
                                }
                            }
                        }

                        {
                            b.Graphics.FillRectangle(background, rightbound);
                            b.Graphics.DrawString(value, e.Font, valuecolor, rightbound.Left + 2, rightbound.Top + 1);
                            b.Graphics.DrawLine(linepen, rightbound.Left, rightbound.Top, rightbound.Left, rightbound.Bottom);
                        }

                        {
                            b.Graphics.DrawLine(linepen, bounds.Left, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
                        }

                        b.Render();
                        // Mono draws the buffer only once the target is flushed.
                        e.Graphics.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// A left click on a property row toggles it only when x falls in the expander zone from
        /// Level*LineHeight+3 to that plus LineHeight; level 1 with 17-pixel rows gives 20..37. Any
        /// other click on a property returns, so a splitter drag can start only from the header or
        /// below the last row.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left)
            {
                int index = IndexFromPoint(e.Location);
                if (index > 0)
                {
                    Property property = Items[index] as Property;
                    if (property != null)
                    {
                        var shift = property.Level * LineHeight + 3;
                        int x = e.Location.X;
                        if (x >= shift && x <= shift + LineHeight)
                        {
                            property.Expanded = !property.Expanded;
                            RefreshTimer.Start();
                            return;
                        }
                        return;
                    }
                }

                // OnMouseMove sets VSplit only near the splitter on the header row, so this starts
                // a drag there.
                if (Cursor == Cursors.VSplit)
                {
                    MoveSplitter = true;
                    return;
                }
            }
        }

        /// <summary>
        /// The split cursor appears within 5 pixels of Column on the header row. While dragging,
        /// Column follows the mouse but stays more than 50 pixels from either edge.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (IndexFromPoint(e.Location) == 0 && Math.Abs(e.X - Column) <= 5)
            {
                Cursor = Cursors.VSplit;
            }
            else if (MoveSplitter == false)
            {
                Cursor = Cursors.Default;
            }

            if (MoveSplitter == true)
            {
                if (e.X > 50 && e.X < Width - 50)
                {
                    Column = e.X;
                }
            }
        }

        /// <summary>
        /// Any button release ends a splitter drag.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            Cursor = Cursors.Default;
            MoveSplitter = false;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// If the list becomes narrower than Column, the splitter moves to 50 pixels from the right
        /// edge; a list of 50 pixels or less keeps it where it was.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (Width < Column && Width > 50)
            {
                Column = Width - 50;
            }
        }

        /// <summary>
        /// Right opens a collapsed group, Left closes an expanded one and Return edits a leaf;
        /// other keys and cases get only the base handling.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (SelectedItem != null && SelectedItem is Property)
            {
                Property property = SelectedItem as Property;
                if (e.KeyCode == Keys.Right)
                {
                    if (property.HasNodes && !property.Expanded)
                    {
                        property.Expanded = true;
                        RefreshTimer.Start();
                        // Shifts the selected index one row up; the next rebuild restores the
                        // selection by index, not by item.
                        SelectedIndex -= 1;
                        return;
                    }
                }
                else if (e.KeyCode == Keys.Left)
                {
                    if (property.HasNodes && property.Expanded)
                    {
                        property.Expanded = false;
                        RefreshTimer.Start();
                        SelectedIndex += 1;
                        return;
                    }
                }
                else if (e.KeyCode == Keys.Return)
                {
                    if (property.HasNodes == false)
                    {
                        EnterValue(property);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Double-clicking a group toggles it; on a leaf it opens the edit dialog.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            if (SelectedItem != null && SelectedItem is Property)
            {
                Property property = SelectedItem as Property;
                if (property.HasNodes == true)
                {
                    property.Expanded = !property.Expanded;
                    RefreshTimer.Start();
                    return;
                }
                else
                {
                    EnterValue(property);
                    return;
                }
            }
        }

        /// <summary>
        /// Close is offered for any leaf, since it closes the leaf's group, and for an expanded
        /// group; Open only for a collapsed group. With no property selected, including the header,
        /// both are disabled, while Close All stays available.
        /// </summary>
        private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (SelectedItem != null && SelectedItem is Property)
            {
                Property property = SelectedItem as Property;
                {
                    bool expanded = property.Expanded;
                    bool sub = property.HasNodes;
                    ClosePropertyMenuItem.Enabled = !sub || expanded;
                    OpenPropertyMenuItem.Enabled = sub && !expanded;
                }
            }
            else
            {
                ClosePropertyMenuItem.Enabled = false;
                OpenPropertyMenuItem.Enabled = false;
            }
            CloseAllMenuItem.Enabled = true;
        }

        private void OnOpenSelectionClick(object sender, EventArgs e)
        {
            if (SelectedItem != null && SelectedItem is Property)
            {
                Property property = SelectedItem as Property;
                if (property.HasNodes)
                {
                    property.Expanded = true;
                    RefreshTimer.Start();
                }
            }
        }

        /// <summary>
        /// A row with a parent closes that parent, even if the row is itself an expanded group, and
        /// the parent becomes selected. Its index is taken from the current list and the rebuild
        /// keeps it, since rows above the parent do not change. Top-level groups close themselves.
        /// </summary>
        private void OnCloseSelectionClick(object sender, EventArgs e)
        {
            if (SelectedItem != null && SelectedItem is Property)
            {
                Property property = SelectedItem as Property;
                if (property.Parent != null)
                {
                    property.Parent.Expanded = false;
                    SelectedIndex = Items.IndexOf(property.Parent);
                }
                else if (property.HasNodes)
                {
                    property.Expanded = false;
                }
                RefreshTimer.Start();
            }
        }

        /// <summary>
        /// Only rows now in Items are collapsed, so groups nested under a collapsed parent keep
        /// their Expanded flag and reappear expanded when the parent is opened again.
        /// </summary>
        private void OnCloseAllClick(object sender, EventArgs e)
        {
            foreach (object o in Items)
            {
                if (o is Property)
                {
                    (o as Property).Expanded = false;
                    RefreshTimer.Start();
                }
            }
        }
    }
}
