/*
 * Public handler type for events that carry a FaultEventArgs payload.
 */
namespace Connections {
  public delegate void FaultEventHandler(object sender, FaultEventArgs e);
}
