/*
 * Regular is 0, Italic 1 and Bold 2, unlike System.Drawing.FontStyle, so convert rather than cast.
 */
namespace Codepad {
  public enum ItemFontStyle { Regular, Italic, Bold };
}
