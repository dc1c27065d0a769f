/*
 * Builds a fixed-size borderless window, centred on the screen and kept off the taskbar, filled by
 * one label that shows the product name and, on a second line, the assembly version.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Codepad
{
	/// <summary>
	/// Borderless start window with the product name and version.
	/// </summary>
	public class SplashScreen : Form
	{
		public SplashScreen()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			BackColor = Color.White;
			ClientSize = new Size(360, 120);
			Controls.Add(new Label {
				Text = Application.ProductName + "\n" + "Version " + typeof(SplashScreen).Assembly.GetName().Version,
				Font = new Font(Font.FontFamily, 14),
				TextAlign = ContentAlignment.MiddleCenter,
				Dock = DockStyle.Fill
			});
		}
	}
}
