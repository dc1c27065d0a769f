/*
 * Runs a modal dialog for entering one to ten register values that start at a chosen register
 * index, each typed as decimal, '$' hex or '%' binary. The caller sets Index, which trims the
 * count choices and relabels the rows, and Init, which fills the boxes or locks the form with
 * "...". On OK the caller reads Value. The combo box picks how many rows show, and the form
 * shrinks by one row pitch per hidden row. Every text change rechecks that field against Min..Max
 * and decides whether OK stays enabled.
 */
#region Using Directives

using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

#endregion 
	
namespace Codepad
{
    public class RegisterDialog : Form
    {
        /// <summary>
        /// Registers run from 0 to MaxRegs-1, and the Index setter keeps the last chosen row inside
        /// that range.
        /// </summary>
        const int MaxRegs = 2000;
        
        /// <summary>
        /// MAX is the default upper bound and also the pattern that Value puts into the high 16
        /// bits of every result.
        /// </summary>
        const int MAX = 65535;
        public int Max { get; set; } = MAX;
        
        const int MIN = 0;
        public int Min { get; set; }

        public RegisterDialog()
        {
            InitializeComponent();

            // Array slot i holds row i, and Index, Init, Value and OnValueTextChanged all rely on
            // this top-to-bottom order.
            this.RegValues[0] = this.Reg0TextBox;
            this.RegValues[1] = this.Reg1TextBox;
            this.RegValues[2] = this.Reg2TextBox;
            this.RegValues[3] = this.Reg3TextBox;
            this.RegValues[4] = this.Reg4TextBox;
            this.RegValues[5] = this.Reg5TextBox;
            this.RegValues[6] = this.Reg6TextBox;
            this.RegValues[7] = this.Reg7TextBox;
            this.RegValues[8] = this.Reg8TextBox;
            this.RegValues[9] = this.Reg9TextBox;

            this.RegLabels[0] = this.Reg0Label;
            this.RegLabels[1] = this.Reg1Label;
            this.RegLabels[2] = this.Reg2Label;
            this.RegLabels[3] = this.Reg3Label;
            this.RegLabels[4] = this.Reg4Label;
            this.RegLabels[5] = this.Reg5Label;
            this.RegLabels[6] = this.Reg6Label;
            this.RegLabels[7] = this.Reg7Label;
            this.RegLabels[8] = this.Reg8Label;
            this.RegLabels[9] = this.Reg9Label;
        }

        private int RegIndex;
        /// <summary>
        /// Set this before the form is shown, because OnModeChange builds the title from RegIndex.
        /// </summary>
        public int Index
        {
            get { return RegIndex; }
            set
            {
                this.RegIndex = value;
                // For Index 1995, entries are removed until five remain, since 1995 + 5 is not
                // above 2000. The last row is then Regs[1999]. Entries are only removed and never
                // added back.
                while (this.RegIndex + this.ModeComboBox.Items.Count > MaxRegs)
                {
                    this.ModeComboBox.Items.RemoveAt(this.ModeComboBox.Items.Count - 1);
                }
                foreach (Label label in this.RegLabels)
                {
                    // value++ numbers the ten labels in a row from the new index, and the label
                    // Visible flags hide the unused ones.
                    label.Text = "Regs[" + value++ + "]:";
                }
            }
        }

        /// <summary>
        /// The getter always returns "". The setter takes comma-separated values for the boxes in
        /// order, or "..." to show the form read-only with OK disabled.
        /// </summary>
        public string Init
        {
            get { return ""; }
            set
            {
                if (value != "...")
                {
                    string[] Values = value.Split(new char[] { ',' });
                    int ValuesIndex = 0;
                    foreach (TextBox regvalue in this.RegValues)
                    {
                        // Values beyond the tenth are ignored, and boxes with no value keep their
                        // "0" text. Each assignment raises OnValueTextChanged, so the new text is
                        // validated at once.
                        if (ValuesIndex >= Values.Length)
                            break;
                        regvalue.Text = Values[ValuesIndex++];
                    }
                    this.Reg0TextBox.SelectionStart = 0;
                    this.Reg0TextBox.SelectionLength = value.Length;
                }
                else
                {
                    foreach (TextBox regvalue in this.RegValues)
                    {
                        regvalue.Enabled = false;
                    }
                    this.OKBtn.Enabled = false;
                }
            }
        }

        static readonly char[] HexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'a', 'b', 'c', 'd', 'e', 'f' };

        static readonly char[] DecDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

        static readonly char[] BinDigits = new char[] { '0', '1' };

        /// <summary>
        /// For "101" this returns 5. An empty string gives false, and any character other than '0'
        /// or '1' stops the parse.
        /// </summary>
        bool TryParseBin(string text, out int value)
        {
            value = 0;
            foreach (char ch in text)
            {
                if (BinDigits.Contains(ch))
                {
                    value *= 2;
                    value += ch == '1' ? 1 : 0;
                }
                else
                {
                    return false;
                }
            }
            // With MaxLength 17, at most 16 digits can follow the '%', so the result stays below
            // 65536.
            return text.Length > 0;
        }

        bool TryParseHex(string text, out int value)
        {
            // HexNumber accepts both letter cases, so "ff" gives 255. Eight digits with the top
            // bit set give a negative int, which the Min check rejects.
            return int.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
        }

        bool TryParseDec(string text, out int value)
        {
            return int.TryParse(text, out value);
        }

        /// <summary>
        /// The first character picks the base: '$' for hex, '%' for binary, otherwise decimal. A
        /// bare "$" or "%" leaves an empty string, and that fails.
        /// </summary>
        bool TryParseInt(string text, out int value)
        {
            value = 0;
            if (text.Length > 0)
            {
                switch (text[0])
                {
                    case '$':
                        text = text.Remove(0, 1);
                        return TryParseHex(text, out value);
                    case '%':
                        text = text.Remove(0, 1);
                        return TryParseBin(text, out value);
                    default:
                        return TryParseDec(text, out value);
                }
            }
            return false;
        }

        TextBox[] RegValues = new TextBox[10];
        Label[] RegLabels = new Label[10];

        public int[] Value
        {
            get
            {
                // Before the form is shown SelectedIndex is -1, so count is 0 and the array is
                // empty.
                int count = this.ModeComboBox.SelectedIndex + 1;
                int[] values = new int[count];
                int valueIndex = 0;
                while (valueIndex < count)
                {
                    int typebits = MAX;
                    int value;
                    // If parsing fails, TryParse leaves value at 0, so that slot holds only the
                    // high bits.
                    this.TryParseInt(RegValues[valueIndex].Text, out value);
                    // The shift binds tighter than '|'. So 300 becomes 65535 << 16 | 300: MAX sits
                    // in the upper half and 300 in the lower half.
                    values[valueIndex++] = typebits << 16 | value;
                }
                return values;
            }
        }

        /// <summary>
        /// These hold the full ten-row layout measured at Shown, and OnModeChange subtracts from
        /// them every time.
        /// </summary>
        private int FormHeight;
        private int ButtonTop;

        void OnFormShow(object sender, EventArgs e)
        {
            // Both baselines are recorded before SelectedIndex is set, because setting it runs
            // OnModeChange, which needs them.
            this.Top += this.Size.Height / 4;
            this.ButtonTop = this.OKBtn.Top;
            this.FormHeight = this.Size.Height;
            this.ModeComboBox.SelectedIndex = 0;
            this.ActiveControl = this.Reg0TextBox;
        }

        void OnModeChange(object sender, EventArgs e)
        {
            // The pitch is read at run time so DPI scaling is included. The designer gap is 33 px,
            // so mode 3 lifts the buttons and form by 33 * 7 = 231.
            int pitch = this.Reg1TextBox.Top - this.Reg0TextBox.Top;
            int mode = this.ModeComboBox.SelectedIndex + 1;
            int lift = pitch * (10 - mode);
            this.Reg1TextBox.Visible = mode > 1;
            this.Reg2TextBox.Visible = mode > 2;
            this.Reg3TextBox.Visible = mode > 3;
            this.Reg4TextBox.Visible = mode > 4;
            this.Reg5TextBox.Visible = mode > 5;
            this.Reg6TextBox.Visible = mode > 6;
            this.Reg7TextBox.Visible = mode > 7;
            this.Reg8TextBox.Visible = mode > 8;
            this.Reg9TextBox.Visible = mode > 9;
            this.Reg1Label.Visible = this.Reg1TextBox.Visible;
            this.Reg2Label.Visible = this.Reg2TextBox.Visible;
            this.Reg3Label.Visible = this.Reg3TextBox.Visible;
            this.Reg4Label.Visible = this.Reg4TextBox.Visible;
            this.Reg5Label.Visible = this.Reg5TextBox.Visible;
            this.Reg6Label.Visible = this.Reg6TextBox.Visible;
            this.Reg7Label.Visible = this.Reg7TextBox.Visible;
            this.Reg8Label.Visible = this.Reg8TextBox.Visible;
            this.Reg9Label.Visible = this.Reg9TextBox.Visible;
            // With RegIndex 10 and mode 3, the title reads "Assign To Regs[10..12]".
            if (mode > 1)
                this.Text = "Assign To Regs[" + this.RegIndex + ".." + (this.RegIndex + mode - 1) + "]";
            else
                this.Text = "Assign To Regs[" + this.RegIndex + "]";

            this.CancelBtn.Top = this.ButtonTop - lift;
            this.OKBtn.Top = this.ButtonTop - lift;
            this.Height = this.FormHeight - lift;
        }

        void OnValueTextChanged(object sender, EventArgs e)
        {
            TextBox textBox = sender as TextBox;
            string text = textBox.Text;
            int value;
            // A field fails if it does not parse or lies outside Min..Max; it is shown in orange
            // and OK is disabled. OK comes back only when no box that Value reads is orange.
            if (!TryParseInt(text, out value) || value < this.Min || value > this.Max)
            {
                this.OKBtn.Enabled = false;
                textBox.BackColor = Color.Orange;
            }
            else
            {
                textBox.BackColor = SystemColors.Window;
                // Only the rows Value reads are checked, so hidden boxes with bad text do not
                // block OK.
                this.OKBtn.Enabled = this.RegValues.Take(this.ModeComboBox.SelectedIndex + 1)
                    .All(box => box.BackColor != Color.Orange);
            }
        }

        void OnMeasureItem(object sender, MeasureItemEventArgs e)
        {
			// "Wg" has both a tall letter and a descender, so the height covers a full line. The
			// extra pixel matches the one-pixel top offset used in OnDrawItem.
			Size size = e.Graphics.MeasureString("Wg", this.Font).ToSize();
			e.ItemHeight = size.Height + 1;
        }

        void OnDrawItem(object sender, DrawItemEventArgs e)
        {
			if (e.Bounds.Width > 0 && e.Bounds.Height > 0)
			{
				// The item is drawn into an off-screen buffer and copied to the screen in one
				// Render call.
				BufferedGraphicsContext context = BufferedGraphicsManager.Current;
				using BufferedGraphics bufg = context.Allocate(e.Graphics, e.Bounds);
				// Mono's buffer doesn't shift its drawing to the bounds as .NET's does.
				if (Type.GetType("Mono.Runtime") != null) bufg.Graphics.TranslateTransform(-e.Bounds.X, -e.Bounds.Y);
				Rectangle r = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);

				using SolidBrush foreBrush = new SolidBrush(SystemColors.WindowText);
				using SolidBrush backBrush = new SolidBrush(SystemColors.Window);

				// Index is -1 when there is no item to draw, and an empty string is drawn then.
				string str = e.Index >= 0 ? ((ComboBox)sender).Items[e.Index].ToString() : "";

				if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
				{
					backBrush.Color = Color.DarkGray;
					foreBrush.Color = Color.White;
				}

				bufg.Graphics.FillRectangle(backBrush, r);

				bufg.Graphics.DrawString(str, e.Font, foreBrush, r.Left + 2, r.Top + 1);

				bufg.Render();
				// Mono draws the buffer only once the target is flushed.
				e.Graphics.Flush();
			}
		}

        void OKBtn_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal form. CancelBtn gets its Cancel result from
            // the designer.
            this.DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            // components holds only designer-created components and may be null when there are
            // none.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private Button OKBtn;
        private Button CancelBtn;
        private TextBox Reg0TextBox;
        private TextBox Reg1TextBox;
        private TextBox Reg2TextBox;
        private ComboBox ModeComboBox;
        private TextBox Reg3TextBox;
        private TextBox Reg4TextBox;
        private TextBox Reg5TextBox;
        private TextBox Reg6TextBox;
        private TextBox Reg7TextBox;
        private TextBox Reg8TextBox;
        private TextBox Reg9TextBox;
        private Label ModeLabel;
        private Label ModeBevel;
        private Label Reg0Label;
        private Label Reg1Label;
        private Label Reg2Label;
        private Label Reg3Label;
        private Label Reg4Label;
        private Label Reg5Label;
        private Label Reg6Label;
        private Label Reg7Label;
        private Label Reg8Label;
        private Label Reg9Label;

        /// <summary>
        /// Designer layout: text boxes sit 33 px apart from y 102, and OnModeChange derives its
        /// pitch from that spacing. The label text set here is replaced by the Index setter.
        /// </summary>
        private void InitializeComponent()
        {
            this.OKBtn = new Button();
            this.CancelBtn = new Button();
            this.Reg0TextBox = new TextBox();
            this.Reg1TextBox = new TextBox();
            this.Reg2TextBox = new TextBox();
            this.ModeComboBox = new ComboBox();
            this.Reg3TextBox = new TextBox();
            this.Reg4TextBox = new TextBox();
            this.Reg5TextBox = new TextBox();
            this.Reg6TextBox = new TextBox();
            this.Reg7TextBox = new TextBox();
            this.Reg8TextBox = new TextBox();
            this.Reg9TextBox = new TextBox();
            this.ModeLabel = new Label();
            this.ModeBevel = new Label();
            this.Reg0Label = new Label();
            this.Reg1Label = new Label();
            this.Reg2Label = new Label();
            this.Reg3Label = new Label();
            this.Reg4Label = new Label();
            this.Reg5Label = new Label();
            this.Reg6Label = new Label();
            this.Reg7Label = new Label();
            this.Reg8Label = new Label();
            this.Reg9Label = new Label();
            this.SuspendLayout();
            // 
            // OKBtn
            // 
            this.OKBtn.Location = new Point(115, 450);
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.Size = new Size(85, 32);
            this.OKBtn.TabIndex = 33;
            this.OKBtn.Text = "OK";
            this.OKBtn.UseVisualStyleBackColor = true;
            this.OKBtn.Click += new EventHandler(this.OKBtn_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = DialogResult.Cancel;
            this.CancelBtn.Location = new Point(215, 450);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new Size(85, 32);
            this.CancelBtn.TabIndex = 34;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.UseVisualStyleBackColor = true;
            // 
            // Reg0TextBox
            // 
            this.Reg0TextBox.Location = new Point(114, 102);
            this.Reg0TextBox.MaxLength = 17;
            this.Reg0TextBox.Name = "Reg0TextBox";
            this.Reg0TextBox.ShortcutsEnabled = false;
            this.Reg0TextBox.Size = new Size(185, 27);
            this.Reg0TextBox.TabIndex = 23;
            this.Reg0TextBox.Text = "0";
            this.Reg0TextBox.TextAlign = HorizontalAlignment.Right;
            this.Reg0TextBox.WordWrap = false;
            this.Reg0TextBox.TextChanged += new EventHandler(this.OnValueTextChanged);
            // 
            // Reg1TextBox
            // 
            this.Reg1TextBox.Location = new Point(114, 135);
            this.Reg1TextBox.MaxLength = 17;
            this.Reg1TextBox.Name = "Reg1TextBox";
            this.Reg1TextBox.ShortcutsEnabled = false;
            this.Reg1TextBox.Size = new Size(185, 27);
            this.Reg1TextBox.TabIndex = 24;
            this.Reg1TextBox.Text = "0";
            this.Reg1TextBox.TextAlign = HorizontalAlignment.Right;
            this.Reg1TextBox.WordWrap = false;
            this.Reg1TextBox.TextChanged += new EventHandler(this.OnValueTextChanged);
            // 
            // Reg2TextBox
            // 
            this.Reg2TextBox.Location = new Point(114, 168);
            this.Reg2TextBox.MaxLength = 17;
            this.Reg2TextBox.Name = "Reg2TextBox";
            this.Reg2TextBox.ShortcutsEnabled = false;
            this.Reg2TextBox.Size = new Size(185, 27);
            this.Reg2TextBox.TabIndex = 25;
            this.Reg2TextBox.Text = "0";
            this.Reg2TextBox.TextAlign = HorizontalAlignment.Right;
            this.Reg2TextBox.WordWrap = false;
            this.Reg2TextBox.TextChanged += new EventHandler(this.OnValueTextChanged);
            // 
            // ModeComboBox
            // 
            this.ModeComboBox.DrawMode = DrawMode.OwnerDrawVariable;
            this.ModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ModeComboBox.FormattingEnabled = true;
            this.ModeComboBox.Items.AddRange(new object[] {
                "Single register value",
                "Register set 2 values",
                "Register set 3 values",
                "Register set 4 values",
                "Register set 5 values",
                "Register set 6 values",
                "Register set 7 values",
                "Register set 8 values",
                "Register set 9 values",
                "Register set 10 values"});
            this.ModeComboBox.Location = new Point(114, 26);
            this.ModeComboBox.MaxDropDownItems = 12;
            this.ModeComboBox.Name = "ModeComboBox";
            this.ModeComboBox.Size = new Size(185, 28);
            this.ModeComboBox.TabIndex = 22;
            this.ModeComboBox.DrawItem += new DrawItemEventHandler(this.OnDrawItem);
            this.ModeComboBox.MeasureItem += new MeasureItemEventHandler(this.OnMeasureItem);
            this.ModeComboBox.SelectedIndexChanged += new EventHandler(this.OnModeChange);
            // 
            // Reg3TextBox
            // 
            this.Reg3TextBox.Location = new Point(114, 201);
            this.Reg3TextBox.MaxLength = 17;
            this.Reg3TextBox.Name = "Reg3TextBox";
            this.Reg3TextBox.ShortcutsEnabled = false;
            this.Reg3TextBox.Size = new Size(185, 27);
            this.Reg3TextBox.TabIndex = 26;
            this.Reg3TextBox.Text = "0";
            this.Reg3TextBox.TextAlign = HorizontalAlignment.Right;
            this.Reg3TextBox.WordWrap = false;
            this.Reg3TextBox.TextChanged += new EventHandler(this.OnValueTextChanged);
            // 
            // Reg4TextBox
            // 
            this.Reg4TextBox.Location = new Point(114, 234);
            this.Reg4TextBox.MaxLength = 17;
            this.Reg4TextBox.Name = "Reg4TextBox";
            this.Reg4TextBox.ShortcutsEnabled = false;
            this.Reg4TextBox.Size = new Size(185, 27);
            this.Reg4TextBox.TabIndex = 27;
            this.Reg4TextBox.Text = "0";
            this.Reg4TextBox.TextAlign = HorizontalAlignment.Right;
            this.Reg4TextBox.WordWrap = false;
            this.Reg4TextBox.TextChanged += new EventHandler(this.OnValueTextChanged);
            // 
            // Reg5TextBox
            // 
            this.Reg5TextBox.Location = new Point(114, 267);
            this.Reg5TextBox.MaxLength = 17;
            this.Reg5TextBox.Name = "Reg5TextBox";
            this.Reg5TextBox.ShortcutsEnabled = false;
            this.Reg5TextBox.Size = new Size(185, 27);
            this.Reg5TextBox.TabIndex = 28;
            this.Reg5TextBox.Text = "0";
            this.Reg5TextBox.TextAlign = HorizontalAlignment.Right;
            this.Reg5TextBox.WordWrap = false;
            this.Reg5TextBox.TextChanged += new EventHandler(this.OnValueTextChanged);
            // 
            // Reg6TextBox
            // 
            this.Reg6TextBox.Location = new Point(114, 300);
            this.Reg6TextBox.MaxLength = 17;
            this.Reg6TextBox.Name = "Reg6TextBox";
            this.Reg6TextBox.ShortcutsEnabled = false;
            this.Reg6TextBox.Size = new Size(185, 27);
            this.Reg6TextBox.TabIndex = 29;
            this.Reg6TextBox.Text = "0";
            this.Reg6TextBox.TextAlign = HorizontalAlignment.Right;
            this.Reg6TextBox.WordWrap = false;
            this.Reg6TextBox.TextChanged += new EventHandler(this.OnValueTextChanged);
            // 
            // Reg7TextBox
            // 
            this.Reg7TextBox.Location = new Point(114, 333);
            this.Reg7TextBox.MaxLength = 17;
            this.Reg7TextBox.Name = "Reg7TextBox";
            this.Reg7TextBox.ShortcutsEnabled = false;
            this.Reg7TextBox.Size = new Size(185, 27);
            this.Reg7TextBox.TabIndex = 30;
            this.Reg7TextBox.Text = "0";
            this.Reg7TextBox.TextAlign = HorizontalAlignment.Right;
            this.Reg7TextBox.WordWrap = false;
            this.Reg7TextBox.TextChanged += new EventHandler(this.OnValueTextChanged);
            // 
            // Reg8TextBox
            // 
            this.Reg8TextBox.Location = new Point(114, 366);
            this.Reg8TextBox.MaxLength = 17;
            this.Reg8TextBox.Name = "Reg8TextBox";
            this.Reg8TextBox.ShortcutsEnabled = false;
            this.Reg8TextBox.Size = new Size(185, 27);
            this.Reg8TextBox.TabIndex = 31;
            this.Reg8TextBox.Text = "0";
            this.Reg8TextBox.TextAlign = HorizontalAlignment.Right;
            this.Reg8TextBox.WordWrap = false;
            this.Reg8TextBox.TextChanged += new EventHandler(this.OnValueTextChanged);
            // 
            // Reg9TextBox
            // 
            this.Reg9TextBox.Location = new Point(114, 399);
            this.Reg9TextBox.MaxLength = 17;
            this.Reg9TextBox.Name = "Reg9TextBox";
            this.Reg9TextBox.ShortcutsEnabled = false;
            this.Reg9TextBox.Size = new Size(185, 27);
            this.Reg9TextBox.TabIndex = 32;
            this.Reg9TextBox.Text = "0";
            this.Reg9TextBox.TextAlign = HorizontalAlignment.Right;
            this.Reg9TextBox.WordWrap = false;
            this.Reg9TextBox.TextChanged += new EventHandler(this.OnValueTextChanged);
            // 
            // ModeLabel
            // 
            this.ModeLabel.AutoSize = true;
            this.ModeLabel.Location = new Point(15, 30);
            this.ModeLabel.Name = "ModeLabel";
            this.ModeLabel.Size = new Size(55, 20);
            this.ModeLabel.TabIndex = 35;
            this.ModeLabel.Text = "Assign:";
            // 
            // ModeBevel
            // 
            this.ModeBevel.BorderStyle = BorderStyle.FixedSingle;
            this.ModeBevel.Location = new Point(18, 78);
            this.ModeBevel.Name = "ModeBevel";
            this.ModeBevel.Size = new Size(280, 1);
            this.ModeBevel.TabIndex = 36;
            // 
            // Reg0Label
            // 
            this.Reg0Label.AutoSize = true;
            this.Reg0Label.Location = new Point(15, 105);
            this.Reg0Label.Name = "Reg0Label";
            this.Reg0Label.Size = new Size(86, 20);
            this.Reg0Label.TabIndex = 37;
            this.Reg0Label.Text = "Regs[2000]:";
            // 
            // Reg1Label
            // 
            this.Reg1Label.AutoSize = true;
            this.Reg1Label.Location = new Point(15, 138);
            this.Reg1Label.Name = "Reg1Label";
            this.Reg1Label.Size = new Size(86, 20);
            this.Reg1Label.TabIndex = 38;
            this.Reg1Label.Text = "Regs[2000]:";
            // 
            // Reg2Label
            // 
            this.Reg2Label.AutoSize = true;
            this.Reg2Label.Location = new Point(15, 171);
            this.Reg2Label.Name = "Reg2Label";
            this.Reg2Label.Size = new Size(86, 20);
            this.Reg2Label.TabIndex = 39;
            this.Reg2Label.Text = "Regs[2000]:";
            // 
            // Reg3Label
            // 
            this.Reg3Label.AutoSize = true;
            this.Reg3Label.Location = new Point(15, 204);
            this.Reg3Label.Name = "Reg3Label";
            this.Reg3Label.Size = new Size(86, 20);
            this.Reg3Label.TabIndex = 40;
            this.Reg3Label.Text = "Regs[2000]:";
            // 
            // Reg4Label
            // 
            this.Reg4Label.AutoSize = true;
            this.Reg4Label.Location = new Point(15, 237);
            this.Reg4Label.Name = "Reg4Label";
            this.Reg4Label.Size = new Size(86, 20);
            this.Reg4Label.TabIndex = 41;
            this.Reg4Label.Text = "Regs[2000]:";
            // 
            // Reg5Label
            // 
            this.Reg5Label.AutoSize = true;
            this.Reg5Label.Location = new Point(15, 270);
            this.Reg5Label.Name = "Reg5Label";
            this.Reg5Label.Size = new Size(86, 20);
            this.Reg5Label.TabIndex = 42;
            this.Reg5Label.Text = "Regs[2000]:";
            // 
            // Reg6Label
            // 
            this.Reg6Label.AutoSize = true;
            this.Reg6Label.Location = new Point(15, 303);
            this.Reg6Label.Name = "Reg6Label";
            this.Reg6Label.Size = new Size(86, 20);
            this.Reg6Label.TabIndex = 43;
            this.Reg6Label.Text = "Regs[2000]:";
            // 
            // Reg7Label
            // 
            this.Reg7Label.AutoSize = true;
            this.Reg7Label.Location = new Point(15, 336);
            this.Reg7Label.Name = "Reg7Label";
            this.Reg7Label.Size = new Size(86, 20);
            this.Reg7Label.TabIndex = 44;
            this.Reg7Label.Text = "Regs[2000]:";
            // 
            // Reg8Label
            // 
            this.Reg8Label.AutoSize = true;
            this.Reg8Label.Location = new Point(15, 369);
            this.Reg8Label.Name = "Reg8Label";
            this.Reg8Label.Size = new Size(86, 20);
            this.Reg8Label.TabIndex = 45;
            this.Reg8Label.Text = "Regs[2000]:";
            // 
            // Reg9Label
            // 
            this.Reg9Label.AutoSize = true;
            this.Reg9Label.Location = new Point(15, 402);
            this.Reg9Label.Name = "Reg9Label";
            this.Reg9Label.Size = new Size(86, 20);
            this.Reg9Label.TabIndex = 46;
            this.Reg9Label.Text = "Regs[2000]:";
            // 
            // RegisterDialog
            // 
            this.AcceptButton = this.OKBtn;
            this.AutoScaleDimensions = new SizeF(120F, 120F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new Size(317, 495);
            this.Controls.Add(this.Reg9Label);
            this.Controls.Add(this.Reg8Label);
            this.Controls.Add(this.Reg7Label);
            this.Controls.Add(this.Reg6Label);
            this.Controls.Add(this.Reg5Label);
            this.Controls.Add(this.Reg4Label);
            this.Controls.Add(this.Reg3Label);
            this.Controls.Add(this.Reg2Label);
            this.Controls.Add(this.Reg1Label);
            this.Controls.Add(this.Reg0Label);
            this.Controls.Add(this.ModeBevel);
            this.Controls.Add(this.ModeLabel);
            this.Controls.Add(this.Reg9TextBox);
            this.Controls.Add(this.Reg8TextBox);
            this.Controls.Add(this.Reg7TextBox);
            this.Controls.Add(this.Reg6TextBox);
            this.Controls.Add(this.Reg5TextBox);
            this.Controls.Add(this.Reg4TextBox);
            this.Controls.Add(this.Reg3TextBox);
            this.Controls.Add(this.ModeComboBox);
            this.Controls.Add(this.Reg2TextBox);
            this.Controls.Add(this.Reg1TextBox);
            this.Controls.Add(this.Reg0TextBox);
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.CancelBtn);
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Margin = new Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegisterDialog";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Assign Registers";
            this.Shown += new EventHandler(this.OnFormShow);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
