/*
 * Five icon choices; None is zero and therefore the default value.
 */
namespace Codepad {
  public enum MessageDlgIcon {
    None,
    Error,
    Warning,
    Question,
    Information
  }
}
