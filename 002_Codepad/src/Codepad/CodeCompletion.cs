namespace Codepad
{
	/// <summary>
	/// Code completion of an editor (Editor.CodeCompletion); neither editor offers it, both return
	/// null.
	/// </summary>
	public class CodeCompletion
	{
	}
}
