// Stand-in for the maker's base library: one running instance per user session, held by a named mutex.
using System.Diagnostics;
using System.IO;

namespace MelsaRa.Shared.Lib.Base.Support;

public class SingleInstance
{
    private readonly Guid _id;
    private Mutex? _mutex;
    private bool _owned;

    public SingleInstance(Guid id)
    {
        _id = id;
    }

    private string PidFile => Path.Combine(Path.GetTempPath(), $"{_id:N}.pid");

    /// <summary>True when no other instance holds the mutex; this one then holds it until DeInitialize.</summary>
    public bool IsFirstInstanceOfApplication(bool writePidFile = true)
    {
        _mutex ??= new Mutex(false, $"Local\\{_id:B}");
        try
        {
            _owned = _mutex.WaitOne(0);
        }
        catch (AbandonedMutexException)
        {
            _owned = true;
        }
        if (_owned && writePidFile)
        {
            File.WriteAllText(PidFile, Environment.ProcessId.ToString());
        }
        return _owned;
    }

    public void DeInitialize()
    {
        if (_owned)
        {
            _mutex?.ReleaseMutex();
            _owned = false;
            if (File.Exists(PidFile) && File.ReadAllText(PidFile) == Environment.ProcessId.ToString())
            {
                File.Delete(PidFile);
            }
        }
        _mutex?.Dispose();
        _mutex = null;
    }
}
