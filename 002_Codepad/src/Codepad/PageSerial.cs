/*
 * Fifteen port choices; USB1 casts to 0, not 1, and USB15 to 14.
 */
namespace Codepad {
  public enum PageSerial {
    USB1,
    USB2,
    USB3,
    USB4,
    USB5,
    USB6,
    USB7,
    USB8,
    USB9,
    USB10,
    USB11,
    USB12,
    USB13,
    USB14,
    USB15
  }
}
