using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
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
    public class CodepadTests
    {
        private const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Instance;

        private string Folder;
        private MainForm Form;
        private string[] Arguments;

        /// <summary>
        /// Mono's Application.StartupPath is the folder of argv[0], which here is the test host.
        /// </summary>
        [DllImport("__Internal")]
        private static extern int mono_runtime_set_main_args(int argc, string[] argv);

        [TestInitialize]
        public void Init()
        {
            // The IDE finds cscript.exe beside itself, so the process is made to look like Codepad.exe.
            Arguments = System.Environment.GetCommandLineArgs();
            mono_runtime_set_main_args(1, new[] { typeof(MainForm).Assembly.Location });
            Folder = Path.Combine(Path.GetTempPath(), "CodepadTests");
            Directory.CreateDirectory(Folder);
            // The window is not shown, so it reads no settings from the registry.
            Form = new MainForm();
            _ = Form.Handle;
        }

        [TestCleanup]
        public void Cleanup()
        {
            Form.Dispose();
            mono_runtime_set_main_args(Arguments.Length, Arguments);
            Directory.Delete(Folder, true);
        }

        private object Call(string handler, object sender = null, object args = null) =>
            typeof(MainForm).GetMethod(handler, Members).Invoke(Form, new[] { sender, args ?? System.EventArgs.Empty });

        private object Get(string field) => typeof(MainForm).GetField(field, Members).GetValue(Form);

        private Codepad.Editor CurrentEditor => (Codepad.Editor)Get("CurrentEditor");

        private string[] BuildLines => ((ListBox)Get("BuildOutput")).Items.Cast<object>().Select(x => x.ToString()).ToArray();

        /// <summary>
        /// Writes the file and opens it from the recent-files menu, whose item text is "&amp;0  path".
        /// </summary>
        private void OpenRecent(string name, string text)
        {
            string file = Path.Combine(Folder, name);
            File.WriteAllText(file, text);
            Call("OnRecentFileOpenClick", new ToolStripMenuItem("&0  " + file));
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
            object output = Get("BuildOutput");
            output.GetType().GetMethod("ItemSelected", Members).Invoke(output, null);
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
            Call("OnRecentFileOpenClick", new ToolStripMenuItem("&0  " + file));
            File.WriteAllText(file, "print 2\r\n");
            File.SetLastWriteTime(file, System.DateTime.Now.AddMinutes(-1));

            object list = Get("EditorList");
            list.GetType().GetField("AutoReloadMode").SetValue(list, AutoReloadMode.Silent);
            // Activating the window starts the list's 500 ms check.
            Call("OnFormActivated");
            for (int i = 0; i < 30 && !CurrentEditor.Text.StartsWith("print 2"); i++)
            {
                System.Threading.Thread.Sleep(100);
                Application.DoEvents();
            }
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
