/*
 * Overrides the professional ToolStrip color table so that menus and tool strips draw flat: each
 * gradient's begin, middle and end return one color, so no shading shows. Borders are gray,
 * hovered or selected items and buttons share a light gray, and pressed or checked buttons share a
 * light blue.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Themes
{
  public class ThemeColorTable : ProfessionalColorTable
  {
    /// <summary>
    /// Every selected-state override returns this field, so changing it recolors all hover
    /// highlights at once; readonly still lets the constructor set it.
    /// </summary>
    private readonly Color SelectColor = Color.Empty;
    /// <summary>
    /// Shared by every checked and pressed button state.
    /// </summary>
    private readonly Color PressedColor = Color.Empty;

    public ThemeColorTable()
    {
      SelectColor = Color.LightGray;
      PressedColor = Color.FromArgb(100, 190, 220);
   }

    public override Color MenuBorder
    {
      get { return Color.Gray; }
    }

    public override Color ToolStripBorder
    {
      get { return Color.Gray; }
    }

    /// <summary>
    /// Paired with SeparatorLight below, this gives the separator line a near-white two-tone look.
    /// </summary>
    public override Color SeparatorDark
    {
      get { return Color.FromArgb(220, 220, 220); }
    }

    public override Color SeparatorLight
    {
      get { return Color.FromArgb(250, 250, 250); }
    }

    /// <summary>
    /// Begin, middle and end of the image margin are equal, so the margin beside menu items draws
    /// as a plain band.
    /// </summary>
    public override Color ImageMarginGradientBegin
    {
      get { return Color.FromArgb(250, 250, 250); }
    }

    public override Color ImageMarginGradientMiddle
    {
      get { return Color.FromArgb(250, 250, 250); }
    }

    public override Color ImageMarginGradientEnd
    {
      get { return Color.FromArgb(250, 250, 250); }
    }

    public override Color MenuItemBorder
    {
      get { return SelectColor; }
    }

    public override Color MenuItemSelected
    {
      get { return SelectColor; }
    }
    
    public override Color MenuItemSelectedGradientBegin
    {
      get { return SelectColor; }
    }

    public override Color MenuItemSelectedGradientEnd
    {
      get { return SelectColor; }
    }
    public override Color ButtonSelectedBorder
    {
      get { return SelectColor; }
    }

    public override Color ButtonSelectedHighlight
    {
      get { return SelectColor; }
    }

    public override Color ButtonSelectedHighlightBorder
    {
      get { return SelectColor; }
    }

    public override Color ButtonSelectedGradientMiddle
    {
      get { return SelectColor; }
    }

    public override Color ButtonSelectedGradientBegin
    {
      get { return SelectColor; }
    }

    public override Color ButtonSelectedGradientEnd
    {
      get { return SelectColor; }
    }

    /// <summary>
    /// Checked buttons take the pressed color, so a button that is checked looks the same as one
    /// held down.
    /// </summary>
    public override Color ButtonCheckedHighlight
    {
      get { return PressedColor; }
    }

    public override Color ButtonCheckedHighlightBorder
    {
      get { return PressedColor; }
    }

    public override Color ButtonPressedBorder
    {
      get { return PressedColor; }
    }

    public override Color ButtonPressedHighlight
    {
      get { return PressedColor; }
    }

    public override Color ButtonPressedHighlightBorder
    {
      get { return PressedColor; }
    }

    public override Color ButtonPressedGradientMiddle
    {
      get { return PressedColor; }
    }

    public override Color ButtonPressedGradientBegin
    {
      get { return PressedColor; }
    }

    public override Color ButtonPressedGradientEnd
    {
      get { return PressedColor; }
    }

  }
  
 }
