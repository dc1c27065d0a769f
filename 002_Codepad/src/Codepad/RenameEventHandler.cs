/*
 * Internal handler type for events carrying RenameEventArgs, usable only inside this assembly.
 */
namespace Codepad {

  internal delegate void RenameEventHandler(object sender, RenameEventArgs e);

}
