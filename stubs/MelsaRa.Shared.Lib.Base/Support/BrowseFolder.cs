// Stand-in for the maker's base library: shows a file or folder in the Windows Explorer.
using System.Diagnostics;
using System.IO;

namespace MelsaRa.Shared.Lib.Base.Support;

public static class BrowseFolder
{
    /// <summary>Opens the Explorer on the folder of a file with the file selected, or on a folder.</summary>
    public static void Open(string path)
    {
        try
        {
            Process.Start(new ProcessStartInfo("explorer.exe", File.Exists(path) ? $"/select,\"{path}\"" : $"\"{path}\"") { UseShellExecute = true });
        }
        catch (System.ComponentModel.Win32Exception e)
        {
            Logging.Internals.Log?.Error($"Could not open {path}", e);
        }
    }
}
