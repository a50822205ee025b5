using Microsoft.Win32;

namespace MelsaRa.DiskImage.Shared.Support
{
    /// <summary>
    /// The product runs on Windows desktop editions (and their recovery environment), not on servers.
    /// </summary>
    public static class OSVersionChecker
    {
        public static bool IsWindowsDesktop
        {
            get
            {
                if (!OperatingSystem.IsWindows())
                    return false;
                using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                var installationType = key?.GetValue("InstallationType") as string ?? string.Empty;
                return !installationType.StartsWith("Server", StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
