/*
 * Nine font choices stored as indices, from Arial at zero to Monospace at eight.
 */
namespace Codepad {
  public enum ItemFontName { Arial, Impact, Tahoma, Calibri, Verdana, SegoeUI, Trebuchet, Helvetica, Monospace };
}
