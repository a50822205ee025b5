// Stand-in for the imaging engine: "mounts" image volumes by extracting their files into a folder,
// which then stands as a mounted disk (Drive.IsMounted/Unmount).
namespace MelsaRa.DiskImage.EAL.Lib;

internal static class Mounter
{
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
            return new Drive(folder, null, folder);
        }
        catch (Exception exc) when (exc is EngineException or IOException or UnauthorizedAccessException or InvalidDataException or OperationCanceledException)
        {
            return null;
        }
    }
}
