using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Microsoft.Win32;

namespace UnitTests
{
    /// <summary>
    /// Installs as Setup's two runs do: Setup.exe relaunched with the install path copies the
    /// program files, then the form's per-user part makes the workspace and writes the registry.
    /// Both create the form, so they need a display (run under Xvfb), and the paths are written the
    /// form's way, with backslashes (run with MONO_IOMAP=all).
    /// </summary>
    [TestClass]
    public class SetupTests
    {
        private static int UserInstallation(string installdir, string workingdir, bool desktopicon)
        {
            using Setup.SetupForm form = new();
            typeof(Setup.SetupForm).GetProperty("DesktopIcon", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, desktopicon);
            return (int)typeof(Setup.SetupForm).GetMethod("UserInstallation", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { installdir, workingdir });
        }

        [TestMethod]
        public void Test_Install_CopiesProgramsAndHelpAndWritesSettings()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            string setup = typeof(Setup.SetupForm).Assembly.Location;
            using Process worker = Process.Start(new ProcessStartInfo(setup, "\"" + dir + "Codepad\"") { UseShellExecute = true });
            worker.WaitForExit();

            Assert.AreEqual(0, worker.ExitCode);
            foreach (string file in new[] { "Codepad.exe", "TextEditor.dll", "cscript.exe", "cvisu.exe", "Emulator.exe",
                "Viewer.exe", "DownloadUtility.exe", "Runtime.dll", "System.Resources.Extensions.dll", "Help/index.htm", "Help/basic/content.htm" })
                Assert.IsTrue(File.Exists(dir + "Codepad/" + file), file);
            Assert.IsFalse(File.Exists(dir + "Codepad/Help/help.zip"));

            Assert.AreEqual(0, UserInstallation(dir + @"Codepad\", dir + @"Workspace\", false));
            Assert.IsTrue(Directory.Exists(dir + "Workspace/Projects"));
            using RegistryKey options = Registry.CurrentUser.OpenSubKey(@"Software\Tordavio\Codepad\Options");
            using RegistryKey browser = Registry.CurrentUser.OpenSubKey(@"Software\Tordavio\Codepad\Browser");
            Assert.AreEqual(dir + @"Workspace\Modules", options.GetValue("ModulesFolder"));
            Assert.AreEqual("1", options.GetValue("CRLFOut"));
            Assert.AreEqual(dir + "Workspace", browser.GetValue("WorkingFolder"));
            Directory.Delete(dir, true);
        }

        [TestMethod]
        public void Test_Install_FolderThatCantBeMadeFails()
        {
            string file = Path.GetTempFileName();
            string setup = typeof(Setup.SetupForm).Assembly.Location;
            using Process worker = Process.Start(new ProcessStartInfo(setup, "\"" + file + "/sub\"") { UseShellExecute = true });
            worker.WaitForExit();

            Assert.AreEqual(1, worker.ExitCode);
            File.Delete(file);
        }

        [TestMethod]
        public void Test_Install_WorkspaceThatCantBeMadeFails()
        {
            string file = Path.GetTempFileName();

            Assert.AreEqual(-1, UserInstallation(file + @"\Codepad\", file + @"\Workspace\", false));
            File.Delete(file);
        }

        [TestMethod]
        public void Test_Install_DesktopIconWithoutShellReportsItsStep()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";

            // The shell link's COM class can't be created off Windows; the steps before it are done.
            Assert.AreEqual(-40, UserInstallation(dir + @"Codepad\", dir + @"Workspace\", true));
            Directory.Delete(dir, true);
        }
    }
}
