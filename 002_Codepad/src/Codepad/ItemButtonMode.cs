/*
 * Two button modes; Set is zero and therefore the default.
 */
namespace Codepad {
  public enum ItemButtonMode { Set, Toggle };
}
