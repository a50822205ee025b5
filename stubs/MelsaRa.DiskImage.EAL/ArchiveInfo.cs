// Stand-in for the imaging engine: the info entry of an image or file backup (a zip archive).
namespace MelsaRa.DiskImage.EAL.Lib;

internal class ArchiveInfo
{
    public const string EntryName = "engine.info.json";

    public string Id { get; set; } = Guid.NewGuid().ToString();

    public string Created { get; set; } = string.Empty;

    public string Computer { get; set; } = string.Empty;

    public string User { get; set; } = string.Empty;

    public string Comments { get; set; } = string.Empty;

    public bool IsBackup { get; set; }

    public DiskImageEAL.ImageTypes Type { get; set; }

    public DiskImageEAL.ImageFormat Format { get; set; }

    public DiskImageEAL.CompressionTypes Compression { get; set; }

    public DiskImageEAL.EncryptionTypes Encryption { get; set; }

    /// <summary>PBKDF2 of the password given at creation; null when not encrypted.</summary>
    public string? PasswordHash { get; set; }

    public string? Salt { get; set; }

    /// <summary>File names of the parents, oldest first.</summary>
    public List<string> Parents { get; set; } = [];

    public List<string> ParentIds { get; set; } = [];

    public List<string> Excluded { get; set; } = [];

    /// <summary>For a file backup, the selection it was made from.</summary>
    public List<string> Criteria { get; set; } = [];

    public List<VolumeInfo> Volumes { get; set; } = [];

    /// <summary>Every file and folder of the source at creation; Stored says whether the data is in this archive or a parent.</summary>
    public List<EntryInfo> Entries { get; set; } = [];

    internal class VolumeInfo
    {
        public int Id { get; set; }

        public int Disk { get; set; }

        public string Model { get; set; } = string.Empty;

        public string Label { get; set; } = string.Empty;

        /// <summary>The source root, e.g. "C:\".</summary>
        public string Name { get; set; } = string.Empty;

        public ulong Size { get; set; }

        public ulong Free { get; set; }

        public DiskImageEAL.FileSystemType? FileSystem { get; set; }

        public bool IsSystem { get; set; }
    }

    internal class EntryInfo
    {
        public int Volume { get; set; }

        /// <summary>Path below the volume root, '/'-separated.</summary>
        public string Path { get; set; } = string.Empty;

        public bool IsDirectory { get; set; }

        public ulong Size { get; set; }

        public long Created { get; set; }

        public long Written { get; set; }

        public uint Attributes { get; set; }

        public bool Stored { get; set; }
    }
}
