/*
 * Defines drawable page items that share their geometry through a PageItemProperties object. Each
 * subclass creates its own specific properties object and stores that same instance in
 * ItemProperties. The base ReadFromString therefore fills the subclass fields through the virtual
 * ReadFromString, and the base geometry helpers see the same Left, Top, Width and Height.
 * UpdateItem reads the item's register through the owning viewer and updates its state, whose
 * setters call Parent.Invalidate only on a change. DrawItem then paints the item offset by the
 * given bounds, and pressed buttons shift the items they contain.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace VisuViewer
{
    public abstract class VisuPageItem
    {
        public VisuPageViewer Parent { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// Every subclass constructor shown replaces this with its own properties object, so both
        /// references point to one instance.
        /// </summary>
        public PageItemProperties ItemProperties { get; set; } = new PageItemProperties();
        public VisuPageItem(VisuPageViewer viewer)
        {
            Parent = viewer;
        }

        /// <summary>
        /// Built fresh from ItemProperties on each access, so changes made by Offset show up at
        /// once.
        /// </summary>
        public Rectangle Dimension
        {
            get
            {
                return new Rectangle(Position, Size);
            }
        }

        public Point Position
        {
            get
            {
                return new Point(ItemProperties.Left, ItemProperties.Top);
            }
        }

        public Size Size
        {
            get
            {
                return new Size(ItemProperties.Width, ItemProperties.Height);
            }
        }

        /// <summary>
        /// Changes the stored Left and Top directly. VisuPageButton uses this to shift contained
        /// items by one pixel.
        /// </summary>
        public void Offset(int x, int y)
        {
            ItemProperties.Left += x;
            ItemProperties.Top += y;
        }
        public abstract void DrawItem(Graphics graphics, Rectangle bounds);
        /// <summary>
        /// Rectangle.Contains excludes the right and bottom edges. An item at 100,100 sized 100×50
        /// contains (199,149) but not (200,150).
        /// </summary>
        public bool Overlaps(Point point)
        {
            if (Dimension.Contains(point))
                return true;
            else
                return false;
        }
        /// <summary>
        /// True only when the rectangle lies fully inside this item, not when it merely overlaps.
        /// ChildItems relies on this.
        /// </summary>
        public bool Overlaps(Rectangle rectangle)
        {
            if (Dimension.Contains(rectangle))
                return true;
            else
                return false;
        }
        /// <summary>
        /// Takes the text between the first '{' and the last '}', so Label{Top:"10";} gives
        /// Top:"10";. With no braces, or an empty pair as in Label{}, the properties keep their
        /// current values.
        /// </summary>
        public virtual void ReadFromString(string properties)
        {
            int start = properties.IndexOf('{') + 1;
            int end = properties.LastIndexOf('}');

            if (end > start)
            {
                // cut the properties string
                string fields = properties.Substring(start, end - start);

                ItemProperties.ReadFromString(fields);
            }
        }
        /// <summary>
        /// Sends the page's Device, the register and a zero value to Parent.OnReadRegister, then
        /// returns args.Value. The result therefore depends on the viewer's handler filling that
        /// same args object. Parent and its PageInfo must be set.
        /// </summary>
        public int ReadRegister(int register)
        {
            RegisterRequestArgs args = new RegisterRequestArgs(Parent.PageInfo.Device, register, 0);

            Parent.OnReadRegister(args);

            return args.Value;
        }
        /// <summary>
        /// Builds the same request as ReadRegister but carries the value to Parent.OnWriteRegister;
        /// nothing comes back.
        /// </summary>
        public void WriteRegister(int register, int value)
        {
            RegisterRequestArgs args = new RegisterRequestArgs(Parent.PageInfo.Device, register, value);

            Parent.OnWriteRegister(args);
        }
        /// <summary>
        /// Receives a running cycle time, which the blinking items use to pick on or off phases.
        /// The base version does nothing.
        /// </summary>
        public virtual void UpdateItem(long cycletime) { }
    }

    public class VisuPageLabel : VisuPageItem
    {
        public LabelItemProperties LabelProperties { get; set; } = new LabelItemProperties();
        public VisuPageLabel(VisuPageViewer viewer) : base(viewer)
        {
            ItemProperties = LabelProperties;
        }
        /// <summary>
        /// The text is centered vertically and aligned horizontally by TextAlign, inside the item
        /// rectangle shifted by bounds.Left and bounds.Top.
        /// </summary>
        public override void DrawItem(Graphics graphics, Rectangle bounds)
        {
            StringFormat format = new StringFormat();
            Rectangle location = new Rectangle(bounds.Left + Position.X, bounds.Top + Position.Y,
                     LabelProperties.Width, LabelProperties.Height);
            Brush fontBrush = new SolidBrush(LabelProperties.FontColor);

            format.Alignment = LabelProperties.Align;
            format.LineAlignment = StringAlignment.Center;

            graphics.DrawString(LabelProperties.Text, LabelProperties.Font, fontBrush, location, format);
        }
    }
    public class VisuPageShape : VisuPageItem
    {
        private bool CurrentState { get; set; }
        public ShapeItemProperties ShapeProperties { get; set; } = new ShapeItemProperties();
        public VisuPageShape(VisuPageViewer viewer) : base(viewer)
        {
            ItemProperties = ShapeProperties;
        }

        public bool State 
        {
            get {
                return CurrentState;
            }
            set {
                // Invalidating only on a change avoids a repaint every cycle while the register
                // bit stays the same.
                if (CurrentState != value)
                {
                    CurrentState = value;
                    Parent.Invalidate();
                }
            }
        }

        public override void UpdateItem(long cycletime)
        {
            // A Register of 0 or less turns polling off and leaves State as it was.
            if (ShapeProperties.Register > 0)
            {
                int regVal = ReadRegister(ShapeProperties.Register);
                int regBit = ShapeProperties.Bitnum;

                // Blinking is the length of each half-period in cycletime units. With Blinking 500
                // the period is 1000: at cycletime 1200 the remainder is 200, so the shape follows
                // the bit; at 1700 the remainder is 700, so it is forced off.
                if (ShapeProperties.Blinking > 0)
                {
                    int period = ShapeProperties.Blinking * 2;

                    if ((cycletime % period) < ShapeProperties.Blinking)
                        State = ((regVal & (1 << regBit)) != 0);
                    else
                        State = false;
                }
                else
                    State = ((regVal & (1 << regBit)) != 0);
            }
        }
        public override void DrawItem(Graphics graphics, Rectangle bounds)
        {
            Rectangle location = new Rectangle(bounds.Left + Position.X, bounds.Top + Position.Y,
                     ShapeProperties.Width, ShapeProperties.Height);
            using Brush fillBrush = new SolidBrush((State) ? ShapeProperties.OnColor : ShapeProperties.OffColor);
            using Pen outlinePen = new Pen(fillBrush, 1.5f);
            // The corner diameter is twice Radius, clamped to the smaller side so the corner
            // circles fit.
            int rounded = ShapeProperties.Radius * 2;

            if (rounded > location.Width)
                rounded = location.Width;
            if (rounded > location.Height)
                rounded = location.Height;

            // The rounded shape is four corner circles plus two overlapping rectangles. For 100×50
            // with Radius 10 the circles are 20 pixels across, the first rectangle is 80×50 inset
            // 10 from each side, and the second is 100×32 inset 9 from top and bottom; together
            // they fill the gaps between the circles.
            if (rounded > 0)
            {
                Rectangle topLeft = new Rectangle(location.Left, location.Top, rounded, rounded);
                Rectangle topRight = new Rectangle(location.Right - rounded - 1, location.Top, rounded, rounded);
                Rectangle bottomLeft = new Rectangle(location.Left, location.Bottom - rounded - 1, rounded, rounded);
                Rectangle bottomRight = new Rectangle(location.Right - rounded - 1, location.Bottom - rounded - 1, rounded, rounded);

                // draw
                graphics.FillEllipse(fillBrush, topLeft);
                graphics.FillEllipse(fillBrush, topRight);
                graphics.FillEllipse(fillBrush, bottomLeft);
                graphics.FillEllipse(fillBrush, bottomRight);

                location.Inflate(-rounded / 2, 0);
                graphics.FillRectangle(fillBrush, location);
                location.Inflate(rounded / 2, (-rounded / 2) + 1);
                graphics.FillRectangle(fillBrush, location);
            }
            else
            {
                // With no radius the outline and the fill share one color.
                graphics.DrawRectangle(outlinePen, location);
                graphics.FillRectangle(fillBrush, location);
            }
        }
    }

    public class VisuPageValue : VisuPageItem
    {
        public ValueItemProperties ValueProperties { get; set; } = new ValueItemProperties("0.000 V");

        private string CurrentValue { get; set; } = "";
        public VisuPageValue(VisuPageViewer viewer) : base(viewer)
        {
            ItemProperties = ValueProperties;
        }

        public string Value {
            get {
                return CurrentValue;
            }
            set {
                if (CurrentValue != value)
                {
                    CurrentValue = value;
                    Parent.Invalidate();
                }
            }
        }
        /// <summary>
        /// Formats with the invariant culture, so the decimal separator is always a point.
        /// </summary>
        public void Format(double value)
        {
            // convert 0 to 0.0 and 0.0 to 0.00 and so on
            string format = SpecificFormat(ValueProperties.Format);

            Value = value.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Puts an extra "0" before the integer part and turns every '#' in the fraction into '0'.
        /// For example, "0.0#" becomes "00.00", so 3.14159 shows as "03.14". Without a point, "0"
        /// becomes "00". Only the first '.' splits the format.
        /// </summary>
        private string SpecificFormat(string format)
        {
            // convert 0 to 0.0 and 0.0 to 0.00 and so on
            int index = format.IndexOf('.');

            if (index >= 0)
            {
                string whole = format.Substring(0, index);
                string fraction = format.Substring(index + 1);

                return (whole + "0." + fraction.Replace('#', '0'));
            }
            else
                return (format + "0");
        }
        /// <summary>
        /// Offset is subtracted before Factor is applied. A register value of 1250 with Offset 250
        /// and Factor 0.01 shows as 10 in the chosen format. A Register of 0 or less leaves Value
        /// unchanged.
        /// </summary>
        public override void UpdateItem(long cycletime)
        {
            if (ValueProperties.Register > 0)
            {
                int regVal = ReadRegister(ValueProperties.Register);
                double regOffs = System.Convert.ToDouble(ValueProperties.Offset, System.Globalization.CultureInfo.InvariantCulture);
                double regFact = System.Convert.ToDouble(ValueProperties.Factor, System.Globalization.CultureInfo.InvariantCulture);

                // convert to double and apply offset and factor and then 
                Format((regVal - regOffs) * regFact);
            }
        }
        public override void DrawItem(Graphics graphics, Rectangle bounds)
        {
            Rectangle location = new Rectangle(bounds.Left + Position.X, bounds.Top + Position.Y,
                     ValueProperties.Width, ValueProperties.Height);
            Brush fontBrush = new SolidBrush(ValueProperties.FontColor);
            Brush backBrush = new SolidBrush(ValueProperties.Color);
            Pen borderPen = new Pen(Color.Black, 1.5f);
            StringFormat format = new StringFormat();
            // Until an update sets Value, the Text from the properties is shown instead.
            string text = (Value == "") ? ValueProperties.Text : Value;
            Rectangle rectangle = location;
            
            // The text is inset 5 pixels on the left and right so it keeps clear of the border.
            rectangle.Inflate(-5, 0);

            format.Alignment = ValueProperties.Align;
            format.LineAlignment = StringAlignment.Center;

            graphics.FillRectangle(backBrush, location);
            graphics.DrawString(text, ValueProperties.Font, fontBrush, rectangle, format);
            // The border is drawn after the fill and the text, so it stays on top.
            if (ValueProperties.Border)
                graphics.DrawRectangle(borderPen, location);
        }
    }

    public class VisuPageImage : VisuPageItem
    {
        private Image PictureData { get; set; }

        public ImageItemProperties ImageProperties { get; set; } = new ImageItemProperties();

        private bool CurrentVisible { get; set; } = true;
        public VisuPageImage(VisuPageViewer viewer) : base(viewer)
        {
            ItemProperties = ImageProperties;
        }

        public bool Visible {
            get {
                return CurrentVisible;
            }
            set {
                if (CurrentVisible != value)
                {
                    CurrentVisible = value;
                    Parent.Invalidate();
                }
            }
        }
        public override void UpdateItem(long cycletime)
        {
            if (ImageProperties.Register > 0)
            {
                int regVal = ReadRegister(ImageProperties.Register);
                int regBit = ImageProperties.Bitnum;

                if (ImageProperties.Blinking > 0)
                {
                    int period = ImageProperties.Blinking * 2;

                    if ((cycletime % period) < ImageProperties.Blinking)
                        Visible = ((regVal & (1 << regBit)) != 0);
                    else
                        Visible = false;
                }
                else
                    Visible = ((regVal & (1 << regBit)) != 0);
            }
        }
        public override void DrawItem(Graphics graphics, Rectangle bounds)
        {
            Rectangle location = new Rectangle(bounds.Left + Position.X, bounds.Top + Position.Y,
                                 ImageProperties.Width, ImageProperties.Height);
            
            // An empty Image path draws the placeholder whatever Visible is; Visible only matters
            // once a path is set.
            if (ImageProperties.Image != "")
            {
                // The image is requested only while PictureData is null. A loaded image is kept
                // for later draws, so a changed Image path isn't picked up. A handler that leaves
                // Image null is asked again on every draw.
                if (PictureData == null)
                {
                    ImageRequestArgs args = new ImageRequestArgs(ImageProperties.Image);

                    Parent.OnImageRequest(args);

                    PictureData = args.Image;
                }

                // While Visible is false this item paints nothing in its area.
                if ((PictureData != null) && Visible)
                {
                    // draw image directly
                    graphics.DrawImage(PictureData, location);
                }
            }
            else
            {
                // empty place holder
                StringFormat format = new StringFormat();
                Brush fontBrush = new SolidBrush(Color.Silver);
                Brush backBrush = new SolidBrush(Color.White);
                Pen borderPen = new Pen(Color.Silver, 1.5f);
                Font textFont = new Font("Arial", 10);

                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;

                graphics.FillRectangle(backBrush, location);
                graphics.DrawRectangle(borderPen, location);
                graphics.DrawString("no image file", textFont, fontBrush, location, format);
            }
        }
    }

    public class VisuPageButton : VisuPageItem
    {
        /// <summary>
        /// In Toggle mode this is set from the register bit.
        /// </summary>
        public bool InternalState { get; set; }

        private bool DownState { get; set; }
        public ButtonItemProperties ButtonProperties { get; set; } = new ButtonItemProperties("Button");
        
        public VisuPageButton(VisuPageViewer viewer) : base(viewer)
        {
            ItemProperties = ButtonProperties;

            // preset the align for a button; also it can be change later
            ButtonProperties.TextAlign = ItemTextAlign.Center;
        }

        public bool Down
        {
            get
            {
                return DownState;
            }
            // In Button style, items that lie fully inside the button and come later in the list
            // move 1 pixel down-right while pressed and back when released. This matches the text
            // shift in DrawItem.
            set
            {
                // classical button gets down when mouse down
                if (ButtonProperties.Style == ItemButtonStyle.Button)
                {
                    // Each assignment shifts the contained items, even when Down already has that
                    // value. True and false must therefore alternate to bring the items back to
                    // their stored positions.
                    foreach(VisuPageItem item in Parent.PageItems.ChildItems(this))
                    {
                       // shift the items by the same shadow size 
                       if (value)
                            item.Offset(1, 1);
                        else
                            item.Offset(-1, -1);
                    }
                }

                DownState = value;
            }
        }
        public override void UpdateItem(long cycletime)
        {
            // In Toggle mode the state follows the register bit every cycle; other modes leave
            // InternalState unchanged here.
            if (ButtonProperties.Mode == ItemButtonMode.Toggle)
            {
                // the state of the toggle button is been reading from the register
                int regVal = ReadRegister(ButtonProperties.Register);
                int regBit = ButtonProperties.Bitnum;

                InternalState = ((regVal & (1 << regBit)) != 0);
            }
        }
        public override void DrawItem(Graphics graphics, Rectangle bounds)
        {
            Rectangle location = new Rectangle(bounds.Left + Position.X, bounds.Top + Position.Y,
                                 ButtonProperties.Width, ButtonProperties.Height);
            Brush fontBrush = new SolidBrush(ButtonProperties.FontColor);
            Brush backBrush = new SolidBrush(ButtonProperties.Color);
            StringFormat format = new StringFormat();
            Rectangle rectangle = location;

            // The text area is moved down 1 pixel, then shrunk by 5 pixels on each side and 1
            // pixel at the top and bottom inside the button.
            rectangle.Y += 1; rectangle.Inflate(-5, -1);

            format.Alignment = ButtonProperties.Align;
            format.LineAlignment = StringAlignment.Center;

            if (ButtonProperties.Style == ItemButtonStyle.Button)
            {
                Pen innerPen = new Pen(Color.Black, 1.5f);

                graphics.FillRectangle(backBrush, location);
                graphics.DrawRectangle(innerPen, location);

                // When pressed, the top and left edges take the dark pen and the bottom and right
                // edges take the light one, the reverse of the raised look below. The text moves 1
                // pixel down-right, like the children shifted in Down.
                if (DownState)
                {
                    Pen lightPen = new Pen(ControlPaint.Light(ButtonProperties.Color, 0.7f), 1.5f);
                    Pen shadowPen = new Pen(ControlPaint.Dark(ButtonProperties.Color, .2f), 1.5f);

                    // button pressed - edges are animated - outer and innner
                    graphics.DrawLine(shadowPen, location.X + 1, location.Y + 1, location.Right - 1, location.Y + 1);
                    graphics.DrawLine(shadowPen, location.X + 1, location.Y + 1, location.X + 1, location.Bottom - 1);
                    graphics.DrawLine(lightPen, location.X + 2, location.Bottom - 1, location.Right - 1, location.Bottom - 1);
                    graphics.DrawLine(lightPen, location.Right - 1, location.Bottom - 1, location.Right - 1, location.Y + 1);

                    // move the text
                    rectangle.X += 1; rectangle.Y += 1;
                }
                else
                {
                    Pen lightPen = new Pen(ControlPaint.Light(ButtonProperties.Color, 1.4f), 1.5f);
                    Pen shadowPen = new Pen(ControlPaint.Dark(ButtonProperties.Color, .2f), 1.5f);

                    // button is inactive - edges are not animated - nice peak effect
                    graphics.DrawLine(lightPen, location.X + 1, location.Y + 1, location.Right - 1, location.Y + 1);
                    graphics.DrawLine(lightPen, location.X + 1, location.Y + 1, location.X + 1, location.Bottom - 1);
                    graphics.DrawLine(shadowPen, location.X + 1, location.Bottom - 1, location.Right - 1, location.Bottom - 1);
                    graphics.DrawLine(shadowPen, location.Right - 1, location.Bottom - 1, location.Right - 1, location.Y + 2);
                }
            }
            else if (ButtonProperties.Style == ItemButtonStyle.Modern)
            {
                Pen shadowPen = new Pen(ControlPaint.Dark(ButtonProperties.Color, .2f), 1.5f);

                if (DownState)
                {
                    Brush lightBrush = new SolidBrush(ControlPaint.Light(ButtonProperties.Color, 0.5f));

                    graphics.FillRectangle(lightBrush, location);
                }
                else
                    graphics.FillRectangle(backBrush, location);

                graphics.DrawRectangle(shadowPen, location);

            }
            else if (ButtonProperties.Style == ItemButtonStyle.Borderless)
            {
                if (DownState)
                {
                    Brush lightBrush = new SolidBrush(ControlPaint.Light(ButtonProperties.Color, 0.5f));

                    graphics.FillRectangle(lightBrush, location);
                }
                else
                    graphics.FillRectangle(backBrush, location);
            }

            // The text is drawn last in every style, so it sits above the fill and the edges.
            graphics.DrawString(ButtonProperties.Text, ButtonProperties.Font, fontBrush, rectangle, format);
        }
    }
}
