using MelsaRa.Shared.Lib.Base.Config;

namespace MelsaRa.BuildPE.WinApp.Configuration
{
    /// <summary>
    /// Names of the builder and of the product its media carry.
    /// </summary>
    public static class Globals
    {
        public const string ApplicationName = "Northwind BuildPE";
        public const string SyspectrName = "Northwind Syspectr";
        public const string BlueConName = "Northwind BlueCon";
        public const string ProductName = "Northwind DiskImage";

        /// <summary>Version of the running program; set by Init.</summary>
        public static string ProductVersion { get; private set; } = string.Empty;

        public static void Init()
        {
            ProductVersion = Product.VersionString;
        }
    }
}
