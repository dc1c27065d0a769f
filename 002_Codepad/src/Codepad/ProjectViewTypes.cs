/*
 * Provides event arguments carrying file paths for delete and rename events, helpers that turn a
 * tree of nodes into flat lists, and read-only property objects for folders and files. A
 * TreeNodeList flattens every node of a collection, and a FilenameList built from it keeps only
 * the full paths that look like files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Codepad {
  /// <summary>
  /// Parameter class for deletion command
  /// </summary>
  class DeleteEventArgs : EventArgs {
    public String FilePath { get; set; }
    public DeleteEventArgs(String filename) {
      FilePath = filename;
    }
  }

  /// <summary>
  /// Parameter class for rename command
  /// </summary>
  class RenameEventArgs : EventArgs {
    public String OldFilePath { get; set; }
    public String NewFilePath { get; set; }
    public RenameEventArgs(String oldname, String newname = "") {
      OldFilePath = oldname;
      NewFilePath = newname;
    }
  }

  class TreeNodeList : List<TreeNode> {
    /// <summary>
    /// Walks depth-first in pre-order, so each node comes before its descendants, e.g. A, A\B, C.
    /// </summary>
    List<TreeNode> GetNodeList(TreeNodeCollection nodes) {
      List<TreeNode> list = new List<TreeNode>();
      foreach (TreeNode node in nodes) {
        list.Add(node);
        list.AddRange(GetNodeList(node.Nodes));
      }
      return list;
    }
    public TreeNodeList(TreeNodeCollection nodes) {
      AddRange(GetNodeList(nodes));
    }
  }

  class FilenameList : List<string> {
    List<String> GetFilenames(TreeNodeList nodes) {
      List<String> files = new List<string>();
      foreach (TreeNode node in nodes) {
        String fullpath = node.FullPath;
        // Files are told from folders only by an extension, so a folder named "lib.v2" is kept and
        // an extensionless file is dropped.
        if (Path.GetExtension(fullpath) != String.Empty) {
          files.Add(fullpath);
        }
      }
      return files;
    }
    /// <summary>
    /// With no nodes the list stays empty.
    /// </summary>
    public FilenameList(TreeNodeList nodes = null) {
      if (nodes != null) {
        AddRange(GetFilenames(nodes));
      }
    }
  }

  class FolderProperties {
    [Category("Misc")]
    public String FullPath { get; private set; }
    /// <summary>
    /// By the ComponentModel naming convention, returning false marks the value as never needing to
    /// be persisted.
    /// </summary>
    bool ShouldSerializeFullPath() { return false; }
    public FolderProperties(string pathname) {
      FullPath = pathname;
    }
  }

  class FileProperties : FolderProperties {
    [Category("Misc")]
    public bool WriteProtect { get; private set; }
    bool ShouldSerializeWriteProtect() { return false; }
    [Category("Misc")]
    public String FileName { get; private set; }
    bool ShouldSerializeFileName() { return false; }
    public FileProperties(string filename, string pathname, bool writeprotect = false) : base(pathname) {
      FileName = filename;
      WriteProtect = writeprotect;
    }

  }
}
