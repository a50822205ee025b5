using System.ComponentModel;

namespace MelsaRa.BuildPE.Core;

/// <summary>
/// Copies a folder with all it holds and tells the share of files done.
/// </summary>
public class DirectoryCopy
{
    public event ProgressChangedEventHandler? CopyStatusChangedEvent;

    public void CopyFolder(string source, string target, bool overwrite)
    {
        string[] files = Directory.GetFiles(source, "*", SearchOption.AllDirectories);
        int done = 0;
        foreach (string file in files)
        {
            string to = Path.Combine(target, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to)!);
            File.Copy(file, to, overwrite);
            done++;
            CopyStatusChangedEvent?.Invoke(this, new ProgressChangedEventArgs(done * 100 / files.Length, to));
        }
    }
}
