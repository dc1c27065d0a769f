/*
 * Public handler type for events that carry a TraceEventArgs payload.
 */
namespace Connections {
  public delegate void TraceEventHandler(object sender, TraceEventArgs e);
}
