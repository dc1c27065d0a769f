/*
 * Public handler type for events that carry a ProgressEventArgs payload.
 */
namespace Connections {
  public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}
