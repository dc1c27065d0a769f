/*
 * Two edit modes, with INS as zero (the default) and OVR as one.
 */
namespace Codepad {
  public enum EditMode {
    INS, OVR
  }
}
