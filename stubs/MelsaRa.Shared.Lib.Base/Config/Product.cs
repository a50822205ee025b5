// Stand-in for the maker's base library: product and version facts of the running program.
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace MelsaRa.Shared.Lib.Base.Config;

public static class Product
{
    private static Assembly MainAssembly => Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

    public static Version Version => MainAssembly.GetName().Version ?? new Version(1, 0, 0, 0);

    public static string MajorString => Version.Major.ToString();

    public static string VersionString => $"{Version.Major}.{Version.Minor}.{Version.Build}";

    public static string VersionStringComplete => Version.ToString();

    public static string VersionWithoutRevision => VersionString;

    public static string ExecutablePath => Environment.ProcessPath ?? MainAssembly.Location;

    public static string ExecutableFile => Path.GetFileName(ExecutablePath);

    public static string ExecutableFolder => Path.GetDirectoryName(ExecutablePath) ?? AppContext.BaseDirectory;

    public static string Copyright =>
        MainAssembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright
        ?? FileVersionInfo.GetVersionInfo(MainAssembly.Location).LegalCopyright ?? string.Empty;

    /// <summary>A link of the maker's link service, resolved by number on its web site.</summary>
    public static string GetURI(int linkId) => $"https://www.northwind.example/go/?id={linkId}";
}
