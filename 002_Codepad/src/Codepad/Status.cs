namespace Codepad
{
	/// <summary>
	/// The part of the status bar and tool buttons that UpdateStatusbar refreshes.
	/// </summary>
	enum Status
	{
		Init,
		Mode,
		Caret,
		Editor,
		Device,
		Connection
	}
}
