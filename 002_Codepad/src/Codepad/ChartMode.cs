/*
 * Three chart states; None is zero, so it is every new field's initial value.
 */
namespace Codepad {
    public enum ChartMode {
      None,
      Dragging,
      Selecting
    }
}
