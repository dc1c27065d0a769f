/*
 * Gives the menu renderer a light theme: gray borders and near-white separators and image margin.
 * Hover states use SelectColor, and checked or pressed states use PressedColor. Each override
 * returns one fixed color, so every gradient draws flat.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Themes {
  public class ThemeColorTable : ProfessionalColorTable {
    /// <summary>
    /// Set in the constructor; every selected-state override returns it.
    /// </summary>
    readonly Color SelectColor = Color.Empty;
    readonly Color PressedColor = Color.Empty;

    public ThemeColorTable() {
      SelectColor  = Color.LightGray;
      PressedColor = Color.FromArgb(100, 190, 220);
    }
    public override Color MenuBorder {
      get { return Color.Gray; }
    }

    public override Color ToolStripBorder {
      get { return Color.Gray; }
    }

    /// <summary>
    /// Dark and light separator lines differ only slightly, so the divider stays faint.
    /// </summary>
    public override Color SeparatorDark {
      get { return Color.FromArgb(220, 220, 220); }
    }

    public override Color SeparatorLight {
      get { return Color.FromArgb(250, 250, 250); }
    }

    /// <summary>
    /// Begin, middle and end share one color, making the image margin a solid strip.
    /// </summary>
    public override Color ImageMarginGradientBegin {
      get { return Color.FromArgb(250, 250, 250); }
    }

    public override Color ImageMarginGradientMiddle {
      get { return Color.FromArgb(250, 250, 250); }
    }

    public override Color ImageMarginGradientEnd {
      get { return Color.FromArgb(250, 250, 250); }
    }

    /// <summary>
    /// The border shares the selection fill, so a hovered item shows no separate outline.
    /// </summary>
    public override Color MenuItemBorder {
      get { return SelectColor; }
    }

    public override Color MenuItemSelected {
      get { return SelectColor; }
    }

    public override Color MenuItemSelectedGradientBegin {
      get { return SelectColor; }
    }

    public override Color MenuItemSelectedGradientEnd {
      get { return SelectColor; }
    }

    public override Color ButtonSelectedBorder {
      get { return SelectColor; }
    }

    public override Color ButtonSelectedHighlight {
      get { return SelectColor; }
    }

    public override Color ButtonSelectedHighlightBorder {
      get { return SelectColor; }
    }

    public override Color ButtonSelectedGradientMiddle {
      get { return SelectColor; }
    }

    public override Color ButtonSelectedGradientBegin {
      get { return SelectColor; }
    }

    public override Color ButtonSelectedGradientEnd {
      get { return SelectColor; }
    }

    /// <summary>
    /// Checked and pressed buttons share one color, so both states look the same.
    /// </summary>
    public override Color ButtonCheckedHighlight {
      get { return PressedColor; }
    }

    public override Color ButtonCheckedHighlightBorder {
      get { return PressedColor; }
    }

    public override Color ButtonPressedBorder {
      get { return PressedColor; }
    }

    public override Color ButtonPressedHighlight {
      get { return PressedColor; }
    }

    public override Color ButtonPressedHighlightBorder {
      get { return PressedColor; }
    }

    public override Color ButtonPressedGradientMiddle {
      get { return PressedColor; }
    }

    public override Color ButtonPressedGradientBegin {
      get { return PressedColor; }
    }

    public override Color ButtonPressedGradientEnd {
      get { return PressedColor; }
    }
  }
}
