/*
 * Three search choices: Begin at zero, Forward at one, Backwards at two.
 */
namespace Codepad {
  public enum Search {
    Begin,
    Forward,
    Backwards
  }
}
