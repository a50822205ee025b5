// Stand-in for the Microsoft.Dism package (DismApi over dismapi.dll): the calls run dism.exe.
using System.Diagnostics;

namespace Microsoft.Dism;

public static class DismApi
{
    private static DismLogLevel? logLevel;

    public static void Initialize(DismLogLevel level)
    {
        logLevel = level;
    }

    public static void Shutdown()
    {
        logLevel = null;
    }

    public static IReadOnlyList<DismMountedImageInfo> GetMountedImages()
    {
        const string Key = "Mount Dir :";
        return Run("/Get-MountedImageInfo")
            .Where(line => line.TrimStart().StartsWith(Key, StringComparison.Ordinal))
            .Select(line => new DismMountedImageInfo { MountPath = line.Trim()[Key.Length..].Trim() })
            .ToList();
    }

    public static void UnmountImage(string mountPath, bool commitChanges)
    {
        Run($"/Unmount-Image /MountDir:\"{mountPath}\" {(commitChanges ? "/Commit" : "/Discard")}");
    }

    public static void CleanupMountpoints()
    {
        Run("/Cleanup-Mountpoints");
    }

    private static List<string> Run(string arguments)
    {
        if (logLevel == null)
        {
            throw new InvalidOperationException("DismApi.Initialize has not been called.");
        }
        var start = new ProcessStartInfo("dism.exe", $"/English /LogLevel:{(int)logLevel + 1} {arguments}")
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
        };
        using Process process = Process.Start(start)!;
        var lines = new List<string>();
        string? line;
        while ((line = process.StandardOutput.ReadLine()) != null)
        {
            lines.Add(line);
        }
        process.WaitForExit();
        if (process.ExitCode != 0)
        {
            // A failing call throws InvalidOperationException in this stub, whereas the
            // Microsoft.Dism package throws a DismException.
            throw new InvalidOperationException($"dism.exe {arguments} ended with {process.ExitCode}: {string.Join(Environment.NewLine, lines)}");
        }
        return lines;
    }
}
