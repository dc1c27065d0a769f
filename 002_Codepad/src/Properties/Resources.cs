/*
 * Supplies the images for tool buttons and the project tree as static properties. Each read builds
 * a new blank 16x16 bitmap, and nothing is cached, so two reads never return the same object, and
 * every caller owns and may dispose the one it gets without affecting others.
 */
using System.Drawing;

namespace Codepad.Properties
{
	/// <summary>
	/// The images the IDE's files read; blank placeholders.
	/// </summary>
	internal static class Resources
	{
		internal static Bitmap Close => new Bitmap(16, 16);
		internal static Bitmap Copy => new Bitmap(16, 16);
		internal static Bitmap Cross => new Bitmap(16, 16);
		internal static Bitmap Delete => new Bitmap(16, 16);
		internal static Bitmap Led_blue => new Bitmap(16, 16);
		internal static Bitmap Led_off => new Bitmap(16, 16);
		internal static Bitmap More => new Bitmap(16, 16);
		internal static Bitmap Open => new Bitmap(16, 16);
		internal static Bitmap Paste => new Bitmap(16, 16);
		internal static Bitmap Refresh => new Bitmap(16, 16);
		internal static Bitmap Select => new Bitmap(16, 16);

		// ProjectImages, in the order of ProjectView's RootIndex .. ProtectedFileIndex.
		internal static Bitmap ProjectRoot => new Bitmap(16, 16);
		internal static Bitmap ProjectFolder => new Bitmap(16, 16);
		internal static Bitmap ProjectImports => new Bitmap(16, 16);
		internal static Bitmap CodeFile => new Bitmap(16, 16);
		internal static Bitmap ProjectFile => new Bitmap(16, 16);
		internal static Bitmap ProtectedFile => new Bitmap(16, 16);
	}
}
