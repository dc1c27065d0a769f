/*
 * Handler type used by Connection.DataReceived, carrying a DataReceivedEventArgs payload.
 */
namespace Connections {
  public delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs e);

}
