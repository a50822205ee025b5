using System.Globalization;

namespace MelsaRa.BuildPE.Core;

/// <summary>
/// Names of the build steps and variables of a profile, and the program's own place and culture.
/// </summary>
public static class Constants
{
    public const string CLEANUP_BUILD = "CLEANUP_BUILD";
    public const string PREPARE_IMAGE = "PREPARE_IMAGE";
    public const string EXPORT_SYSTEM_DRIVERS = "EXPORT_SYSTEM_DRIVERS";
    public const string CREATE_WINPE_WIM = "CREATE_WINPE_WIM";
    public const string USE_WINRE = "USE_WINRE";
    public const string MOUNT_WINPE_WIM = "MOUNT_WINPE_WIM";
    public const string ADD_WINPE_PCKG = "ADD_WINPE_PCKG";
    public const string ADD_OO_PCKG = "ADD_OO_PCKG";
    public const string COPY_SYSTEM_DRIVERS = "COPY_SYSTEM_DRIVERS";
    public const string COPY_FILE = "COPY_FILE";
    public const string SET_WINPE_LANGUAGE = "SET_WINPE_LANGUAGE";
    public const string FINALIZE_WINPE_WIM = "FINALIZE_WINPE_WIM";
    public const string CLEANUP_WINPE_WIM = "CLEANUP_WINPE_WIM";
    public const string CREATE_WINPE_ISO = "CREATE_WINPE_ISO";
    public const string CREATE_WINPE_MEDIA = "CREATE_WINPE_MEDIA";
    public const string DISCARD_WINPE_WIM = "DISCARD_WINPE_WIM";

    // Variables set by PEHelper.FillConfigVars; a profile reads them as $(NAME).
    public const string PATH_PE_SOURCE = "PATH_PE_SOURCE";
    public const string PATH_APP = "PATH_APP";
    public const string PATH_MEDIA = "PATH_MEDIA";
    public const string PATH_MOUNT = "PATH_MOUNT";
    public const string PATH_DRIVERS = "PATH_DRIVERS";
    public const string WIM_FILE = "WIM_FILE";
    public const string ISO_FILE = "ISO_FILE";
    public const string WINRE_CACHE = "WINRE_CACHE";
    public const string LANGUAGE = "LANGUAGE";

    /// <summary>The folder of the running program.</summary>
    public static string EntryAssemblyLocation => AppContext.BaseDirectory;

    /// <summary>The UI culture the program chose at start, for threads that began without it.</summary>
    public static CultureInfo GetCurrentCultureInfo()
    {
        return CultureInfo.DefaultThreadCurrentUICulture ?? CultureInfo.CurrentUICulture;
    }
}
