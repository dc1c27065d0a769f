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
            string file = Path.Combine(Folder, name);
            File.WriteAllText(file, text);
            OpenRecent(file);
        }

        [TestMethod]
        public void Test_BuildFinishesWithoutErrors()
        {
            OpenRecent("first.bas", "print 1+1\r\n");
            Call("OnCompileClick");
            Assert.IsTrue(BuildLines.Any(x => x.Contains("finished - 0 error(s)")), string.Join("\n", BuildLines));
            Assert.IsTrue(File.Exists(Path.Combine(Folder, "first.cod")));
        }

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
            File.SetLastWriteTime(file, System.DateTime.Now.AddMinutes(-2));
            OpenRecent(file);
            File.WriteAllText(file, "print 2\r\n");
            File.SetLastWriteTime(file, System.DateTime.Now.AddMinutes(-1));

            object list = Get("EditorList");
            list.GetType().GetField("AutoReloadMode").SetValue(list, AutoReloadMode.Silent);
            // Activating the window starts the list's 500 ms check.
            Call("OnFormActivated");
            Wait(() => CurrentEditor.Text.StartsWith("print 2"));
            StringAssert.StartsWith(CurrentEditor.Text, "print 2");
        }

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
            Assert.AreEqual(AutoReloadMode.Silent, dialog.AutoReloadMode);
            Assert.AreEqual(Folder, dialog.ModulesFolder);
            // Values Setup does not write keep their defaults.
            Assert.IsTrue(dialog.ReopenLastFiles);
        }
    }
}
