using System.Drawing;

namespace DownloadUtility.Properties
{
	/// <summary>
	/// The images the utility's files read; blank placeholders.
	/// </summary>
	internal static class Resources
	{
		internal static Bitmap Delete
		{
			get { return new Bitmap(16, 16); }
		}
	}
}
