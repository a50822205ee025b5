// Stand-in for the maker's base library: starting programs and shutting the computer down.
using System.Diagnostics;
using System.Linq;

namespace MelsaRa.Shared.Lib.Base.Support;

public static class ProcessManager
{
    public class Parameters
    {
        public string? WorkingDirectory { get; set; }

        public string[]? Args { get; set; }

        public bool RunAsAdmin { get; set; }
    }

    /// <summary>The started process, or null when it could not be started.</summary>
    public static Process? StartProcess(string fileName, Parameters parameters)
    {
        var info = new ProcessStartInfo(fileName)
        {
            UseShellExecute = true,
            WorkingDirectory = parameters?.WorkingDirectory ?? string.Empty,
            Verb = parameters?.RunAsAdmin == true ? "runas" : string.Empty
        };
        foreach (string arg in parameters?.Args ?? Enumerable.Empty<string>())
        {
            info.ArgumentList.Add(arg);
        }
        try
        {
            return Process.Start(info);
        }
        catch (Exception e) when (e is System.ComponentModel.Win32Exception or InvalidOperationException)
        {
            Logging.Internals.Log?.Error($"Could not start {fileName}", e);
            return null;
        }
    }

    public static void Restart(bool force) => RunShutdown("/r /t 0" + (force ? " /f" : string.Empty));

    public static void Shutdown(bool force) => RunShutdown("/s /t 0" + (force ? " /f" : string.Empty));

    /// <summary>In the recovery environment (WinPE) the computer is turned off by wpeutil.</summary>
    public static void ShutdownWinRE(bool force) => StartHidden("wpeutil.exe", "shutdown");

    private static void RunShutdown(string args) => StartHidden("shutdown.exe", args);

    private static void StartHidden(string fileName, string args)
    {
        try
        {
            Process.Start(new ProcessStartInfo(fileName, args) { UseShellExecute = false, CreateNoWindow = true });
        }
        catch (System.ComponentModel.Win32Exception e)
        {
            Logging.Internals.Log?.Error($"Could not run {fileName} {args}", e);
        }
    }
}
