// Stand-in for the maker's base library: a plain text log written to one file.
using System.IO;
namespace MelsaRa.Shared.Lib.Base.Logging;

public static class Internals
{
    /// <summary>The process-wide log; null while logging is off.</summary>
    public static Log? Log { get; set; }
}

public class Log
{
    private readonly object sync = new();

    private string? filename;
    private string prefix = string.Empty;

    public void Initialize(string filename, string prefix, int level, bool append = true, bool unused1 = false, bool unused2 = false)
    {
        this.filename = filename;
        this.prefix = prefix;
        string? folder = Path.GetDirectoryName(filename);
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }
        if (!append && File.Exists(filename))
        {
            File.Delete(filename);
        }
        Info($"{prefix} log started");
    }

    public void DeInitialize()
    {
        Info($"{prefix} log stopped");
        filename = null;
    }

    public void Debug(string text) => Write("Debug", text);

    public void Debug(string format, params object?[] args) => Write("Debug", string.Format(format, args));

    public void Debug(Exception e) => Write("Debug", e.ToString());

    public void Info(string text) => Write("Info", text);

    public void Info(string format, params object?[] args) => Write("Info", string.Format(format, args));

    public void Warning(string text) => Write("Warning", text);

    public void Warning(string format, params object?[] args) => Write("Warning", string.Format(format, args));

    public void Error(string text) => Write("Error", text);

    public void Error(Exception e) => Write("Error", e.ToString());

    public void Error(string text, Exception e) => Write("Error", $"{text}: {e}");

    public void Error(Exception e, string text) => Write("Error", $"{text}: {e}");

    public void Error(string text, string detail) => Write("Error", $"{text}: {detail}");

    private void Write(string kind, string text)
    {
        if (filename == null)
        {
            return;
        }
        lock (sync)
        {
            try
            {
                File.AppendAllText(filename, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{kind}] {text}{Environment.NewLine}");
            }
            catch (IOException)
            {
                // A log that can't be written must not stop the program.
            }
        }
    }
}
