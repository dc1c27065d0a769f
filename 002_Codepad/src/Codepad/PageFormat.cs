/*
 * Five format choices indexed zero to four, with Data8N1 at zero.
 */
namespace Codepad {
  public enum PageFormat {
    Data8N1,
    Data8E1,
    Data8O1,
    Data7E2,
    Data7O2
  }
}
