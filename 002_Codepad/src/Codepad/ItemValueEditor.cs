/*
 * Two value editor choices; None is zero and therefore the default.
 */
namespace Codepad {
  public enum ItemValueEditor { None, Keypad };
}
