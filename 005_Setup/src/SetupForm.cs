/*
 * Installs the program in two runs of the same executable. The interactive run collects the
 * install folder, options and an optional customer code, then starts itself elevated with the
 * folder and code as arguments and waits for it. The elevated copy sees the arguments in its Load
 * handler, unpacks embedded resources into the install folder, Updates and Help, deletes files
 * tagged for other customers, and exits with a stage code. On exit code zero, the interactive run
 * builds the workspace under the user profile, writes per-user registry values, and optionally
 * adds a desktop shortcut and a file association.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.IO.Compression;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.ComponentModel;
using Setup.Properties;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace Setup
{
    // -----------------------------------------------------------------------
    /// <summary>
    /// One form serves two runs. Started without arguments, it shows the dialog and does the
    /// per-user steps. Started elevated with arguments, it copies the program files and exits.
    /// </summary>
    public partial class SetupForm : Form
    {
        private const string Company = "Tordavio";
        private const string AppName = "Codepad";
        private const string ExeName = "Codepad.exe";
        private const string AppFolder = AppName + @"\";
        private const string WorkFolder = AppName + @"\Workspace\";
        private const string ShortcutName = "Embedded BASIC";
        /// <summary>
        /// Registry paths here are relative to HKEY_CURRENT_USER; a further backslash and a subkey
        /// name are appended when the keys are created.
        /// </summary>
        private const string RegistrySection = @"Software\" + Company + @"\" + AppName + @"\";
        private const string ExplorerSection = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\";

        /// <summary>
        /// Known customer codes. A typed code must equal one of these exactly, case included,
        /// before Install is enabled, and after copying, files whose names contain any code other
        /// than the chosen one are deleted.
        /// </summary>
        readonly List<string> Customers = new List<string>() { "SYSADEX" };

        /// <summary>
        /// Called after a file association is written; its result is not checked.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHChangeNotify", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        // holds the folder for the workspace
        private string _WorkingPath = string.Empty;

        // -------------------------------------------------------------------
        public SetupForm()
        {
            string version;
            int index;

            InitializeComponent();
            version = Application.ProductVersion;
            index = version.EndsWith(".0") ? version.Length - 2 : version.Length;
            VersionLabel.Text = "Version " + version.Substring(0, index);

            // Create the default paths we need for storing data.
            InstallPath = Environment.GetEnvironmentVariable("ProgramW6432") + @"\" + AppFolder;
            // The install path comes from ProgramW6432, which names the 64-bit Program Files
            // folder even in a 32-bit process, and the workspace defaults to a folder under the
            // current user's profile.
            WorkingPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\" + WorkFolder;
            // These defaults only matter to the interactive run; the elevated copy never reads
            // either option.
            DesktopIcon = true;
            FileAssociation = false;
        }

        #region ---Properties---
        // ---------------------------------------------------------------
        private string WorkingPath
        {
            // Getter and setter both normalize to exactly one trailing backslash, so callers can
            // append a subfolder name directly; for example, C:\Users\x\W\\ is stored as
            // C:\Users\x\W\.
            get { return _WorkingPath.TrimEnd('\\') + "\\"; }
            set { _WorkingPath = value.TrimEnd('\\') + "\\"; }
        }

        // -------------------------------------------------------------------
        private string InstallPath
        {
            // Backed by the text box itself, so whatever the user typed is used with one trailing
            // backslash added; an empty box yields a lone backslash.
            get { return InstallPathBox.Text.TrimEnd('\\') + "\\"; }
            set { InstallPathBox.Text = value.TrimEnd('\\') + "\\";
        }
        }

        // -------------------------------------------------------------------
        private bool DesktopIcon
        {
            get { return DesktopIconBox.Checked; }
            set { DesktopIconBox.Checked = value; }
        }

        // -------------------------------------------------------------------
        private bool FileAssociation
        {
            get { return FileAssociationBox.Checked; }
            set { FileAssociationBox.Checked = value; }
        }

        // -------------------------------------------------------------------
        private string CustomerName
        {
            get
            {
                // The typed code counts only while the checkbox is ticked; an unticked box yields
                // an empty string even if text remains in the field.
                if (CustomerCheckBox.Checked)
                    return CustomerTextBox.Text;
                return string.Empty;
            }
            set
            {
                // Order matters: ticking the box fires OnCustomerSelected, which clears the field
                // and disables Install, and setting the text afterwards fires OnCustomerChanged,
                // which re-enables Install for a listed code. If the box was already ticked, no
                // clearing happens.
                CustomerCheckBox.Checked = true;
                CustomerTextBox.Text = value;
            }
        }
        #endregion ---Properties---

        // -------------------------------------------------------------------
        private string GenerateCmdArgs()
        {
            // Builds the elevated child's command line: the quoted install path, then the customer
            // code if any. E.g. "C:\Program Files\Codepad\" with SYSADEX gives the quoted
            // "C:\Program Files\Codepad" followed by SYSADEX.
            string args;

            // Backslashes are trimmed from both ends because a backslash just before the closing
            // quote would make Windows argument parsing treat that quote as literal text.
            args = "\"" + InstallPath.Trim(new char[] { '\\' }) + "\"";
            if (CustomerName != string.Empty)
                return args + " " + CustomerName;

            return args;
        }

        // -------------------------------------------------------------------
        private Process CreateAdminProcess(string filename, string arguments = "")
        {
            // The runas verb with shell execute starts the program elevated behind a UAC prompt;
            // declining the prompt makes Start throw, which the caller catches.
            ProcessStartInfo startinfo = new ProcessStartInfo()
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = true,
                Arguments = arguments,
                FileName = filename,
                Verb = "runas"
            };

            return new Process() { StartInfo = startinfo };
        }

        // -------------------------------------------------------------------
        private void OnBrowseFolderClick(object sender, EventArgs e)
        {
            var dlg = new FolderSelect.FolderSelectDialog();
            // Places the picker just below the path box and nearly as tall as this form; a chosen
            // folder gets the application folder appended, so D:\Tools becomes D:\Tools\ followed
            // by that folder name.
            Point pos = new Point(0, InstallPathBox.Height + 4);

            dlg.Location = InstallPathBox.PointToScreen(pos);
            dlg.Height = this.Height - 30;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                InstallPath = dlg.FullPath + @"\" + AppFolder;
            }
        }

        private void OnFormLoading(object sender, EventArgs e)
        {
            // Grab the command line arguments
            string[] args = Environment.GetCommandLineArgs();

            // Do we have arguments?
            if (args.Length > 2)
            {
                // args[0] is the executable, so args[2] is the customer code. It is set before the
                // system installation because CleanUpFiles reads CustomerName to decide which
                // tagged files to keep.
                CustomerName = (args[2].Trim());
            }

            // Do we have another path?
            if (args.Length > 1)
            {
                // The path arrives without a trailing backslash; the InstallPath setter adds it
                // back, so the stage code can append Help and Updates directly.
                int result;

                // Setup the install directory
                InstallPath = args[1].Trim();

                // Do the system installation
                result = SystemInstallation(InstallPath);
                // A nonzero stage value is stored for Main to return; on success Close alone ends
                // the message loop, and Main returns zero, which the waiting interactive run
                // reads.
                if (result != 0)
                    Program.Exit(result);

                Close();
            }
        }

        private void OnFormShow(object sender, EventArgs e)
        {
            string version = Application.ProductVersion;
            int index = version.EndsWith(".0") ? version.Length - 2 : version.Length;

            // Same trailing ".0" rule as the constructor, but with a short V prefix that
            // overwrites the earlier Version text.
            VersionLabel.Text = "V" + version.Substring(0, index);
        }

        // -------------------------------------------------------------------
        private void OnCustomerSelected(object sender, EventArgs e)
        {
            // Ticking shows the code field and disables Install until OnCustomerChanged sees a
            // listed code; unticking hides the field and re-enables Install.
            CustomerTextBox.Visible = CustomerCheckBox.Checked;
            CustomerLabel.Visible = CustomerCheckBox.Checked;
            InstallButton.Enabled = !CustomerCheckBox.Checked;
            // Clearing the text fires OnCustomerChanged, which keeps Install disabled because an
            // empty string matches no code.
            if (CustomerCheckBox.Checked)
                CustomerTextBox.Text = "";
        }

        // -------------------------------------------------------------------
        private void OnCustomerChanged(object sender, EventArgs e)
        {
            // Exact, case-sensitive comparison against each listed code; any other text, including
            // a partial match, leaves Install disabled. The box itself caps input at ten
            // characters.
            foreach (var val in Customers)
            {
                if (CustomerTextBox.Text == val)
                {
                    InstallButton.Enabled = true;
                    return;
                }
            }
            InstallButton.Enabled = false;
        }

        // -------------------------------------------------------------------
        private void OnInstallClick(object sender, EventArgs e)
        {
            // The caption doubles as state: while it reads Install, a click runs both stages;
            // after success it reads Close and a click only closes the form.
            if (InstallButton.Text == "Install")
            {
                string args = GenerateCmdArgs();
                string setupexe = Application.ExecutablePath;
                // Relaunches this same executable, so the elevated copy takes the argument path in
                // its Load handler instead of waiting for input.
                Process setup = CreateAdminProcess(setupexe, args);

                try
                {
                    setup.Start();
                    // WaitForExit blocks the UI thread until the elevated copy ends; its exit code
                    // is zero on success or the stage value returned by SystemInstallation.
                    setup.WaitForExit();

                    if (setup.ExitCode == 0)
                    {
                        // The per-user stage runs in this unelevated process, under the account
                        // that started the dialog, and reports failures as negative codes instead
                        // of throwing.
                        int result = UserInstallation(InstallPath, WorkingPath);

                        if (result == 0)
                        {
                            BrowseButton.Enabled = false;
                            InstallPathBox.Enabled = false;
                            InstallButton.Text = "Close";
                            ResultLabel.Text = "Succesfully completed.";
                        }
                        else
                            ResultLabel.Text = "Setup failed! (Error code: " + result.ToString() + ")";
                    }
                    else
                        ResultLabel.Text = "Setup failed! (Exit code: " + setup.ExitCode.ToString() + ")";
                }
                catch (Exception)
                {
                    // Reached mainly when Start fails, for example when the elevation prompt is
                    // declined; errors inside either installation stage are caught there and
                    // returned as codes.
                    ResultLabel.Text = "Setup failed! (Admin required!)";
                }
            }
            else
                Close();
        }

        // -------------------------------------------------------------------
        // Copies all file from the stored resources to the install directory
        private void CopyFiles(string fileresource, string installdir, bool writeprotect = false)
        {
            // -------------------------------------------------------
            void ExtractZipFile(string zipfile)
            {
                // Extracts every entry relative to the folder holding the zip, creating
                // directories as needed and overwriting files that already exist.
                using (ZipArchive archive = ZipFile.Open(zipfile, ZipArchiveMode.Read))
                {
                    string dirname = Path.GetDirectoryName(zipfile);

                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Entry paths are resolved against the zip's own folder, so folders inside
                        // the archive become subfolders of the target directory.
                        string fullFileName = Path.GetFullPath(Path.Combine(dirname, entry.FullName));
                        string directoryName = Path.GetDirectoryName(fullFileName);

                        // Does the directory already exist?
                        if (!Directory.Exists(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }
                        // Entries with an empty Name are directory entries; for them only the
                        // folder is created.
                        if (entry.Name != "")
                        {
                            // Does the file already exist?
                            FileInfo info = new FileInfo(fullFileName);
                            if (info.Exists)
                            {
                                // Overwriting a read-only file would fail, so the flag is cleared
                                // before extraction replaces it.
                                if (info.IsReadOnly)
                                    info.IsReadOnly = false;
                            }
                            entry.ExtractToFile(fullFileName, true);
                            // In write-protect mode each extracted file is marked read-only
                            // afterwards; otherwise extracted files are left with the attributes
                            // extraction gives them.
                            if (writeprotect)
                            {
                                FileInfo infow = new FileInfo(fullFileName);
                                infow.IsReadOnly = true;
                            }
                        }

                    }
                }
            }

            // -------------------------------------------------------
            bool CopyFile(string resourcename, string filename)
            {
                // Open the resource stream
                Stream resourcestream = Assembly.GetExecutingAssembly()
                                        .GetManifestResourceStream(resourcename);

                // A missing resource returns false without writing anything; the caller ignores
                // the result.
                if (resourcestream != null)
                {
                    // Create the selected files
                    FileStream outputstream = new FileStream(filename, FileMode.Create, FileAccess.Write);

                    if (outputstream != null)
                    {
                        // The output stream is closed before the zip check because extraction
                        // reopens the same file.
                        resourcestream.CopyTo(outputstream);
                        outputstream.Close();

                        string fileextension = Path.GetExtension(filename);
                        // A .zip resource is unpacked in place and the zip itself deleted; any
                        // other file gets its read-only flag set to match writeprotect, which also
                        // clears it when false.
                        if (fileextension == ".zip")
                        {
                            ExtractZipFile(filename);
                            File.Delete(filename);
                        }
                        else
                        {
                            FileInfo infow = new FileInfo(filename);

                            infow.IsReadOnly = writeprotect;
                        }
                        return true;
                    }
                }
                return false;
            }

            // -------------------------------------------------------
            var resources = Assembly.GetExecutingAssembly().GetManifestResourceNames();

            foreach (var resourcename in resources)
            {
                // Is this the correct resource?
                if (resourcename.IndexOf(fileresource) == 0)
                {
                    // Resource names are dotted names starting with the prefix; the prefix and the
                    // dot after it are stripped, so Setup.Files.app.zip with prefix Setup.Files
                    // becomes app.zip inside installdir.
                    string filename = resourcename.Remove(0, fileresource.Length + 1);
                    string installfile = installdir + @"\" + filename;

                    // Does the file already exist?
                    FileInfo info = new FileInfo(installfile);
                    // FileMode.Create cannot overwrite a read-only file, so an existing one is
                    // unlocked first.
                    if (info.Exists)
                    {
                        if (info.IsReadOnly)
                            info.IsReadOnly = false;
                    }
                    CopyFile(resourcename, installfile);
                }

            }
        }

        // -------------------------------------------------------------------
        // Walks through the work folders and deletes the files from the non selected customers
        // This is a recursive directory walk.
        private void CleanUpFiles(string searchdir)
        {
            // -----------------------------------------------------------
            void CleanCustomer(string customer, string path)
            {
                // Walks the whole tree below path. Any file whose upper-cased name contains the
                // code is deleted, e.g. "Port_SYSADEX.bas" for SYSADEX.
                DirectoryInfo dir = new DirectoryInfo(path);
                var files = dir.GetFiles();
                var dirs = dir.GetDirectories();

                // Delete the files from the selected customer
                foreach (var file in files)
                {
                    // Names are upper-cased but the code is not, so matching relies on the listed
                    // codes being upper case; the read-only flag is cleared because deleting a
                    // read-only file fails.
                    if (file.Name.ToUpper().IndexOf(customer) >= 0)
                    {
                        file.IsReadOnly = false;
                        file.Delete();
                    }
                }
                // Recursive directory walk
                foreach (var subdir in dirs)
                {
                    string subpath = subdir.FullName;
                    CleanCustomer(customer, subpath);
                }
            }

            // ---------------------------------------------------------------------
            foreach (var customer in Customers)
            {
                // Remove all other files
                if (customer != CustomerName)
                {
                    // Every listed code except the chosen one is cleaned, so with no customer
                    // chosen, files tagged with any listed code are removed.
                    CleanCustomer(customer, searchdir);
                }
            }
        }

        // -------------------------------------------------------------------
        // Create a desktop icon with our preferences
        private void CreateDesktopIcon(string installdir)
        {
            // The shortcut is written to the current user's desktop under ShortcutName, so a
            // repeated install targets the same .lnk path.
            string shortcutlocation = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\" + ShortcutName + ".lnk";
            // Creates the script host shell object through COM by its class id and casts it to the
            // interop shell interface.
            var shell = (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
            IWshRuntimeLibrary.IWshShortcut shortcut = shell.CreateShortcut(shortcutlocation) as IWshRuntimeLibrary.IWshShortcut;

            if (shortcut != null)
            {
                shortcut.Arguments = "";
                shortcut.WindowStyle = 1;
                shortcut.Description = ShortcutName;
                shortcut.WorkingDirectory = installdir;
                // installdir already ends with a backslash, so the executable name is appended
                // directly.
                shortcut.TargetPath = installdir + ExeName;
                shortcut.Save();
            }
        }

        // -------------------------------------------------------------------
        private void CreateRegistryKeys(string workspace, string modules)
        {
            // CreateSubKey opens each key if it exists or creates it, all under HKEY_CURRENT_USER,
            // so repeated installs simply overwrite the values written below.
            RegistryKey browser = Registry.CurrentUser.CreateSubKey(ExplorerSection + @"\" + "Feature_Browser_Emulation");
            RegistryKey options = Registry.CurrentUser.CreateSubKey(RegistrySection + @"\" + "Options");
            RegistryKey workingdir = Registry.CurrentUser.CreateSubKey(RegistrySection + @"\" + "Browser");

            // Both folder paths are stored without a trailing backslash, unlike the form's own
            // path properties.
            string workingpath = workspace.TrimEnd('\\');
            string modulepath = modules.TrimEnd('\\');

            // Options
            options.SetValue("CRLFOut", "1", RegistryValueKind.String);
            options.SetValue("LocalEcho", "1", RegistryValueKind.String);
            options.SetValue("AutoReload", "1", RegistryValueKind.String);
            options.SetValue("CollapsInitially", "1", RegistryValueKind.String);
            options.SetValue("HighlightCursorLine", "1", RegistryValueKind.String);
            options.SetValue("ModulesFolder", modulepath, RegistryValueKind.String);
            options.Close();

            // Browser
            workingdir.SetValue("WorkingFolder", workingpath, RegistryValueKind.String);
            workingdir.Close();

            // Browser Emulation (internet explorer)
            browser.SetValue(ExeName, 11000, RegistryValueKind.DWord);
            browser.Close();
        }

        // -------------------------------------------------------------------
        private void SetFileAssociation(string executable, string extension, int icon = 0)
        {
            // Writes the per-user class key for the extension; the open command quotes both the
            // executable and %1, giving for example "C:\Apps\X\X.exe" "%1", so paths with spaces
            // stay whole.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + extension);

            key.CreateSubKey(@"shell\open\command")
                        .SetValue("", "\"" + executable + "\" \"%1\"");

            key.Close();

            SHChangeNotify(0x08000000, 0, IntPtr.Zero, IntPtr.Zero);
        }

        // -------------------------------------------------------------------
        /// <summary>
        /// Execute the unattended system installation procedure in a seperate process with admin rights
        /// </summary>
        private int SystemInstallation(string installdir)
        {
            // result holds the stage reached: 1 before the first, 10 after the program files, 20
            // after Updates. A failure returns that stage's value as the exit code.
            int result = 1;
            try
            {
                // installdir ends with a backslash, so the subfolder names are appended directly.
                string helpdir = installdir + "Help";
                string updatedir = installdir + "Updates";

                // Does the folder already exist?
                if (!Directory.Exists(installdir))
                    Directory.CreateDirectory(installdir);

                // *** INSTALLATION FILES ***
                CopyFiles("Setup.Files", installdir);
                // Clean-up runs after copying, so files for other customers are extracted first
                // and then deleted.
                CleanUpFiles(installdir);
                result = 10;

                // Refresh the existing Updates folder
                if (Directory.Exists(updatedir))
                    Directory.Delete(updatedir, true);
                // Updates and Help are deleted whole and recreated, so files from earlier installs
                // disappear, whereas the main folder is only overwritten file by file and keeps
                // any extra files.
                Directory.CreateDirectory(updatedir);

                // *** UPDATES ***
                CopyFiles("Setup.Updates", updatedir);
                CleanUpFiles(updatedir);
                result = 20;

                // Refresh the existing Help folder
                if (Directory.Exists(helpdir))
                    Directory.Delete(helpdir, true);
                Directory.CreateDirectory(helpdir);

                // *** HTML HELP FILES ***
                CopyFiles("Setup.Help", helpdir);
                // Help files are copied without customer clean-up.
                result = 0;
            }
            catch (Exception)
            {
            }
            // Exceptions are swallowed, so the returned stage value is the only failure signal; it
            // becomes the elevated process exit code.
            return result;
        }

        // -------------------------------------------------------------------
        private int UserInstallation(string installdir, string workingdir)
        {
            // The per-user part, run after the elevated stage succeeded. If an exception occurs,
            // it returns the negative code of the last completed step, from -1 before the first and
            // -10 after Modules to -50 after the shortcut.
            int result = -1;
            try
            {
                // Create the workspace folders
                string modulesdir = workingdir + "Modules";
                string samplesdir = workingdir + "Samples";
                string projectsdir = workingdir + "Projects";

                // -------------------------------------------------------
                if (!Directory.Exists(modulesdir))
                    Directory.CreateDirectory(modulesdir);

                // *** MODULE FILES ***
                CopyFiles("Setup.Modules", modulesdir, true);
                // Module files are written read-only, and existing read-only files are unlocked
                // before being replaced, so a reinstall still succeeds.
                CleanUpFiles(modulesdir);
                result = -10;

                // -------------------------------------------------------
                if (!Directory.Exists(samplesdir))
                    Directory.CreateDirectory(samplesdir);

                // *** SAMPLE FILES ***
                CopyFiles("Setup.Samples", samplesdir);
                // Sample files are copied without customer clean-up and left writable.
                result = -20;

                // Create the project folder
                if (!Directory.Exists(projectsdir))
                    Directory.CreateDirectory(projectsdir);
                result = -30;

                // -------------------------------------------------------
                CreateRegistryKeys(workingdir, modulesdir);
                result = -40;

                // -------------------------------------------------------
                if (DesktopIcon)
                    CreateDesktopIcon(installdir);
                // DesktopIcon and FileAssociation read the checkboxes at this moment, so they
                // reflect the dialog's state when Install was clicked.
                result = -50;

                // -------------------------------------------------------
                if (FileAssociation)
                {
                    string programfile = installdir + ExeName;

                    // Only the .bas extension is registered here.
                    SetFileAssociation(programfile, ".bas");
                }
                result = 0;
            }
            catch (Exception)
            {
            }
            // Returns zero on success, otherwise the negative code of the last completed step,
            // which OnInstallClick shows as the error code.
            return result;
        }

    }
}
