/*
 * Internal handler type for events carrying RequestEventArgs, usable only inside this assembly.
 */
namespace Codepad {

  internal delegate void RequestEventHandler(object sender, RequestEventArgs e);

}
