/*
 * Supplies colors to the ToolStripProfessionalRenderer that draws the terminal's context menu. The
 * menu gets gray borders, near-white separators and image margin, light gray for hovered items and
 * buttons, and a blue for checked and pressed buttons. Each gradient override returns the same
 * color for begin, middle and end, so those gradients draw as solid fills.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Themes
{
    public class ThemeColorTable : ProfessionalColorTable
    {
        #region ProfessionalColorTable

        /// <summary>
        /// The Color.Empty initializers are always replaced by the constructor before any override
        /// reads these fields.
        /// </summary>
        readonly Color SelectColor = Color.Empty;
        readonly Color PressedColor = Color.Empty;

        public ThemeColorTable()
        {
            SelectColor = Color.LightGray;
            // An opaque blue with red 100, green 190 and blue 220, shared by every checked and
            // pressed override.
            PressedColor = Color.FromArgb(100, 190, 220);
        }
        public override Color MenuBorder => Color.Gray;

        public override Color ToolStripBorder => Color.Gray;


        /// <summary>
        /// The dark and light separator lines are two nearly white grays, so the separator stays
        /// faint on the menu background.
        /// </summary>
        public override Color SeparatorDark => Color.FromArgb(220, 220, 220);
        public override Color SeparatorLight => Color.FromArgb(250, 250, 250);

        public override Color ImageMarginGradientBegin => Color.FromArgb(250, 250, 250);
        public override Color ImageMarginGradientMiddle => Color.FromArgb(250, 250, 250);
        public override Color ImageMarginGradientEnd => Color.FromArgb(250, 250, 250);


        public override Color MenuItemBorder => SelectColor;
        public override Color MenuItemSelected => SelectColor;
        public override Color MenuItemSelectedGradientBegin => SelectColor;
        public override Color MenuItemSelectedGradientEnd => SelectColor;


        public override Color ButtonSelectedBorder => SelectColor;
        public override Color ButtonSelectedHighlight => SelectColor;
        public override Color ButtonSelectedHighlightBorder => SelectColor;
        public override Color ButtonSelectedGradientMiddle => SelectColor;
        public override Color ButtonSelectedGradientBegin => SelectColor;
        public override Color ButtonSelectedGradientEnd => SelectColor;


        public override Color ButtonCheckedHighlight => PressedColor;
        public override Color ButtonCheckedHighlightBorder => PressedColor;

        public override Color ButtonPressedBorder => PressedColor;
        public override Color ButtonPressedHighlight => PressedColor;
        public override Color ButtonPressedHighlightBorder => PressedColor;
        public override Color ButtonPressedGradientMiddle => PressedColor;
        public override Color ButtonPressedGradientBegin => PressedColor;
        public override Color ButtonPressedGradientEnd => PressedColor;

        #endregion
    }
}
