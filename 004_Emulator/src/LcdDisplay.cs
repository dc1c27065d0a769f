/*
 * Shows a 240 by 128 monochrome screen as a WinForms control, drawing each screen pixel as a 2 by
 * 2 block. The pixel buffer is split into 16 pages of 240 bytes, and each byte is one column of 8
 * vertical pixels with the lowest bit at the top. SetPage writes one page and queues a repaint,
 * and ClearAll empties the buffer. OnPaint draws a faint grid and border, then every set bit in
 * ForeColor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Emulator
{
    internal class LcdDisplay : Control
    {
        #region Fields
        /// <summary>
        /// 128 / 8 * 240 = 3840 bytes; page p occupies indexes p * 240 to p * 240 + 239.
        /// </summary>
        private readonly byte[] Dots = new byte[Pixels.Height / 8 * Pixels.Width];
        private bool _oled = false;
        #endregion

        #region Constructor
        public LcdDisplay(Control owner)
        {
            Parent = owner;
            Top = 0;
            Left = 0;
            // Each dot takes 2 screen pixels, plus a 1-pixel border on each side: 240 * 2 + 2 =
            // 482 wide and 128 * 2 + 2 = 258 high.
            Width = Pixels.Width * 2 + 2;
            Height = Pixels.Height * 2 + 2;

            // Going through the setter assigns the colours and repaints.
            Oled = false;

            Visible = true;
            ResizeRedraw = true;
            DoubleBuffered = true;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }
        #endregion

        #region Properties
        /// <summary>Gets or sets the colour of the LCD.</summary>
        public bool Oled
        {
            get 
            { 
                return _oled; 
            }
            set
            {
                _oled = value;
                if (_oled)
                {
                    ForeColor = Color.FromArgb(240, 255, 100);
                    BackColor = Color.FromArgb(50, 50, 50);
                }
                else
                {
                    ForeColor = Color.FromArgb(50, 50, 50);
                    BackColor = Color.FromArgb(250, 250, 250);
                }
                Refresh();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>Clears the entire screen and resets the pixel buffers.</summary>
        public void ClearAll()
        {
            Array.Clear(Dots, 0, Dots.Length);
            Refresh();
        }

        /// <summary>Sets the pixel buffer for the specified page.</summary>
        public void SetPage(int page, byte[] data)
        {
            if ((page >= 0) && (page <= 15))
            {   // Adjust as the pixels are mapped as byte wide columns
                int index = page * Pixels.Width;
                int count = 0;
                foreach (byte value in data)
                {   // Map up to 240 bytes
                    Dots[index++] = value;
                    // Stops after the 240th byte, because count is 239 when that byte is written.
                    // So 255 bytes of data fill one page and the rest is ignored, while shorter
                    // data leaves the page's later columns unchanged.
                    if (count == Pixels.Width - 1)
                        break;

                    ++count;
                }
            }
            // Runs even for an out-of-range page. Invalidate only queues a paint, so several
            // SetPage calls between paints give one redraw.
            Invalidate();
        }
        #endregion

        #region Painting
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            base.OnPaint(e);

            DrawScreen(graphics);
            DrawPixels(graphics);
        }

        private void DrawScreen(Graphics graphics)
        {
            using Pen back = new Pen(Color.FromArgb(185, 185, 185));
            // A dot every 16 screen pixels marks every 8 display pixels, which matches the page
            // height.
            for (int i = 16; i < Width; i += 16)
            {
                for (int j = 16; j < Height; j += 16)
                    graphics.DrawRectangle(back, i + 1, j + 1, 0.5f, 0.5f);
            }
            graphics.DrawRectangle(back, 0, 0, Width - 1, Height - 1);
        }

        private void DrawPixels(Graphics graphics)
        {
            using Pen pen = new Pen(ForeColor);
            for (int index = 0; index < Dots.Length; ++index)
            {
                byte mask = Dots[index];
                for (byte bit = 0; bit < 8; ++bit)
                {
                    if ((mask & 0x01) != 0)
                    {
                        // Index 245 with bit 3 set gives page 1 and column 5, so top is 16 + 6 =
                        // 22 and left is 10. The dot is drawn at 11, 23, past the border.
                        int y = (index / Pixels.Width);
                        int x = index - (y * Pixels.Width);
                        int top = (y * 16) + (bit * 2);
                        int left = x * 2;
                        graphics.DrawRectangle(pen, left + 1, top + 1, 1, 1);
                    }
                    mask >>= 1;
                }
            }
        }
        #endregion

        #region Constants
        private static Size Pixels = new Size(240, 128);
        #endregion
    }
}
