// Stand-in for the imaging engine: "mounts" image volumes by extracting their files into a folder,
// which then stands as a mounted disk (Drive.IsMounted/Unmount), listed with the machine's disks until unmounted.
namespace MelsaRa.DiskImage.EAL.Lib;

internal static class Mounter
{
    private static readonly List<Drive> mounted = [];

    /// <summary>The disks mounted and not yet unmounted.</summary>
    public static List<Drive> Mounted
    {
        get
        {
            lock (mounted)
            {
                return [.. mounted];
            }
        }
    }

    public static void Unmounted(Drive drive)
    {
        lock (mounted)
        {
            mounted.Remove(drive);
        }
    }

    public static Drive? Mount(string imageFile, string password, List<ImageVolume> volumes, string? targetLetter)
    {
        DiskImageEAL.ClearAbort();
        try
        {
            var info = Archive.ReadInfo(imageFile);
            if (volumes.Count == 0 || !Archive.CheckPassword(info, password))
            {
                return null;
            }
            string name = string.IsNullOrEmpty(targetLetter) ? $"{info.Id}-{volumes[0].Data.Disk}" : targetLetter.TrimEnd(':', '\\', '/');
            string folder = Path.Combine(Path.GetTempPath(), "MelsaRa.DiskImage.Mounts", name);
            var ids = volumes.Select(v => v.Data.Id).ToList();
            var entries = info.Entries.Where(e => ids.Contains(e.Volume)).ToList();
            int done = 0;
            using var reader = new Archive.Reader(imageFile, info);
            Archive.Extract(reader, entries, e => Path.Combine(folder, volumes.Count > 1 ? e.Volume.ToString() : string.Empty, e.Path.Replace('/', Path.DirectorySeparatorChar)), (_, _) =>
            {
                if (!DiskImageEAL.Raise(DiskImageEAL.OnWaitForMountedDevice, (ulong)(++done * 100 / entries.Count)) || DiskImageEAL.IsAbortRequested)
                {
                    throw new OperationCanceledException();
                }
            });
            Directory.CreateDirectory(folder);
            var drive = new Drive(folder, null, folder);
            lock (mounted)
            {
                mounted.RemoveAll(d => d.Volume.Root == folder);
                mounted.Add(drive);
            }
            return drive;
        }
        catch (Exception exc) when (exc is EngineException or IOException or UnauthorizedAccessException or InvalidDataException or OperationCanceledException)
        {
            return null;
        }
    }
}
