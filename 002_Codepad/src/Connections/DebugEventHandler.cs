/*
 * Public handler type for events that carry a DebugEventArgs payload.
 */
namespace Connections {
  public delegate void DebugEventHandler(object sender, DebugEventArgs e); 
}
