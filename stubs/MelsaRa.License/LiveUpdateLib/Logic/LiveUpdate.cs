// Stand-in for the maker's live update. The update server can't be reached: no update is ever found.
using MelsaRa.License.ClientLib;

namespace MelsaRa.License.LiveUpdateLib.Logic;

public class LiveUpdate
{
    public LiveUpdate(ClientLicense license)
    {
    }

    /// <summary>Asks the update server for a newer version; none is found.</summary>
    public bool DoUpdateCheck(bool force) => false;

    /// <summary>Installs a downloaded update after the program ends; there is never one.</summary>
    public bool CheckForLiveUpdateAfterExit() => false;
}
