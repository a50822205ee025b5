// Stand-in for the maker's base library: facts about the installed Windows, from the registry.
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace MelsaRa.Shared.Lib.Base.SystemInfo;

public static class SystemInfo
{
    private static string Read(string name)
    {
        try
        {
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", name, null)?.ToString() ?? string.Empty;
        }
        catch (Exception e) when (e is System.Security.SecurityException or System.IO.IOException or PlatformNotSupportedException)
        {
            return string.Empty;
        }
    }

    public static string ProductName => Read("ProductName");

    public static string ReleaseId => Read("ReleaseId");

    /// <summary>The release name of the build, e.g. "23H2".</summary>
    public static string Codename => Read("DisplayVersion");

    public static string OSBuildText
    {
        get
        {
            string ubr = Read("UBR");
            return string.IsNullOrEmpty(ubr) ? Read("CurrentBuild") : $"{Read("CurrentBuild")}.{ubr}";
        }
    }

    public static string SystemTypeText =>
        $"{(Environment.Is64BitOperatingSystem ? "64" : "32")}-bit, {RuntimeInformation.OSArchitecture}";
}
