using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MelsaRa.BuildPE.Core;

/// <summary>
/// One step of a profile: a Windows tool to run, a file or folder to copy, or one of the
/// builder's own steps. Its values have the profile variables filled in.
/// </summary>
public class BuildStep
{
    public string Name { get; init; } = string.Empty;

    /// <summary>Return code that counts as success; -1 accepts any.</summary>
    public int ExpectedReturn { get; init; }

    public string? Command { get; init; }

    public string? Arguments { get; init; }

    public string? Source { get; init; }

    public string? Target { get; init; }

    /// <summary>The builder's own work for this step, when it is no tool and no copy.</summary>
    internal Func<BuildStep, int>? Action { get; init; }

    /// <summary>Percent done, as far as the tool tells it.</summary>
    public event ProgressChangedEventHandler? BuildStepStatusChangedEvent;

    public int RunStep()
    {
        LogClass.WriteToLog("Step " + Name);
        if (Action != null)
        {
            return Action(this);
        }
        if (Command == null)
        {
            CopyItem(Source!, Target!);
            return 0;
        }
        return PEHelper.RunProcess(Command, Arguments ?? string.Empty, ReportLine);
    }

    private static readonly Regex Percent = new(@"(\d{1,3})(?:[.,]\d+)?\s*%");

    private void ReportLine(string line)
    {
        Match m = Percent.Match(line);
        if (m.Success)
        {
            ReportProgress(Math.Min(100, int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)));
        }
    }

    internal void ReportProgress(int percent)
    {
        BuildStepStatusChangedEvent?.Invoke(this, new ProgressChangedEventArgs(percent, null));
    }

    private void CopyItem(string source, string target)
    {
        if (Directory.Exists(source))
        {
            var copy = new DirectoryCopy();
            copy.CopyStatusChangedEvent += (s, e) => ReportProgress(e.ProgressPercentage);
            copy.CopyFolder(source, target, true);
            return;
        }
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target))!);
        File.Copy(source, target, true);
    }
}
