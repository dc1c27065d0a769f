/*
 * Four button styles, numbered from Button at zero to Transparent at three.
 */
namespace Codepad {
  public enum ItemButtonStyle { Button, Modern, Borderless, Transparent };
}
