/*
 * Shows a working folder as a tree of folders and of files ending in .vis, .bas or .txt, and lets
 * the user add, rename, drag to move, and delete them, and mark one file as the project. A node's
 * image index doubles as its kind, and ExpandFilePath turns a node's tree path into a disk path by
 * swapping the root label for WorkingFolder. Every disk change is reported to the owner through
 * FileRenamed, FileDeleted or SelectedProjectChanged, posted with Parent.BeginInvoke so handlers
 * run after the current UI event ends. The project is kept as a tree path string, and it is saved
 * through RegSection together with the working folder and the expanded nodes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Themes;
using Codepad.Properties;
using System;

namespace Codepad
{
  /// <summary>
  /// Tree view over the working folder, with its own context menu, keyboard keys, drag and drop,
  /// and owner drawing of the selected node.
  /// </summary>
  class ProjectView : TreeView
  {
    /// <summary>
    /// Image indexes also act as node kinds: a test of ImageIndex &lt;= ImportsIndex means root,
    /// folder or imports folder, that is, a node that can hold others, while the higher values mark
    /// files.
    /// </summary>
    public const int RootIndex = 0;
    public const int FolderIndex = 1;
    public const int ImportsIndex = 2;
    public const int CodeFileIndex = 3;
    public const int ProjectFileIndex = 4;
    public const int ProtectedFileIndex = 5;

    /// <summary>
    /// Remembered by Expanded; BuildSubTree reads it on each rebuild to decide whether folders that
    /// hold files open again.
    /// </summary>
    bool IsExpanded = false;

    /// <summary>
    /// Compared case-insensitively with the disk path of each folder node to pick the imports icon.
    /// </summary>
    string ImportFolder = "";
    /// <summary>
    /// Base of every disk path made by ExpandFilePath; the root label is replaced by this value.
    /// </summary>
    string WorkingFolder = "";
    /// <summary>
    /// Tree path of the project node, root label included, for example "Work\src\Main.bas"; the
    /// empty string means no project.
    /// </summary>
    string SelectedProject = "";

    ToolStripMenuItem AddMenuItem;
    ToolStripMenuItem NewFileMenuItem;
    ToolStripMenuItem OpenMenuItem;
    ToolStripMenuItem RenameMenuItem;
    ToolStripMenuItem DeleteMenuItem;
    ToolStripMenuItem NewFolderMenuItem;
    ToolStripMenuItem ExpandViewMenuItem;
    ToolStripMenuItem CollapseViewMenuItem;
    ToolStripMenuItem RefreshViewMenuItem;
    ToolStripMenuItem SelectProjectMenuItem;
    ToolStripMenuItem UnselectProjectMenuItem;
    ToolStripMenuItem OpenFileExplorerMenuItem;

    /// <summary>
    /// Matched against FileInfo.Extension with an ordinal compare, so "a.BAS" is not listed.
    /// </summary>
    readonly string[] Extensions = { ".vis", ".bas", ".txt" };

    /// <summary>
    /// All three are raised through the Do* methods, which post them to the parent control instead
    /// of calling them directly.
    /// </summary>
    public DeleteEventHandler FileDeleted;
    public RenameEventHandler FileRenamed;
    public EventHandler SelectedProjectChanged;

    [DllImport("user32.dll", EntryPoint = "SendMessage")]
    static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

    /// <summary>
    /// TVM_SETEXTENDEDSTYLE takes the style mask in wParam and the values in lParam, so passing the
    /// flag in both turns on double buffering and leaves other extended styles as they are.
    /// </summary>
    const int TVM_SETEXTENDEDSTYLE = 0x1100 + 44;
    const int TVS_EX_DOUBLEBUFFER = 0x0004;

    public ProjectView(Control parent)
    {
      Parent = parent;
      Dock = DockStyle.Fill;
      DrawMode = TreeViewDrawMode.OwnerDrawText;
      BackColor = SystemColors.Window;
      BorderStyle = BorderStyle.None;
      AddMenuItem = new ToolStripMenuItem("&Add");
      AddMenuItem.Padding = new Padding(0, 1, 0, 1);
      AddMenuItem.Margin = new Padding(0, 1, 0, 1);
      NewFileMenuItem = new ToolStripMenuItem("New &File");
      NewFileMenuItem.Click += OnNewFileClick;
      NewFileMenuItem.Padding = new Padding(0, 1, 0, 1);
      NewFileMenuItem.Margin = new Padding(0, 1, 0, 1);
      NewFolderMenuItem = new ToolStripMenuItem("New F&older");
      NewFolderMenuItem.Click += OnNewFolderClick;
      NewFolderMenuItem.Padding = new Padding(0, 1, 0, 1);
      NewFolderMenuItem.Margin = new Padding(0, 1, 0, 1);
      OpenMenuItem = new ToolStripMenuItem("&Open File", Resources.Open);
      OpenMenuItem.Click += OnOpenFileClick;
      OpenMenuItem.ShortcutKeys = Keys.Control | Keys.O;
      OpenMenuItem.ImageTransparentColor = Color.White;
      OpenMenuItem.Padding = new Padding(0, 1, 0, 1);
      OpenMenuItem.Margin = new Padding(0, 1, 0, 1);
      RenameMenuItem = new ToolStripMenuItem("&Rename               ");
      RenameMenuItem.Click += OnRenameFileClick;
      RenameMenuItem.ShortcutKeys = Keys.Control | Keys.R;
      RenameMenuItem.ImageTransparentColor = Color.White;
      RenameMenuItem.Padding = new Padding(0, 1, 0, 1);
      RenameMenuItem.Margin = new Padding(0, 1, 0, 1);
      DeleteMenuItem = new ToolStripMenuItem("&Delete", Resources.Delete);
      DeleteMenuItem.Click += OnDeleteFileClick;
      DeleteMenuItem.ImageTransparentColor = Color.White;
      DeleteMenuItem.Padding = new Padding(0, 1, 0, 1);
      DeleteMenuItem.Margin = new Padding(0, 1, 0, 1);
      SelectProjectMenuItem = new ToolStripMenuItem("&Select As Project", Resources.Select);
      SelectProjectMenuItem.Click += OnSelectProjectClick;
      SelectProjectMenuItem.ImageTransparentColor = Color.White;
      SelectProjectMenuItem.Padding = new Padding(0, 1, 0, 1);
      SelectProjectMenuItem.Margin = new Padding(0, 1, 0, 1);
      UnselectProjectMenuItem = new ToolStripMenuItem("&Unselect Project");
      UnselectProjectMenuItem.Click += OnUnselectProjectClick;
      UnselectProjectMenuItem.ImageTransparentColor = Color.White;
      UnselectProjectMenuItem.Padding = new Padding(0, 1, 0, 1);
      UnselectProjectMenuItem.Margin = new Padding(0, 1, 0, 1);
      RefreshViewMenuItem = new ToolStripMenuItem("Re&fresh", Resources.Refresh);
      RefreshViewMenuItem.Click += OnRefreshViewClick;
      RefreshViewMenuItem.ImageTransparentColor = Color.White;
      RefreshViewMenuItem.Padding = new Padding(0, 1, 0, 1);
      RefreshViewMenuItem.Margin = new Padding(0, 1, 0, 1);
      ExpandViewMenuItem = new ToolStripMenuItem("&Expand All");
      ExpandViewMenuItem.Click += OnExpandViewClick;
      ExpandViewMenuItem.ShortcutKeys = Keys.Control | Keys.E;
      ExpandViewMenuItem.Padding = new Padding(0, 1, 0, 1);
      ExpandViewMenuItem.Margin = new Padding(0, 1, 0, 1);
      CollapseViewMenuItem = new ToolStripMenuItem("&Collapse All");
      CollapseViewMenuItem.Click += OnCollapseViewClick;
      CollapseViewMenuItem.ShortcutKeys = Keys.Control | Keys.C;
      CollapseViewMenuItem.Padding = new Padding(0, 1, 0, 1);
      CollapseViewMenuItem.Margin = new Padding(0, 1, 0, 1);
      OpenFileExplorerMenuItem = new ToolStripMenuItem("Open File E&xplorer");
      OpenFileExplorerMenuItem.Click += OnOpenFileExplorerClick;
      OpenFileExplorerMenuItem.Padding = new Padding(0, 1, 0, 1);
      OpenFileExplorerMenuItem.Margin = new Padding(0, 1, 0, 1);
      // New File and New Folder only appear in the Add submenu, which OnContextMenuOpening enables
      // for folders only.
      AddMenuItem.DropDownItems.Add(NewFileMenuItem);
      AddMenuItem.DropDownItems.Add(NewFolderMenuItem);

      // Which items are enabled is decided each time the menu opens, from the node selected at
      // that moment.
      ContextMenuStrip = new ContextMenuStrip();
      ContextMenuStrip.Opening += OnContextMenuOpening;
      ContextMenuStrip.Renderer = new ToolStripProfessionalRenderer(new ThemeColorTable());
      ContextMenuStrip.ImageScalingSize = new Size(16, 16);
      ContextMenuStrip.Items.Add(AddMenuItem);
      ContextMenuStrip.Items.Add("-");
      ContextMenuStrip.Items.Add(SelectProjectMenuItem);
      ContextMenuStrip.Items.Add(UnselectProjectMenuItem);
      ContextMenuStrip.Items.Add("-");
      ContextMenuStrip.Items.Add(OpenMenuItem);
      ContextMenuStrip.Items.Add(RenameMenuItem);
      ContextMenuStrip.Items.Add(DeleteMenuItem);
      ContextMenuStrip.Items.Add("-");
      ContextMenuStrip.Items.Add(OpenFileExplorerMenuItem);
      ContextMenuStrip.Items.Add("-");
      ContextMenuStrip.Items.Add(RefreshViewMenuItem);
      ContextMenuStrip.Items.Add(ExpandViewMenuItem);
      ContextMenuStrip.Items.Add(CollapseViewMenuItem);
      ShowLines = true;
      AllowDrop = true;
      Scrollable = true;
      // With no plus/minus buttons and no root lines, folders open through double-click, Expand
      // All or a rebuild.
      ShowPlusMinus = false;
      ShowRootLines = false;
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      // Set each time a handle is created, because a recreated native handle loses the extended
      // style.
      SendMessage(Handle, TVM_SETEXTENDEDSTYLE, (IntPtr)TVS_EX_DOUBLEBUFFER, (IntPtr)TVS_EX_DOUBLEBUFFER);
      base.OnHandleCreated(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Return follows the same path as a double-click, Insert starts a rename and Delete deletes,
      // each acting on SelectedNode.
      switch (e.KeyCode)
      {
        case Keys.Return:
          OnDoubleClick(e);
          break;
        case Keys.Insert:
          OnRenameFileClick(this, e);
          break;
        case Keys.Delete:
          OnDeleteFileClick(this, e);
          break;
      }
    }

    protected override void OnDrawNode(DrawTreeNodeEventArgs e)
    {
      // Only the selected node is drawn here, in white on dark gray, with the text moved 2 right
      // and 1 down inside the bounds; every other node is drawn by the control.
      if ((e.State & TreeNodeStates.Selected) == TreeNodeStates.Selected)
      {
        e.Graphics.FillRectangle(Brushes.DarkGray, e.Bounds);
        e.Graphics.DrawString(e.Node.Text, Font, Brushes.White, new Point(e.Bounds.Left + 2, e.Bounds.Top + 1));
      }
      else
      {
        e.DrawDefault = true;
      }
      base.OnDrawNode(e);
    }

    protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
    {
      // A right-click selects the node first, so the context menu, whose Opening handler reads
      // SelectedNode, acts on the node under the mouse.
      if (e.Button == MouseButtons.Right)
      {
        SelectedNode = e.Node;
      }
      base.OnNodeMouseClick(e);
    }

    protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
    {
      // Label is null when the edit is cancelled; then editing is turned off again so that a click
      // cannot start another edit.
      if (e.Label != null)
      {
        TreeNode node = e.Node;
        string name = e.Label;
        bool done = false;
        if (name.Length > 0)
        {
          try
          {
            // During this event the node still has its old text, so FullPath and the paths of its
            // children still name the old location on disk.
            if (node.ImageIndex <= ImportsIndex)
            {
              TreeNodeList nodes = new TreeNodeList(node.Nodes);
              // Child file paths are taken before the move, so that a rename event can be raised
              // for each file that is now under the new folder name.
              List<string> oldnames = ExpandNodeNames(nodes);
              string oldname = ExpandFilePath(node.FullPath);
              string newname = Path.Combine(Path.GetDirectoryName(oldname), name);
              if (Directory.Exists(oldname))
              {
                Directory.Move(oldname, newname);
                foreach (string oldfile in oldnames)
                {
                  // For example, old folder "C:\W\src" renamed to "C:\W\lib" turns
                  // "C:\W\src\a.bas" into "C:\W\lib\a.bas".
                  string newfile = oldfile.Replace(oldname, newname);
                  DoFileRenamed(oldfile, newfile);
                }
              }
            }
            else
            {
              string oldname = ExpandFilePath(node.FullPath);
              string newname = Path.Combine(Path.GetDirectoryName(oldname), name);
              if (File.Exists(oldname))
              {
                File.Move(oldname, newname);
                DoFileRenamed(oldname, newname);
              }
            }
            // Commits the new label and turns LabelEdit off, so edits only start from the menu,
            // the Insert key or a new item.
            node.EndEdit(false);
            LabelEdit = false;
            done = true;
          }
          catch (Exception)
          {
          }
        }
        // An empty name or a failed move leaves done false, and editing starts again so the user
        // can type another name.
        if (!done)
        {
          // Posted so that BeginEdit runs after the control has closed the current edit box.
          this.BeginInvoke(new MethodInvoker(() => 
          {
            node.BeginEdit();
          }));
        }
      }
      else
      {
        LabelEdit = false;
      }
      base.OnAfterLabelEdit(e);
    }

    protected override void OnItemDrag(ItemDragEventArgs e)
    {
      // Only left-button drags start a move; the TreeNode itself is the drag data, which
      // OnDragOver and OnDragDrop read back.
      if (e.Button == MouseButtons.Left)
      {
        DoDragDrop(e.Item, DragDropEffects.Move);
      }
    }

    protected override void OnDragEnter(DragEventArgs e)
    {
      // Every drag is accepted as a move; whether the place under the mouse is valid is shown
      // through the selection in OnDragOver.
      e.Effect = DragDropEffects.Move;
    }

    protected override void OnDragOver(DragEventArgs e)
    {
      if (e.Data.GetData(typeof(TreeNode)) is TreeNode node)
      {
        Point pos = PointToClient(new Point(e.X, e.Y));
        TreeNode target = GetNodeAt(pos);
        // A target must be a root or folder, not the dragged node and not its current parent.
        if (target != null && target != node && target != node.Parent && target.ImageIndex <= ImportsIndex)
        {
          TreeNode parent = target;
          bool valid = true;
          // Walks up from the target; if the dragged node is among its ancestors the drop would
          // put a folder inside itself, e.g. dragging "src" onto "src\lib".
          while (parent != null && valid)
          {
            valid = node != parent;
            parent = parent.Parent;
          }
          if (valid)
          {
            SelectedNode = target;
            return;
          }
        }
        // Clearing the selection shows that dropping here does nothing.
        SelectedNode = null;
      }
    }

    protected override void OnDragDrop(DragEventArgs e)
    {
      // When a file already sits at the destination it is first moved aside to the same name plus
      // "_old", and an older "_old" file moves on to "_old_old" by the same call. Any exception is
      // swallowed, so a failed move raises no rename event.
      void MoveFile(string oldname, string newname)
      {
        try
        {
          Directory.CreateDirectory(Path.GetDirectoryName(newname));
          if (File.Exists(newname))
          {
            MoveFile(newname, newname + "_old");
            File.Delete(newname);
          }
          File.Move(oldname, newname);
          DoFileRenamed(oldname, newname);
        }
        catch (Exception)
        {
        }
      }

      void MoveFiles(List<string> oldnames, List<string> newnames)
      {
        // The two lists come from the same nodes before and after the move, so entries with the
        // same index belong to the same file.
        int index = 0;
        foreach (string oldname in oldnames)
        {
          MoveFile(oldname, newnames[index++]);
        }
      }

      if (e.Data.GetData(typeof(TreeNode)) is TreeNode node)
      {
        Point pos = PointToClient(new Point(e.X, e.Y));
        TreeNode target = GetNodeAt(pos);
        if (target != null && target != node && target != node.Parent && target.ImageIndex <= ImportsIndex)
        {
          TreeNode parent = target;
          bool valid = true;
          while (parent != null && valid)
          {
            valid = node != parent;
            parent = parent.Parent;
          }
          if (valid)
          {
            if (node.ImageIndex <= ImportsIndex)
            {
              // The child nodes are listed before the node moves; the same node objects give the
              // new paths once it hangs under the target.
              TreeNodeList oldnodes = new TreeNodeList(node.Nodes);
              string oldfolder = ExpandFilePath(node.FullPath);
              List<string> oldnames = ExpandNodeNames(oldnodes);
              node.Remove();
              target.Nodes.Add(node);
              // For example, dragging "Work\src" onto "Work\lib" turns "C:\W\src\a.bas" into
              // "C:\W\lib\src\a.bas".
              List<string> newnames = ExpandNodeNames(oldnodes);
              MoveFiles(oldnames, newnames);
              // Subfolders and the files the tree does not list follow the listed files. The old
              // folder is deleted once no file is left in it, so a file whose move failed stays.
              string newfolder = ExpandFilePath(node.FullPath);
              Directory.CreateDirectory(newfolder);
              foreach (string olddir in Directory.GetDirectories(oldfolder, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(newfolder + olddir.Substring(oldfolder.Length));
              foreach (string oldfile in Directory.GetFiles(oldfolder, "*", SearchOption.AllDirectories))
                MoveFile(oldfile, newfolder + oldfile.Substring(oldfolder.Length));
              if (Directory.GetFiles(oldfolder, "*", SearchOption.AllDirectories).Length == 0)
                Directory.Delete(oldfolder, true);
            }
            else
            {
              string oldfilename = ExpandFilePath(node.FullPath);
              node.Remove();
              target.Nodes.Add(node);
              // Read after the node is reparented, so the path already includes the target folder.
              string newfilename = ExpandFilePath(node.FullPath);
              MoveFile(oldfilename, newfilename);
            }
            // The project is held by its tree path, so a moved project file takes its new one.
            foreach (TreeNode moved in new TreeNodeList(target.Nodes))
            {
              if (moved.ImageIndex == ProjectFileIndex && moved.FullPath != SelectedProject)
              {
                SelectedProject = moved.FullPath;
                DoSelectedProjectChanged();
              }
            }
            // Opens the target so the dropped node can be seen there.
            target.Expand();
          }
        }
        // Reselects the dragged node, which also clears the highlight left by OnDragOver when the
        // drop was refused.
        SelectedNode = node;
      }
    }

    public bool Expanded
    {
      get { return IsExpanded; }
      // Expands or collapses the whole tree now and keeps the flag, so later rebuilds follow the
      // same mode.
      set 
      {
        if (value)
          ExpandAll();
        else
          CollapseAll();
        IsExpanded = value;
      }
    }

    public string PathName
    {
      get { return WorkingFolder; }
      // Setting the folder rebuilds the tree at once; a folder that does not exist leaves the
      // current tree untouched.
      set
      {
        WorkingFolder = value;
        ReadFolder(WorkingFolder);
      }
    }

    public string ModulesFolder
    {
      get { return ImportFolder; }
      // Rebuilds so the imports icon moves to the folder that now matches.
      set
      {
        ImportFolder = value;
        RefreshFolders();
      }
    }

    public void RefreshFolders()
    {
      // An empty tree is left alone; only a tree that was built once is reread.
      if (TopNode != null)
      {
        TreeNodeList nodes = new TreeNodeList(Nodes);
        List<string> expandednodes = new List<string>();
        // Expanded nodes and the top visible node are remembered by tree path and found again by
        // path after the rebuild, so nodes whose name changed on disk come back collapsed.
        string topnode = TopNode.FullPath;
        foreach (TreeNode node in nodes)
        {
          if (node.IsExpanded)
            expandednodes.Add(node.FullPath);
        }
        BeginUpdate();
        ReadFolder(WorkingFolder);
        TreeNodeList newnodes = new TreeNodeList(Nodes);
        TreeNode top = null;
        foreach (TreeNode node in newnodes)
        {
          if (expandednodes.Contains(node.FullPath))
            node.Expand();
          if (node.FullPath == topnode)
            top = node;
        }
        if (top != null)
          TopNode = top;
        EndUpdate();
      }
    }

    public void ReadFolder(string path)
    {
      if (Directory.Exists(path))
      {
        DirectoryInfo root = new DirectoryInfo(path);
        BeginUpdate();
        BuildTree(root);
        EndUpdate();
      }
    }

    bool BuildTree(DirectoryInfo root)
    {
      // The tree is cleared first, so an exception while reading leaves only the nodes built up to
      // that point; the method returns true in every case.
      Nodes.Clear();
      try
      {
        DirectoryInfo[] subdirs = root.GetDirectories();
        TreeNode treeroot = Nodes.Add(root.Name);
        treeroot.ImageIndex = RootIndex;
        treeroot.SelectedImageIndex = RootIndex;
        // Only subfolders of the working folder are read here, so files lying directly in it are
        // not listed.
        foreach (DirectoryInfo subdir in subdirs)
        {
          BuildSubTree(subdir, treeroot.Nodes);
        }
        treeroot.Expand();
      }
      catch (Exception)
      {
      }
      return true;
    }

    bool BuildSubTree(DirectoryInfo dirinfo, TreeNodeCollection nodes)
    {
      TreeNode subtreenode = nodes.Add(dirinfo.Name);
      // For example, with WorkingFolder "C:\W" the node "Work\Lib" gives "C:\W\Lib", which matches
      // an ImportFolder of "c:\w\lib".
      bool isImports = ExpandFilePath(subtreenode.FullPath).ToLower() == ImportFolder.ToLower();
      bool hasfiles = false;
      if (isImports)
      {
        subtreenode.ImageIndex = ImportsIndex;
        subtreenode.SelectedImageIndex = ImportsIndex;
      }
      else
      {
        subtreenode.ImageIndex = FolderIndex;
        subtreenode.SelectedImageIndex = FolderIndex;
      }
      try
      {
        DirectoryInfo[] subdirs = dirinfo.GetDirectories();
        FileInfo[] files = dirinfo.GetFiles();
        foreach (DirectoryInfo subdir in subdirs)
        {
          // hasfiles becomes true when this folder or any folder below it holds a listed file.
          hasfiles |= BuildSubTree(subdir, subtreenode.Nodes);
        }
        foreach (FileInfo file in files)
        {
          if (Extensions.Contains(file.Extension))
          {
            // File nodes get their full disk path as key and the file name as text.
            TreeNode subnode = subtreenode.Nodes.Add(file.FullName, file.Name);
            // Checked before read-only, so a read-only project still shows the project icon; the
            // match is on the exact tree path.
            if (subnode.FullPath == SelectedProject)
            {
              subnode.SelectedImageIndex = ProjectFileIndex;
              subnode.ImageIndex = ProjectFileIndex;
            }
            else if (file.IsReadOnly)
            {
              subnode.SelectedImageIndex = ProtectedFileIndex;
              subnode.ImageIndex = ProtectedFileIndex;
            }
            else
            {
              subnode.SelectedImageIndex = CodeFileIndex;
              subnode.ImageIndex = CodeFileIndex;
            }
            hasfiles = true;
          }
        }
        // Only in expanded mode, and only folders with listed files below them open, so empty
        // folders stay closed.
        if (Expanded && hasfiles)
        {
          subtreenode.Expand();
        }
      }
      catch (Exception)
      {
      }

      return hasfiles;
    }

    public void SelectProject()
    {
      if (SelectedNode != null)
      {
        // Only plain or read-only file nodes can become the project; the icon of an earlier
        // project is reset first.
        if ((SelectedNode.ImageIndex == CodeFileIndex) || (SelectedNode.ImageIndex == ProtectedFileIndex))
        {
          UncheckProject();
          SelectedProject = SelectedNode.FullPath;
          SelectedNode.ImageIndex = ProjectFileIndex;
          SelectedNode.SelectedImageIndex = ProjectFileIndex;
          DoSelectedProjectChanged();
        }
      }
    }

    public void UnselectProject()
    {
      // The event is raised even when no project was set.
      UncheckProject();
      SelectedProject = "";
      DoSelectedProjectChanged();
    }

    void UncheckProject()
    {
      TreeNodeList nodes = new TreeNodeList(Nodes);
      foreach (TreeNode node in nodes)
      {
        // Stops at the first project node found; the file's read-only flag on disk decides which
        // icon it returns to.
        if (node.ImageIndex == ProjectFileIndex)
        {
          FileInfo fileinfo = new FileInfo(ExpandFilePath(node.FullPath));
          if (fileinfo.IsReadOnly)
          {
            node.ImageIndex = ProtectedFileIndex;
            node.SelectedImageIndex = ProtectedFileIndex;
          }
          else
          {
            node.ImageIndex = CodeFileIndex;
            node.SelectedImageIndex = CodeFileIndex;
          }
          break;
        }
      }
    }

    public string FileName
    {
      get { return GetFileName(); }
    }

    public string ShortFileName
    {
      get { return Path.GetFileName(FileName); }
    }

    public string ProjectFolder
    {
      get
      {
        // Empty when no project is set.
        if (ProjectFileName == "")
          return "";
        return Path.GetDirectoryName(ProjectFileName);
      }
    }

    public string ProjectFileName
    {
      get { return GetProjectFilename(); }
    }

    public string ShortProjectName
    {
      get { return Path.GetFileNameWithoutExtension(ProjectFileName); }
    }

    public string ShortProjectFilename
    {
      get { return Path.GetFileName(ProjectFileName); }
    }

    public string FullPathName
    {
      get { return GetPathName(); }
    }

    public bool WriteProtected
    {
      get { return GetWriteProtected(); }
    }

    public FileProperties FileProperties
    {
      // A new object is built on each read from the current selection.
      get { return new FileProperties(ShortFileName, FullPathName, WriteProtected); }
    }

    public FolderProperties FolderProperties
    {
      get { return new FolderProperties(FullPathName); }
    }

    bool GetWriteProtected()
    {
      // Read from the node icon, which BuildSubTree set from the read-only flag when the tree was
      // built.
      return (SelectedNode != null) && (SelectedNode.ImageIndex == ProtectedFileIndex);
    }

    string GetFileName()
    {
      if (SelectedNode != null)
      {
        // The root's tree path is only its label, which ExpandFilePath would append to
        // WorkingFolder, so the root maps to WorkingFolder itself.
        if (SelectedNode.Parent == null)
          return WorkingFolder;
        return ExpandFilePath(SelectedNode.FullPath);
      }
      // Empty when nothing is selected.
      return "";
    }

    string GetPathName()
    {
      string filename = GetFileName();
      // A folder is returned as it is and a file gives its containing folder, so new items go next
      // to a selected file.
      if (Directory.Exists(filename))
        return filename;
      return Path.GetDirectoryName(filename);
    }

    string GetProjectFilename()
    {
      if (SelectedProject != "")
      {
        return ExpandFilePath(SelectedProject);
      }
      return "";
    }

    string ExpandFilePath(string filename)
    {
      // Drops everything up to the first backslash, the root label; e.g. with WorkingFolder
      // "C:\W", "Work\src\a.bas" gives "C:\W\src\a.bas". A path without a backslash is kept whole,
      // so "Work" gives "C:\W\Work".
      int prefixLength = filename.IndexOf("\\") + 1;
      if (prefixLength > 0)
      {
        filename = filename.Remove(0, prefixLength);
      }
      return WorkingFolder + @"\" + filename;
    }

    List<string> ExpandNodeNames(TreeNodeList nodes)
    {
      // Each name FilenameList yields from the nodes is passed through ExpandFilePath.
      FilenameList filenames = new FilenameList(nodes);
      List<string> expandedfilenames = new List<string>();
      foreach (string filename in filenames)
      {
        expandedfilenames.Add(ExpandFilePath(filename));
      }
      return expandedfilenames;
    }

    void OnContextMenuOpening(object sender, CancelEventArgs e)
    {
      bool isfile = File.Exists(FileName);
      bool isdir = Directory.Exists(FileName);
      bool openproject = (SelectedNode != null) && (SelectedNode.ImageIndex == ProjectFileIndex);
      bool writeprotected = (SelectedNode != null) && (SelectedNode.ImageIndex == ProtectedFileIndex);
      bool isrootnode = (SelectedNode != null) && (SelectedNode.ImageIndex == RootIndex);
      AddMenuItem.Enabled = isdir;
      OpenMenuItem.Enabled = isfile;
      // The project file, read-only files and the root cannot be renamed or deleted from the menu;
      // a file can be made the project unless it already is.
      RenameMenuItem.Enabled = !openproject && !writeprotected && !isrootnode;
      DeleteMenuItem.Enabled = !openproject && !writeprotected && !isrootnode;
      SelectProjectMenuItem.Enabled = !(isrootnode || openproject) && isfile;
      UnselectProjectMenuItem.Enabled = openproject;
    }

    void OnNewFileClick(object sender, EventArgs e)
    {
      string newfilename = "NewFile.bas";
      // Always named "NewFile.bas"; if that file already exists nothing happens, so it must be
      // renamed before another one is added.
      string newname = Path.Combine(GetPathName(), newfilename);
      if (!File.Exists(newname))
      {
        // The using block closes the created file, so the rename started right after can move it.
        using (File.Create(newname))
        {
          // Add is enabled only for folders, so the selected node is the folder that holds the new
          // file.
          TreeNode parent = SelectedNode;
          TreeNode node = parent.Nodes.Add(newname, newfilename);
          node.SelectedImageIndex = CodeFileIndex;
          node.ImageIndex = CodeFileIndex;
          parent.Expand();
          LabelEdit = true;
          node.BeginEdit();
        }
      }
    }

    void OnNewFolderClick(object sender, EventArgs e)
    {
      string newfoldername = "NewFolder";
      string newpath = Path.Combine(GetPathName(), newfoldername);
      if (!Directory.Exists(newpath))
      {
        Directory.CreateDirectory(newpath);
        TreeNode parent = SelectedNode;
        // Inserted at index 0 so the new folder shows first under its parent, ready for renaming.
        TreeNode node = parent.Nodes.Insert(0, newpath, newfoldername);
        node.SelectedImageIndex = FolderIndex;
        node.ImageIndex = FolderIndex;
        parent.Expand();
        LabelEdit = true;
        node.BeginEdit();
      }
    }

    void OnOpenFileClick(object sender, EventArgs e)
    {
      if (File.Exists(FileName))
      {
        // Raises the DoubleClick event, so opening follows whatever the owner does on a
        // double-click.
        OnDoubleClick(e);
      }
    }

    void OnRenameFileClick(object sender, EventArgs e)
    {
      // The project file is never renamed, also when the Insert key bypasses the menu checks.
      if (SelectedNode?.ImageIndex == ProjectFileIndex)
      {
        return;
      }
      if (File.Exists(FileName) || Directory.Exists(FileName))
      {
        LabelEdit = true;
        SelectedNode.BeginEdit();
      }
    }

    void OnDeleteFileClick(object sender, EventArgs e)
    {
      if (SelectedNode?.ImageIndex == ProjectFileIndex)
      {
        return;
      }
      // A read-only file is skipped without a message; otherwise the node is removed before the
      // file is deleted.
      if (File.Exists(FileName))
      {
        FileInfo fileinfo = new FileInfo(FileName);
        if (fileinfo.IsReadOnly)
        {
          return;
        }
        if (MessageDlg.Show("Delete file " + ShortFileName + "?",
          "Do You really want to permanently remove this file: " + FileName + "?",
          MessageDlgButtons.YesNo, MessageDlgIcon.Question) == DialogResult.Yes)
        {
          string filename = FileName;
          SelectedNode.Remove();
          File.Delete(filename);
          DoFileDeleted(filename);
        }
      }
      else if (Directory.Exists(FileName))
      {
        if (MessageDlg.Show("Delete folder " + ShortFileName + "?",
          "Do You really want to permanently remove the folder: " + FileName + "?",
          MessageDlgButtons.YesNo, MessageDlgIcon.Question) == DialogResult.Yes)
        {
          // File paths are collected before the delete, so a delete event can be raised for each
          // file that is gone, also when the delete stops part way.
          TreeNodeList nodes = new TreeNodeList(SelectedNode.Nodes);
          List<string> filenames = ExpandNodeNames(nodes);
          try
          {
            // Read before the node is removed, since FileName depends on SelectedNode.
            string filename = FileName;
            Directory.Delete(filename, true);
            SelectedNode.Remove();
          }
          catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
          {
            // The tree is read again, so it shows what the delete left.
            RefreshFolders();
            MessageDlg.Show("Delete failed!", "Can't delete folder due to write protected or open file(s).",
            MessageDlgButtons.OK, MessageDlgIcon.Error);
          }
          DoFilesDeleted(filenames.FindAll(name => !File.Exists(name)));
        }
      }
    }

    void OnOpenFileExplorerClick(object sender, EventArgs e)
    {
      string filename;
      // With no selection or the root selected, the working folder opens.
      if (SelectedNode?.Parent == null)
        filename = WorkingFolder;
      else
        filename = ExpandFilePath(SelectedNode.FullPath);
      if (File.Exists(filename))
      {
        // /select opens the containing folder with the file highlighted.
        string argument = "/select, \"" + filename + "\"";
        System.Diagnostics.Process.Start("explorer.exe", argument);
      }
      else if (Directory.Exists(filename))
      {
        System.Diagnostics.Process.Start("explorer.exe", filename);
      }
    }

    void OnSelectProjectClick(object sender, EventArgs e)
    {
      SelectProject();
    }

    void OnUnselectProjectClick(object sender, EventArgs e)
    {
      UnselectProject();
    }

    void OnRefreshViewClick(object sender, EventArgs e)
    {
      RefreshFolders();
    }

    void OnExpandViewClick(object sender, EventArgs e)
    {
      Expanded = true;
    }

    void OnCollapseViewClick(object sender, EventArgs e)
    {
      Expanded = false;
    }

    protected void DoFileRenamed(string oldname, string newname)
    {
      // The handler is posted to the parent's message queue, so it runs after this method's caller
      // finishes and events arrive in the order raised.
      if (FileRenamed != null)
      {
        RenameEventHandler method = new RenameEventHandler(FileRenamed);
        RenameEventArgs fileargs = new RenameEventArgs(oldname, newname);
        Parent.BeginInvoke(method, new object[] { this, fileargs });
      }
    }

    protected void DoFileDeleted(string filename)
    {
      if (FileDeleted != null)
      {
        DeleteEventHandler method = new DeleteEventHandler(FileDeleted);
        DeleteEventArgs fileargs = new DeleteEventArgs(filename);
        Parent.BeginInvoke(method, new object[] { this, fileargs });
      }
    }

    protected void DoFilesDeleted(List<string> filenames)
    {
      // Raises one delete event per file, each posted in turn.
      foreach (string filename in filenames)
      {
        DoFileDeleted(filename);
      }
    }

    protected void DoSelectedProjectChanged()
    {
      if (SelectedProjectChanged != null)
      {
        EventHandler method = new EventHandler(SelectedProjectChanged);
        EventArgs args = new EventArgs();
        Parent.BeginInvoke(method, new object[] { this, args });
      }
    }

    public void SaveToRegistry(string name)
    {
      RegSection section = new RegSection(name, false);
      // Expanded nodes go to a "Folders" subsection below the named section.
      SaveFoldersToRegistry(name + @"\Folders");
      section.SetString("SelectedProject", SelectedProject);
      section.SetString("WorkingFolder", WorkingFolder);
      section.Close();
    }

    void SaveFoldersToRegistry(string name)
    {
      RegSection section = new RegSection(name, true);
      TreeNodeList nodes = new TreeNodeList(Nodes);
      List<string> expandednodes = new List<string>();
      // Expanded nodes are stored by tree path, so they are found again only while the root label
      // and folder names stay the same.
      foreach (TreeNode node in nodes)
      {
        if (node.IsExpanded)
          expandednodes.Add(node.FullPath);
      }
      section.SetStringList("Open", expandednodes);
      section.Close();
    }

    public void LoadFromRegistry(string name)
    {
      RegSection section = new RegSection(name, false);
      // Read before PathName is set, because setting PathName builds the tree and BuildSubTree
      // marks the project node from SelectedProject.
      SelectedProject = section.GetString("SelectedProject", "");
      PathName = section.GetString("WorkingFolder", "");
      LoadFoldersFromRegistry(name + @"\Folders");
      // Raised after the tree is built, so handlers can read ProjectFileName.
      DoSelectedProjectChanged();
      section.Close();
    }

    void LoadFoldersFromRegistry(string name)
    {
      RegSection section = new RegSection(name, false);
      TreeNodeList nodes = new TreeNodeList(Nodes);
      string[] expandednodes = section.GetStringList("Open");
      foreach (TreeNode node in nodes)
      {
        // Nodes whose tree path was saved as expanded are opened again; others keep the state the
        // rebuild gave them.
        if (expandednodes.Contains(node.FullPath))
          node.Expand();
      }
      section.Close();
    }
  }
}
