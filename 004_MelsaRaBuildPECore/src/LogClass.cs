using MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.BuildPE.Core;

/// <summary>
/// The builder's log and working folder under the common application data.
/// </summary>
public static class LogClass
{
    private static readonly string CommonData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

    /// <summary>Working folder of the builder: cached images and the build folder.</summary>
    public static string ProgramDataFolder { get; private set; } = Path.Combine(CommonData, "BuildPE");

    /// <summary>Sets the working folder below the company folder and starts the log beside it.</summary>
    public static void InitLogging(string company)
    {
        ProgramDataFolder = Path.Combine(CommonData, company, "BuildPE");
        Directory.CreateDirectory(ProgramDataFolder);
        var log = new Log();
        log.Initialize(Path.Combine(CommonData, company, "BuildPE.log"), "BuildPE", 0);
        Internals.Log = log;
    }

    public static void WriteToLog(string text)
    {
        Internals.Log?.Info(text);
    }

    public static void LogException(Exception e)
    {
        Internals.Log?.Error(e);
    }
}
