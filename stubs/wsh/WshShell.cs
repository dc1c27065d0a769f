// Stands in for the Windows Script Host COM library (IWshRuntimeLibrary, wshom.ocx); it can't be had
// here. Only the members Setup's CreateDesktopIcon calls. Setup creates the shell through its COM class
// ID, which fails off Windows, so these members are never reached there.
namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string Arguments { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string WorkingDirectory { get; set; }
        string TargetPath { get; set; }
        void Save();
    }

    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }
}
