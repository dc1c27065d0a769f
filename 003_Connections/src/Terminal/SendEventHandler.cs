using System.Windows.Forms;

namespace Terminal
{
	// send data event
	internal delegate void SendEventHandler(object sender, SendEventArgs e);
}
