/*
 * Values are indices, not rates: Baud300 casts to 0 and Baud921600 to 12.
 */
namespace Codepad {
  public enum PageBaudrate {
    Baud300,
    Baud600,
    Baud1200,
    Baud2400,
    Baud4800,
    Baud9600,
    Baud19200,
    Baud38400,
    Baud57600,
    Baud115200,
    Baud230400,
    Baud460800,
    Baud921600
  }
}
