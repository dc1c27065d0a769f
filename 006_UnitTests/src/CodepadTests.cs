/*
 * Runs the IDE's file, build, editing, options, register-dialog and project-tree jobs through the
 * same handlers its menus and panes use, reaching the form's handlers and fields by name through
 * helpers inherited from IdeTests. Each test writes its own files under Folder and opens them from
 * the recent-files menu or the project tree. It then calls handlers and checks the current editor,
 * the build output, the buttons or the files on disk. Modal dialogs are answered through
 * Answering, and work that finishes later is polled with Wait.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Codepad;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Microsoft.Win32;

namespace UnitTests
{
    /// <summary>
    /// The IDE's file and build jobs, run through the handlers its menus and panes call; the
    /// build starts cscript.exe beside the program. Needs a display (run under Xvfb).
    /// </summary>
    [TestClass]
    public class CodepadTests : IdeTests
    {
        /// <summary>
        /// Writes the file and opens it from the recent-files menu.
        /// </summary>
        private void OpenRecent(string name, string text)
        {
            // The file goes into the test's Folder, so a build can place its output beside it, and
            // the base class's OpenRecent(file) then opens it the way the menu does.
            string file = Path.Combine(Folder, name);
            File.WriteAllText(file, text);
            OpenRecent(file);
        }

        /// <summary>
        /// The build writes its output next to the source with the .cod extension, here first.cod.
        /// The joined build lines become the failure message, so a failing run shows the whole
        /// output.
        /// </summary>
        [TestMethod]
        public void Test_BuildFinishesWithoutErrors()
        {
            OpenRecent("first.bas", "print 1+1\r\n");
            Call("OnCompileClick");
            Assert.IsTrue(BuildLines.Any(x => x.Contains("finished - 0 error(s)")), string.Join("\n", BuildLines));
            Assert.IsTrue(File.Exists(Path.Combine(Folder, "first.cod")));
        }

        /// <summary>
        /// The third line, "x = = 3", is the only bad one, so the build reports it as wrong.bas(3).
        /// The test then checks that this output line opens the file again, even after its tab has
        /// been closed.
        /// </summary>
        [TestMethod]
        public void Test_ClickOnErrorLineOpensFileAtLine()
        {
            OpenRecent("wrong.bas", "print 1\r\n\r\nx = = 3\r\n");
            Call("OnCompileClick");
            Assert.IsTrue(BuildLines.Any(x => x.Contains("wrong.bas(3):")), string.Join("\n", BuildLines));

            // The tab is closed and the error line, which the build selected, is clicked.
            Call("OnCloseAllFilesClick");
            Assert.IsNull(CurrentEditor);
            Invoke(Get("BuildOutput"), "ItemSelected");
            Assert.AreEqual("wrong.bas", CurrentEditor.ShortFileName);
            Assert.AreEqual(3, CurrentEditor.Line);
        }

        [TestMethod]
        public void Test_EditSaveAndClose()
        {
            OpenRecent("edit.bas", "print 1\r\n");
            Codepad.Editor editor = CurrentEditor;
            editor.GotoLine(1, 0);
            editor.Selection = "print 2\r\n";
            Assert.IsTrue(editor.IsModified);

            Call("OnSaveFileClick");
            Assert.IsFalse(editor.IsModified);
            StringAssert.StartsWith(File.ReadAllText(Path.Combine(Folder, "edit.bas")), "print 2");

            Call("OnCloseFileClick");
            Assert.IsNull(CurrentEditor);
        }

        [TestMethod]
        public void Test_FileChangedOutsideIsReloaded()
        {
            // The outside copy keeps a write time older than now but newer than the loaded file's.
            string file = Path.Combine(Folder, "outside.bas");
            File.WriteAllText(file, "print 1\r\n");
            // Setting the write time two minutes back leaves room for the later write at one
            // minute back. The reload check then sees a newer time than the one loaded, while both
            // times stay in the past.
            File.SetLastWriteTime(file, System.DateTime.Now.AddMinutes(-2));
            OpenRecent(file);
            File.WriteAllText(file, "print 2\r\n");
            File.SetLastWriteTime(file, System.DateTime.Now.AddMinutes(-1));

            object list = Get("EditorList");
            // AutoReloadMode is set on the list by reflection. Silent lets the reload go ahead
            // with no question that a dialog would have to answer.
            list.GetType().GetField("AutoReloadMode").SetValue(list, AutoReloadMode.Silent);
            // Activating the window starts the list's 500 ms check.
            Call("OnFormActivated");
            Wait(() => CurrentEditor.Text.StartsWith("print 2"));
            // The result of Wait is not checked, so this assertion is what fails the test if the
            // reload never came.
            StringAssert.StartsWith(CurrentEditor.Text, "print 2");
        }

        /// <summary>
        /// The options are written as strings under a test-only section, read back with
        /// LoadFromRegistry, and the section is removed before the checks, so no values are left
        /// behind even when an assertion fails.
        /// </summary>
        [TestMethod]
        public void Test_OptionsReadAsSetupWritesThem()
        {
            // Setup stores the options as strings, AutoReload 1 meaning Ask.
            const string section = "CodepadTestsOptions";
            string key = @"Software\Tordavio\Codepad\" + section;
            using (RegistryKey options = Registry.CurrentUser.CreateSubKey(key))
            {
                options.SetValue("CollapsInitially", "1");
                options.SetValue("AutoReload", "2");
                options.SetValue("ModulesFolder", Folder);
            }
            var dialog = new OptionsDialog();
            dialog.LoadFromRegistry(section);
            Registry.CurrentUser.DeleteSubKeyTree(key);

            Assert.IsTrue(dialog.DefaultFolding);
            // By this assertion, the stored string "2" is read as Silent, and "1" for
            // CollapsInitially is read as DefaultFolding true.
            Assert.AreEqual(AutoReloadMode.Silent, dialog.AutoReloadMode);
            Assert.AreEqual(Folder, dialog.ModulesFolder);
            // Values Setup does not write keep their defaults.
            Assert.IsTrue(dialog.ReopenLastFiles);
        }

        [TestMethod]
        public void Test_GotoDefinitionFindsNameAfterComma()
        {
            OpenRecent("names.bas", "int first,last\r\nlast = 5\r\n");
            CurrentEditor.GotoLine(2, 2);
            Call("OnGotoDefinitionClick");
            Assert.AreEqual(1, CurrentEditor.Line);
            Assert.AreEqual(11, CurrentEditor.Column);
        }

        [TestMethod]
        public void Test_ClosingLastEditorDisablesEditButtons()
        {
            OpenRecent("buttons.bas", "print 1\r\n");
            // A typed digit leaves something to undo, and a selected word can be cut and copied.
            CurrentEditor.SelectLine(1, 7, 1);
            CurrentEditor.Selection = "2";
            CurrentEditor.SelectLine(1, 1, 5);
            // OnEditorPosition is called by hand so the buttons are updated from the new selection
            // before Enabled is read.
            Call("OnEditorPosition", CurrentEditor);
            Button cut = (Button)Get("CutBtn"), undo = (Button)Get("UndoBtn");
            Assert.IsTrue(cut.Enabled && undo.Enabled);
            // Saving first clears the modified state, as the edit test shows, so the close starts
            // from an unmodified editor.
            Call("OnSaveFileClick");
            Call("OnCloseFileClick");
            Assert.IsNull(CurrentEditor);
            Assert.IsFalse(cut.Enabled || ((Button)Get("CopyBtn")).Enabled || undo.Enabled);
        }

        /// <summary>
        /// Box 0 holds "x", which keeps OK disabled; once it holds "4", OK turns on. By the
        /// expected Value, each box becomes 0xFFFF in the upper 16 bits with the box's number in
        /// the lower 16, in box order.
        /// </summary>
        [TestMethod]
        public void Test_RegisterDialogOkStaysOffWhileABoxIsInvalid()
        {
            var dialog = new RegisterDialog();
            dialog.Init = "1,2";
            ((ComboBox)Field(dialog, "ModeComboBox")).SelectedIndex = 1;
            var boxes = (TextBox[])Field(dialog, "RegValues");
            Button ok = (Button)Field(dialog, "OKBtn");
            boxes[0].Text = "x";
            boxes[1].Text = "3";
            Assert.IsFalse(ok.Enabled);
            boxes[0].Text = "4";
            Assert.IsTrue(ok.Enabled);
            CollectionAssert.AreEqual(new[] { 0xFFFF << 16 | 4, 0xFFFF << 16 | 3 }, dialog.Value);
            dialog.Dispose();
        }

        /// <summary>
        /// Shows the folder in the project tree: "lib" holds "a.bas", "notes.doc", which the tree
        /// does not list, and an empty "old"; "src" holds "main.bas".
        /// </summary>
        private ProjectView ProjectTree()
        {
            // Creating "old" also creates "lib". The ".doc" file and the empty folder test that a
            // move takes along what the tree does not show.
            Directory.CreateDirectory(Path.Combine(Folder, "lib", "old"));
            Directory.CreateDirectory(Path.Combine(Folder, "src"));
            File.WriteAllText(Path.Combine(Folder, "lib", "a.bas"), "print 1\r\n");
            File.WriteAllText(Path.Combine(Folder, "lib", "notes.doc"), "notes");
            File.WriteAllText(Path.Combine(Folder, "src", "main.bas"), "print 2\r\n");
            var view = (ProjectView)Get("ProjectView");
            // Setting PathName fills the tree from the folder. ExpandAll makes the nested nodes
            // visible, so their Bounds give Drag a point it can aim at.
            view.PathName = Folder;
            view.ExpandAll();
            return view;
        }

        /// <summary>
        /// FullPath starts with the folder's own name, so "lib\\a.bas" under a Folder named "T"
        /// matches "T\\lib\\a.bas". Single throws when no node matches or when more than one does.
        /// </summary>
        private static TreeNode Node(ProjectView view, string path) =>
            new TreeNodeList(view.Nodes).Single(node => node.FullPath == Path.GetFileName(view.PathName) + "\\" + path);

        /// <summary>
        /// Drops the node on the target as the mouse would.
        /// </summary>
        private static void Drag(ProjectView view, TreeNode node, TreeNode target)
        {
            // The drop point lies 2 pixels inside the target's top-left corner. It is turned into
            // screen coordinates because WinForms gives DragEventArgs X and Y in screen
            // coordinates.
            Point at = view.PointToScreen(new Point(target.Bounds.Left + 2, target.Bounds.Top + 2));
            Invoke(view, "OnDragDrop", new DragEventArgs(new DataObject(node), 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move));
        }

        [TestMethod]
        public void Test_ProjectTreeTopNodeIsAFile()
        {
            ProjectView view = ProjectTree();
            // The tree is scrolled so that a file is shown at its top.
            TreeNode file = Node(view, "lib\\a.bas");
            view.TopNode = file;
            view.SelectedNode = file;
            Assert.AreEqual(file, view.TopNode);
            Assert.IsTrue(File.Exists(view.FileName), view.FileName);
        }

        [TestMethod]
        public void Test_ProjectTreeFolderDraggedKeepsAllItHolds()
        {
            ProjectView view = ProjectTree();
            Drag(view, Node(view, "lib"), Node(view, "src"));
            // A moved entry may be a file or a folder ("old"), so either test must hold. The old
            // "lib" folder must be gone afterwards.
            foreach (string moved in new[] { "a.bas", "notes.doc", "old" })
                Assert.IsTrue(File.Exists(Path.Combine(Folder, "src", "lib", moved)) || Directory.Exists(Path.Combine(Folder, "src", "lib", moved)), moved);
            Assert.IsFalse(Directory.Exists(Path.Combine(Folder, "lib")));
        }

        [TestMethod]
        public void Test_ProjectTreeDraggedProjectFileStaysTheProject()
        {
            ProjectView view = ProjectTree();
            view.SelectedNode = Node(view, "src\\main.bas");
            view.SelectProject();
            Drag(view, Node(view, "src"), Node(view, "lib"));
            // The project's main file was inside "src". After "src" is dropped on "lib", the
            // project path must follow the move to lib\\src\\main.bas, and the file must exist
            // there.
            StringAssert.EndsWith(view.ProjectFileName, "lib\\src\\main.bas");
            Assert.IsTrue(File.Exists(view.ProjectFileName));
        }

        [TestMethod]
        public void Test_ProjectTreeKeysWithNothingSelected()
        {
            // With no node selected, Insert and Delete must do nothing. "lib" still existing shows
            // that nothing was deleted.
            ProjectView view = ProjectTree();
            view.SelectedNode = null;
            Invoke(view, "OnKeyDown", new KeyEventArgs(Keys.Insert));
            Invoke(view, "OnKeyDown", new KeyEventArgs(Keys.Delete));
            Assert.IsTrue(Directory.Exists(Path.Combine(Folder, "lib")));
        }

        [TestMethod]
        public void Test_ProjectTreeFolderDeleteStoppedByALockedFile()
        {
            ProjectView view = ProjectTree();
            view.SelectedNode = Node(view, "lib\\a.bas");
            // a.bas is opened in an editor, so deleting the folder must also close that editor.
            Call("OnFileOpenClick", view);
            // As root, only a file made immutable stops the delete here.
            string locked = Path.Combine(Folder, "lib", "old", "locked.bas");
            File.WriteAllText(locked, "");
            System.Diagnostics.Process.Start("chattr", "+i " + locked).WaitForExit();
            try
            {
                view.SelectedNode = Node(view, "lib");
                // The answers go in order to the dialogs the delete shows: Yes to the first and OK
                // to the next.
                Answering(() => Invoke(view, "OnDeleteFileClick", view, EventArgs.Empty),
                    dialog => dialog.DialogResult = DialogResult.Yes, dialog => dialog.DialogResult = DialogResult.OK);
            }
            finally
            {
                // The immutable flag is removed in finally, so the test folder can be deleted
                // afterwards even when the delete step throws.
                System.Diagnostics.Process.Start("chattr", "-i " + locked).WaitForExit();
            }
            // The file left stays in the tree, and the deleted file's editor is closed.
            Assert.IsNotNull(Node(view, "lib\\old\\locked.bas"));
            Assert.IsFalse(File.Exists(Path.Combine(Folder, "lib", "a.bas")));
            Assert.IsTrue(Wait(() => CurrentEditor == null));
        }
    }
}
