// Stand-in for the maker's live update: what the updater asks of the main window while it downloads.
namespace MelsaRa.License.LiveUpdateLib.Logic;

public class LiveUpdateInfo
{
    public enum DownloadRequestEnum
    {
        Hide,
        Show,
        Shutdown,
    }
}
