/*
 * Enumerates the icon and button sets a message dialog can use.
 */
using System.Windows.Forms;

namespace DownloadUtility
{
	public enum MessageDlgIcon
	{
		None, Error, Warning, Question, Information
	}

	public enum MessageDlgButtons
	{
		OK, YesNo, OKCancel, YesNoCancel, IgnoreYesNoCancel
	}
}
