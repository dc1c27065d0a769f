using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Codepad
{
	/// <summary>
	/// The search text and options that FindDialog sets, the search history, and the searches in
	/// an editor, in lines and in the files of a folder. A hit lies within one line.
	/// </summary>
	public class Find
	{
		// The files a project folder search reads, as ProjectView lists them.
		static readonly string[] Extensions = { ".vis", ".bas", ".txt" };

		public string SearchText = "";
		public bool MatchCase;
		public bool WholeWord;
		public bool SubFolders;
		public RecentStrings History = new RecentStrings(10);

		public void LoadFromRegistry(string name)
		{
			History.LoadFromRegistry(name);
			if (History.Count > 0) SearchText = History[0];
		}

		public void SaveToRegistry(string name)
		{
			History.SaveToRegistry(name);
		}

		bool IsWordChar(string line, int i)
		{
			return i >= 0 && i < line.Length && (Char.IsLetterOrDigit(line[i]) || line[i] == '_');
		}

		// Index of the first hit at or after start, or -1.
		int IndexIn(string line, int start)
		{
			var comparison = MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			if (start > line.Length) return -1;
			for (int i = line.IndexOf(SearchText, start, comparison); i >= 0; i = line.IndexOf(SearchText, i + 1, comparison))
			{
				if (!WholeWord || (!IsWordChar(line, i - 1) && !IsWordChar(line, i + SearchText.Length))) return i;
			}
			return -1;
		}

		/// <summary>
		/// Selects the next hit: from the top (Begin), after the selection or caret (Forward) or
		/// before it (Backwards). Without a hit it says so, leaves the editor as it is and returns
		/// false; an empty search text finds nothing and says nothing.
		/// </summary>
		public bool TextInEditor(Editor editor, Search search)
		{
			if (SearchText == "") return false;
			string[] lines = editor.Lines;
			int line = editor.Line - 1;
			int pos = editor.Column - 1;
			if (search == Search.Begin) { line = 0; pos = 0; }
			if (search == Search.Backwards)
			{
				for (int n = Math.Min(line, lines.Length - 1); n >= 0; n--, pos = int.MaxValue)
				{
					int hit = -1;
					for (int i = IndexIn(lines[n], 0); i >= 0 && i < pos; i = IndexIn(lines[n], i + 1)) hit = i;
					if (hit >= 0)
					{
						editor.SelectLine(n + 1, hit + 1, SearchText.Length);
						return true;
					}
				}
			}
			else
			{
				if (search == Search.Forward) pos += editor.Selection.Length;
				for (int n = line; n < lines.Length; n++, pos = 0)
				{
					int hit = IndexIn(lines[n], pos);
					if (hit >= 0)
					{
						editor.SelectLine(n + 1, hit + 1, SearchText.Length);
						return true;
					}
				}
			}
			MessageDlg.Show("Find", "Search text \"" + SearchText + "\" not found.", MessageDlgButtons.OK, MessageDlgIcon.Information);
			return false;
		}

		/// <summary>
		/// Adds "  file(line): text" for each line with a hit and returns their count.
		/// </summary>
		public int TextInLines(ListBox.ObjectCollection items, string[] lines, string file)
		{
			int count = 0;
			if (SearchText == "") return 0;
			for (int i = 0; i < lines.Length; i++)
			{
				if (IndexIn(lines[i], 0) >= 0)
				{
					items.Add("  " + file + "(" + (i + 1).ToString() + "): " + lines[i].Trim());
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// TextInLines over the code, visu and text files of the folder, and of its subfolders
		/// when SubFolders is set.
		/// </summary>
		public int TextInFiles(ListBox.ObjectCollection items, string folder)
		{
			int count = 0;
			if (SearchText == "") return 0;
			var option = SubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
			foreach (string file in Directory.GetFiles(folder, "*.*", option))
			{
				if (Extensions.Contains(Path.GetExtension(file).ToLower()))
					count += TextInLines(items, File.ReadAllLines(file), file);
			}
			return count;
		}
	}
}
