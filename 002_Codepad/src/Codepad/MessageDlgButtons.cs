/*
 * Five button sets, from OK at zero to IgnoreYesNoCancel at four.
 */
namespace Codepad {
  public enum MessageDlgButtons {
    OK,
    YesNo,
    OKCancel,
    YesNoCancel,
    IgnoreYesNoCancel
  }
}
