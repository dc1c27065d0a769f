using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FolderSelect
{
	/// <summary>
	/// A small folder tree that the caller places and sizes itself (Location, Height);
	/// FullPath is the folder chosen with OK. Subfolders are read when a node is expanded.
	/// </summary>
	public class FolderSelectDialog : Form
	{
		readonly TreeView FolderTree;
		// Kept as it is selected: Mono drops the tree's selection when the dialog closes.
		string SelectedPath = "";

		public FolderSelectDialog()
		{
			Text = "Select Folder";
			StartPosition = FormStartPosition.Manual;
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			ShowInTaskbar = false;
			Size = new Size(300, 420);

			FolderTree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
			FolderTree.BeforeExpand += OnBeforeExpand;
			FolderTree.AfterSelect += (s, e) => SelectedPath = (string)e.Node.Tag;

			var buttons = new Panel { Dock = DockStyle.Bottom, Height = 34 };
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(75, 23), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(75, 23), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			ok.Location = new Point(buttons.Width - 164, 6);
			cancel.Location = new Point(buttons.Width - 83, 6);
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;

			Controls.Add(FolderTree);
			Controls.Add(buttons);

			foreach (string drive in Directory.GetLogicalDrives())
				AddFolder(FolderTree.Nodes, drive, drive);
		}

		/// <summary>
		/// The selected folder, or "" when none is selected.
		/// </summary>
		public string FullPath
		{
			get { return SelectedPath; }
		}

		static void AddFolder(TreeNodeCollection nodes, string text, string path)
		{
			TreeNode node = nodes.Add(text);
			node.Tag = path;
			// A placeholder child gives the node its expand button until it is opened.
			node.Nodes.Add("");
		}

		void OnBeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag == null)
			{
				e.Node.Nodes.Clear();
				try
				{
					foreach (string folder in Directory.GetDirectories((string)e.Node.Tag))
						AddFolder(e.Node.Nodes, Path.GetFileName(folder), folder);
				}
				catch (Exception) { }
			}
		}
	}
}
