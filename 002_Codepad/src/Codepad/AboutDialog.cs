using System.Drawing;
using System.Windows.Forms;

namespace Codepad
{
	/// <summary>
	/// Shows the product name, version and copyright of the program.
	/// </summary>
	public class AboutDialog : Form
	{
		public AboutDialog()
		{
			Text = "About " + Application.ProductName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(340, 130);

			string copyright = "";
			object[] attributes = typeof(AboutDialog).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
			if (attributes.Length > 0)
				copyright = ((System.Reflection.AssemblyCopyrightAttribute)attributes[0]).Copyright;

			Controls.Add(new Label {
				Text = Application.ProductName + " - Embedded BASIC development environment\n\nVersion " + Application.ProductVersion + "\n" + copyright,
				Location = new Point(12, 12),
				Size = new Size(316, 76)
			});
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(253, 95), Size = new Size(75, 23) };
			Controls.Add(ok);
			AcceptButton = ok;
			CancelButton = ok;
		}
	}
}
