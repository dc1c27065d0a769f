/*
 * Three alignments, with Left at zero, Right at one and Center at two.
 */
namespace Codepad {
  public enum ItemTextAlign { Left, Right, Center };
}
