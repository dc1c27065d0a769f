/*
 * Public handler type for events that carry an OpenEventArgs payload.
 */
namespace Codepad {

  public delegate void OpenEventHandler(object sender, OpenEventArgs e);

}
