using System;
using System.Drawing;
using System.Windows.Forms;

// Shared by the IDE and the download utility (which compiles this file as a link).
#if DOWNLOADUTILITY
namespace DownloadUtility
#else
namespace Codepad
#endif
{
	/// <summary>
	/// A message box with a caption, a text, an icon and one of the button sets of
	/// MessageDlgButtons; each button closes it with its own DialogResult.
	/// </summary>
	public class MessageDlg : Form
	{
		public MessageDlg(string caption, string text, MessageDlgButtons buttons, MessageDlgIcon icon)
		{
			DialogResult[] results;
			switch (buttons)
			{
				case MessageDlgButtons.YesNo: results = new[] { DialogResult.Yes, DialogResult.No }; break;
				case MessageDlgButtons.OKCancel: results = new[] { DialogResult.OK, DialogResult.Cancel }; break;
				case MessageDlgButtons.YesNoCancel: results = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
				case MessageDlgButtons.IgnoreYesNoCancel: results = new[] { DialogResult.Ignore, DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
				default: results = new[] { DialogResult.OK }; break;
			}

			Icon image = null;
			switch (icon)
			{
				case MessageDlgIcon.Error: image = SystemIcons.Error; break;
				case MessageDlgIcon.Warning: image = SystemIcons.Warning; break;
				case MessageDlgIcon.Question: image = SystemIcons.Question; break;
				case MessageDlgIcon.Information: image = SystemIcons.Information; break;
			}

			Text = caption;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;

			int left = 12;
			if (image != null)
			{
				Controls.Add(new PictureBox { Image = image.ToBitmap(), Location = new Point(12, 12), Size = new Size(32, 32) });
				left = 56;
			}
			// The text wraps at 360 pixels.
			Size size = TextRenderer.MeasureText(text, Font, new Size(360, 0), TextFormatFlags.WordBreak);
			Controls.Add(new Label { Text = text, Location = new Point(left, 12), Size = size });
			int width = Math.Max(left + size.Width + 12, results.Length * 81 + 18);
			int top = Math.Max(44, 12 + size.Height) + 12;

			// The buttons stand right-aligned in the order of the set; the first is the default
			// and the last answers Escape.
			for (int i = 0; i < results.Length; i++)
			{
				var button = new Button { Text = results[i].ToString(), DialogResult = results[i], Size = new Size(75, 23) };
				button.Location = new Point(width - (results.Length - i) * 81 - 6, top);
				Controls.Add(button);
				if (i == 0)
					AcceptButton = button;
				if (i == results.Length - 1)
					CancelButton = button;
			}
			ClientSize = new Size(width, top + 35);
		}

		public static DialogResult Show(string caption, string text, MessageDlgButtons buttons, MessageDlgIcon icon)
		{
			using (var dialog = new MessageDlg(caption, text, buttons, icon))
				return dialog.ShowDialog();
		}
	}
}
