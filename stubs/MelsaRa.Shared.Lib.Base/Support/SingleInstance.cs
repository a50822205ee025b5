// Stand-in for the maker's base library: one running instance per id, held by a named mutex.
// A second instance asks the first one's window to come to the front.
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace MelsaRa.Shared.Lib.Base.Support;

public class SingleInstance
{
    private readonly Guid id;
    private Mutex? mutex;
    private string? pidFile;

    public SingleInstance(Guid id)
    {
        this.id = id;
        ActivationMessage = "SingleInstance_" + id.ToString("N");
    }

    /// <summary>Name of the window message that brings the first instance to the front.</summary>
    public static string? ActivationMessage { get; private set; }

    public bool IsFirstInstanceOfApplication(bool writePidFile = true)
    {
        mutex = new Mutex(true, @"Local\" + ActivationMessage, out bool created);
        if (!created)
        {
            mutex.Dispose();
            mutex = null;
            PostMessage((IntPtr)0xffff, RegisterWindowMessage(ActivationMessage!), IntPtr.Zero, IntPtr.Zero);
            return false;
        }
        if (writePidFile)
        {
            pidFile = Path.Combine(Path.GetTempPath(), id.ToString("N") + ".pid");
            File.WriteAllText(pidFile, Environment.ProcessId.ToString());
        }
        return true;
    }

    /// <summary>Waits until the instance holding the id has ended, at most for the timeout; false when it still runs.</summary>
    public bool IsFirstInstanceOfApplicationWait(TimeSpan timeout)
    {
        mutex = new Mutex(false, @"Local\" + ActivationMessage);
        try
        {
            if (mutex.WaitOne(timeout))
            {
                return true;
            }
        }
        catch (AbandonedMutexException)
        {
            return true;
        }
        mutex.Dispose();
        mutex = null;
        return false;
    }

    public void DeInitialize()
    {
        if (pidFile != null)
        {
            File.Delete(pidFile);
            pidFile = null;
        }
        mutex?.ReleaseMutex();
        mutex?.Dispose();
        mutex = null;
    }

    [DllImport("user32", CharSet = CharSet.Unicode)]
    private static extern int RegisterWindowMessage(string message);

    [DllImport("user32")]
    private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
}
