/*
 * A fixed dialog that shows the application's product name and its assembly version in one label.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Codepad
{
	/// <summary>
	/// Shows the product name and version of the program.
	/// </summary>
	public class AboutDialog : DialogForm
	{
		public AboutDialog()
		{
			Text = "About " + Application.ProductName;
			ClientSize = new Size(340, 130);

			Controls.Add(new Label {
				Text = Application.ProductName + " - Embedded BASIC development environment\n\nVersion " + typeof(AboutDialog).Assembly.GetName().Version,
				Location = new Point(12, 12),
				Size = new Size(316, 76)
			});
			// The single OK button is both the accept and the cancel button, so Enter and Escape
			// both close the dialog with OK.
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(253, 95), Size = new Size(75, 23) };
			Controls.Add(ok);
			AcceptButton = ok;
			CancelButton = ok;
		}
	}
}
