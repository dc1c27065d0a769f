/*
 * Public handler type for events that carry a SendEventArgs payload.
 */
namespace Terminal {
  public delegate void SendEventHandler(object sender, SendEventArgs e);
}
