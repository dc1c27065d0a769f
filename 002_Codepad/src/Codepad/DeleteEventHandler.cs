/*
 * Internal handler type for events carrying DeleteEventArgs, usable only inside this assembly.
 */
namespace Codepad {

  internal delegate void DeleteEventHandler(object sender, DeleteEventArgs e);

}
