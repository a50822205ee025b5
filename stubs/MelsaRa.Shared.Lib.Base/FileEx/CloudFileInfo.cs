// Stand-in for the maker's base library: the cloud-sync state of a file (OneDrive and the like).
using System.IO;

namespace MelsaRa.Shared.Lib.Base.FileEx;

public class CloudFileInfo
{
    private const FileAttributes RecallOnDataAccess = (FileAttributes)0x400000;

    public CloudFileInfo(FileInfo file)
    {
        Attributes = file.Attributes;
    }

    private FileAttributes Attributes { get; }

    /// <summary>True for a placeholder whose data lies only in the cloud (reading it would download it).</summary>
    public bool IsAvailableOnlineOnly => Attributes.HasFlag(FileAttributes.Offline) || Attributes.HasFlag(RecallOnDataAccess);
}
