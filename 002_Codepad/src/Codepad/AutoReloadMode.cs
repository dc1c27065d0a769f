/*
 * Lists three automatic reload choices; None is zero and so the default value.
 */
namespace Codepad {
    public enum AutoReloadMode {
        None,
        Ask,
        Silent
    }
}
