// Stand-in for the imaging engine: create, validate, restore, clone and convert, file by file
// (files copied into and out of zip archives), with the progress callbacks raised as files are done.
using System.Diagnostics;
using System.Security;
using MelsaRa.DiskImage.EAL.Lib.Support;

namespace MelsaRa.DiskImage.EAL.Lib;

public partial class DiskImageEAL
{
    private enum Area { Image, Backup, Storage }

    public int CreateImage(DriveList drives, VolumeList volumes, RegionList regions, string file, CompressionTypes compression,
        ImageTypes type, ImageFormat format, EncryptionTypes? encryption, string? comments, SecureString? password) => Run(Area.Image, () =>
    {
        var selected = drives.SelectMany(d => d.GetVolumes()).Concat(volumes).DistinctBy(v => v.Root).ToList();
        if (selected.Count == 0)
        {
            throw new EngineException(EngineErrors.NeedData, "No drive or volume selected");
        }
        var disks = selected.Select(v => v.Drive).Distinct().ToList();
        var info = NewInfo(false, comments, compression, encryption, password);
        info.Type = type;
        info.Format = format;
        info.Excluded = [.. ignoredFiles];
        info.Volumes = selected.Select((v, i) => new ArchiveInfo.VolumeInfo
        {
            Id = i, Disk = disks.IndexOf(v.Drive), Model = v.Drive.GetModel(), Label = v.GetLabel(), Name = v.Root,
            Size = v.GetSize(), Free = v.GetFreeSpace(), FileSystem = v.GetFilesystem(), IsSystem = v.IsSystemVolume(),
        }).ToList();
        return WriteArchive(file, info, ScanVolumes(info, file), null);
    });

    public int CreateIncrementalImage(string baseFile, string file, CompressionTypes compression, EncryptionTypes? encryption,
        string? comments, SecureString? password) => Run(Area.Image, () =>
    {
        var parent = Parent(baseFile, false, password);
        var info = NewInfo(false, comments, compression, encryption, password);
        ChildOf(info, parent, baseFile);
        info.Type = parent.Type;
        info.Format = parent.Format;
        info.Volumes = parent.Volumes;
        return WriteArchive(file, info, ScanVolumes(info, file), parent);
    });

    public int CreateBackup(BackupSet backupSet, string file, string? comments, CompressionTypes compression,
        EncryptionTypes? encryption, SecureString? password, bool fortressMode) => Run(Area.Backup, () =>
    {
        var info = NewInfo(true, comments, compression, encryption, password);
        info.Criteria = [.. backupSet.Criteria];
        info.Excluded = [.. backupSet.Excluded];
        return WriteArchive(file, info, ScanCriteria(info, file), null);
    });

    public int CreateIncrementalBackup(string baseFile, string file, string? comments, CompressionTypes compression,
        EncryptionTypes? encryption, SecureString? password, bool fortressMode) => Run(Area.Backup, () =>
    {
        var parent = Parent(baseFile, true, password);
        var info = NewInfo(true, comments, compression, encryption, password);
        ChildOf(info, parent, baseFile);
        info.Criteria = parent.Criteria;
        info.Excluded = parent.Excluded;
        return WriteArchive(file, info, ScanCriteria(info, file), parent);
    });

    public int ValidateImage(string file, SecureString? password) => Run(Area.Image, () => Validate(file, false, password));

    public int ValidateBackup(string file, SecureString? password) => Run(Area.Backup, () => Validate(file, true, password));

    public int CloneDrive(ImageTypes type, TargetSourceLinkageList linkage) => Run(Area.Storage, () =>
    {
        foreach (var (target, source) in linkage)
        {
            var (from, to) = (RootOf(source), RootOf(target));
            if (from == null || to == null)
            {
                continue;
            }
            if (string.Equals(Path.GetFullPath(from), Path.GetFullPath(to), StringComparison.OrdinalIgnoreCase))
            {
                throw new EngineException(EngineErrors.InvalidParameter, $"Source and target are the same: {to}");
            }
            var files = new DirectoryInfo(from).EnumerateFiles("*", new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true }).ToList();
            ulong total = (ulong)files.Sum(f => f.Length), done = 0;
            var clock = Stopwatch.StartNew();
            foreach (var f in files)
            {
                string copy = Path.Combine(to, Path.GetRelativePath(from, f.FullName));
                Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
                f.CopyTo(copy, true);
                done += (ulong)f.Length;
                Step(OnProcessUsedSectors, done, total, from, clock, OnDataThroughputWriting);
            }
        }
        return 0;
    });

    public int RestoreImage(TargetSourceLinkageList linkage, string imageFile, SecureString? password) => Run(Area.Image, () =>
    {
        var info = Open(imageFile, false, password);
        using var reader = new Archive.Reader(imageFile, info);
        foreach (var (target, source) in linkage)
        {
            var ids = source switch
            {
                ImageDrive drive => drive.Volumes.Select(v => v.Data.Id).ToList(),
                ImageVolume volume => [volume.Data.Id],
                _ => [],
            };
            string? root = RootOf(target);
            if (ids.Count == 0 || root == null)
            {
                continue;
            }
            Raise(OnStartImageRestore, 0, 0, root);
            if (Path.GetFullPath(imageFile).StartsWith(Path.GetFullPath(root), StringComparison.OrdinalIgnoreCase) && !Ask(OnCreateTargetDriveIdenticalWithSource, root, out _))
            {
                throw new OperationCanceledException();
            }
            var entries = info.Entries.Where(e => ids.Contains(e.Volume)).ToList();
            ulong total = entries.Aggregate(0UL, (sum, e) => sum + e.Size), done = 0;
            ulong free = target is Volume v ? v.GetFreeSpace() : target is Drive d ? d.GetFreeSpace() : 0;
            if (OnDefineTargetVolumeSize != null)
            {
                if (!Ask(OnDefineTargetVolumeSize, $"{total}@{Math.Max(total, free)}", out string reply))
                {
                    throw new OperationCanceledException();
                }
                if (!ulong.TryParse(reply, out ulong size) || size < total)
                {
                    throw new EngineException(EngineErrors.TargetSize, $"Target size {reply} is below the {total} bytes needed");
                }
            }
            var clock = Stopwatch.StartNew();
            Archive.Extract(reader, entries, e => Path.Combine(root, e.Path.Replace('/', Path.DirectorySeparatorChar)), (e, _) =>
            {
                done += e.Size;
                Step(OnProcessImageRestore, done, total, root, clock, OnDataThroughputReading);
            });
        }
        return 0;
    });

    public int RestoreBackup(string backupFile, string targetDirectory, SecureString? password) => Run(Area.Backup, () =>
    {
        var info = Open(backupFile, true, password);
        Raise(OnProcessInitializeBackupFile, 0, 0, backupFile);
        string target = Path.GetFullPath(targetDirectory);
        if (info.Volumes.Any(v => string.Equals(Path.GetFullPath(v.Name), target, StringComparison.OrdinalIgnoreCase)) && !Ask(OnCreateTargetDriveIdenticalWithSource, target, out _))
        {
            throw new OperationCanceledException();
        }
        using var reader = new Archive.Reader(backupFile, info);
        ulong total = info.Entries.Aggregate(0UL, (sum, e) => sum + e.Size), done = 0;
        var clock = Stopwatch.StartNew();
        Archive.Extract(reader, info.Entries, e => Path.Combine(target, e.Path.Replace('/', Path.DirectorySeparatorChar)), (e, path) =>
        {
            done += e.Size;
            Raise(OnProcessCurrentFile, Percent(done, total), 0, path);
            Raise(OnReadDataFromBackup, done, 0, path);
            Step(OnAllProgress, done, total, path, clock, OnDataThroughputReading);
        });
        return 0;
    });

    /// <summary>Writes the image (with its parents' data) as one self-contained VHDX-format image.</summary>
    public int ConvertToVHDX(string sourceFile, string password, string targetFile, string targetPassword) => Run(Area.Image, () =>
    {
        var info = Archive.ReadInfo(sourceFile);
        Archive.RequirePassword(info, password);
        using var reader = new Archive.Reader(sourceFile, info);
        var items = info.Entries.Select(e => (e, e.IsDirectory ? null : (Func<Stream>)(() => reader.Open(e)))).ToList();
        info.Entries.ForEach(e => e.Stored = true);
        info.Format = ImageFormat.VHDX;
        info.Id = Guid.NewGuid().ToString();
        info.Parents = [];
        info.ParentIds = [];
        if (!string.IsNullOrEmpty(targetPassword))
        {
            Archive.SetPassword(info, EncryptionTypes.ENCRYPTION_AES256, targetPassword);
        }
        int count = 0;
        Archive.Write(targetFile, info, items, Archive.Level(info.Compression), e => Step(OnReadDataFromImage, (ulong)++count, (ulong)items.Count, targetFile, null, null));
        return 0;
    });

    internal static bool IsAbortRequested => abortRequested;

    internal static void ClearAbort() => abortRequested = false;

    /// <summary>Runs one job between the global start and end callbacks; engine failures become error codes.</summary>
    private int Run(Area area, Func<int> operation)
    {
        Begin();
        Raise(OnStartEALGlobalProcessing, 0);
        EngineException failure;
        try
        {
            return operation();
        }
        catch (OperationCanceledException)
        {
            return -1;
        }
        catch (EngineException exc)
        {
            failure = exc;
        }
        catch (IOException exc) when ((exc.HResult & 0xFFFF) is 0x70 or 0x27 || exc.HResult == 28)
        {
            Ask(OnTargetDeviceFullNonRemovable, exc.Message, out _);
            failure = new EngineException(EngineErrors.TargetSize, exc.Message, NtStatusErrors.DiskFull);
        }
        catch (UnauthorizedAccessException exc)
        {
            failure = new EngineException(EngineErrors.DeviceOpen, exc.Message, NtStatusErrors.AccessDenied);
        }
        catch (Exception exc) when (exc is FileNotFoundException or DirectoryNotFoundException)
        {
            failure = new EngineException(EngineErrors.ImageFileSource, exc.Message, exc is FileNotFoundException ? NtStatusErrors.ObjectName : NtStatusErrors.ObjectPath);
        }
        catch (Exception exc) when (exc is IOException or InvalidDataException)
        {
            failure = new EngineException(EngineErrors.ImageFileInvalid, exc.Message);
        }
        finally
        {
            Raise(OnEndEALGlobalProcessing, 100);
        }
        lastEngineError = failure.Error;
        lastNtStatus = failure.NtStatus;
        string text = $"{failure.Error}: {failure.Message}";
        _ = area switch { Area.Image => imageError = text, Area.Backup => backupError = text, _ => storageError = text };
        Log(text);
        return (int)failure.Error;
    }

    private void Log(string text)
    {
        if (LogFile != null)
        {
            try
            {
                File.AppendAllText(LogFile, $"{DateTime.Now:s} {text}{Environment.NewLine}");
            }
            catch (IOException)
            {
                // The engine log is best effort.
            }
        }
    }

    private static ArchiveInfo NewInfo(bool isBackup, string? comments, CompressionTypes compression, EncryptionTypes? encryption, SecureString? password)
    {
        var info = new ArchiveInfo
        {
            IsBackup = isBackup, Created = DateTime.Now.ToString("s"), Computer = Environment.MachineName, User = Environment.UserName,
            Comments = comments ?? string.Empty, Compression = compression,
        };
        Archive.SetPassword(info, encryption, password.ConvertToString());
        return info;
    }

    /// <summary>Reads an image (or backup) and checks the password given at its creation.</summary>
    private static ArchiveInfo Open(string file, bool isBackup, SecureString? password)
    {
        var info = Archive.ReadInfo(file);
        if (info.IsBackup != isBackup)
        {
            throw new EngineException(EngineErrors.ImageFileInvalid, $"{file} is no {(isBackup ? "file backup" : "image")}");
        }
        Archive.RequirePassword(info, password.ConvertToString());
        return info;
    }

    private static ArchiveInfo Parent(string baseFile, bool isBackup, SecureString? password)
    {
        var parent = Open(baseFile, isBackup, password);
        Archive.Chain(baseFile, parent);
        return parent;
    }

    private static void ChildOf(ArchiveInfo info, ArchiveInfo parent, string baseFile)
    {
        info.Parents = [.. parent.Parents, Path.GetFileName(baseFile)];
        info.ParentIds = [.. parent.ParentIds, parent.Id];
    }

    private SourceScan ScanVolumes(ArchiveInfo info, string file)
    {
        var scan = new SourceScan(info.Excluded, file, true);
        for (int i = 0; i < info.Volumes.Count; i++)
        {
            scan.AddFolder(info.Volumes[i].Id, info.Volumes[i].Name, info.Volumes[i].Name);
            Raise(OnScanForNamedFilesAndFolders, (ulong)((i + 1) * 100 / info.Volumes.Count));
        }
        return scan;
    }

    /// <summary>One volume per drive root of the selection; a "folder\*" criterion takes all below the folder.</summary>
    private SourceScan ScanCriteria(ArchiveInfo info, string file)
    {
        var scan = new SourceScan(info.Excluded, file, false);
        info.Volumes = [];
        for (int i = 0; i < info.Criteria.Count; i++)
        {
            string criterion = info.Criteria[i];
            bool isFolder = criterion.EndsWith('*');
            string path = Path.GetFullPath(isFolder ? criterion.TrimEnd('*').TrimEnd('\\', '/') : criterion);
            string root = Path.GetPathRoot(path)!;
            var volume = info.Volumes.FirstOrDefault(v => v.Name == root);
            if (volume == null)
            {
                volume = new ArchiveInfo.VolumeInfo
                {
                    Id = info.Volumes.Count, Disk = info.Volumes.Count, Model = "Disk " + root, Name = root,
                    Label = root.TrimEnd('\\', '/').TrimEnd(':') is { Length: > 0 } label ? label : "Root",
                };
                info.Volumes.Add(volume);
            }
            if (isFolder ? Directory.Exists(path) : File.Exists(path))
            {
                if (isFolder)
                {
                    scan.AddFolder(volume.Id, root, path);
                }
                else
                {
                    scan.AddFile(volume.Id, root, path);
                }
            }
            Raise(OnScanForNamedFilesAndFolders, (ulong)((i + 1) * 100 / info.Criteria.Count));
        }
        foreach (var volume in info.Volumes)
        {
            volume.Size = scan.Items.Where(i => i.Entry.Volume == volume.Id).Aggregate(0UL, (sum, i) => sum + i.Entry.Size);
        }
        return scan;
    }

    /// <summary>Writes the archive; against a parent only files new or changed since the parent are stored.</summary>
    private int WriteArchive(string file, ArchiveInfo info, SourceScan scan, ArchiveInfo? parent)
    {
        var known = parent?.Entries.ToDictionary(e => (e.Volume, e.Path), e => e) ?? [];
        var items = scan.Items;
        foreach (var (entry, _) in items)
        {
            entry.Stored = !known.TryGetValue((entry.Volume, entry.Path), out var old) || entry.Written > old.Written || entry.Size != old.Size;
        }
        var stored = items.Where(i => i.Entry.Stored && !i.Entry.IsDirectory).ToList();
        ulong total = stored.Aggregate(0UL, (sum, i) => sum + i.Entry.Size), done = 0;
        var clock = Stopwatch.StartNew();
        Archive.Write(file, info, items.Select(i => (i.Entry, (Func<Stream>?)(() => File.OpenRead(i.Source)))).ToList(), Archive.Level(info.Compression), e =>
        {
            if (!e.Stored || e.IsDirectory)
            {
                return;
            }
            done += e.Size;
            string root = info.Volumes.First(v => v.Id == e.Volume).Name;
            if (info.IsBackup)
            {
                Raise(OnCreateBackup, Percent(done, total), 0, Path.Combine(root, e.Path).Replace('\\', '/'));
                Raise(OnProcessCurrentFile, Percent(done, total));
                Step(OnAllProgress, done, total, root, clock, OnDataThroughputWriting);
            }
            else
            {
                Step(OnProcessUsedSectors, done, total, root, clock, OnDataThroughputWriting);
            }
        });
        return 0;
    }

    private int Validate(string file, bool isBackup, SecureString? password)
    {
        var info = Open(file, isBackup, password);
        Archive.Chain(file, info);
        using var zip = System.IO.Compression.ZipFile.OpenRead(file);
        var stored = info.Entries.Where(e => e.Stored && !e.IsDirectory).ToList();
        ulong total = stored.Aggregate(0UL, (sum, e) => sum + e.Size), done = 0;
        foreach (var entry in stored)
        {
            var data = zip.GetEntry(Archive.DataName(entry)) ?? throw new EngineException(EngineErrors.ImageFileInvalid, $"Missing data: {entry.Path}");
            using (var stream = data.Open())
            {
                if (Archive.Copy(stream, null) != entry.Size)
                {
                    throw new EngineException(EngineErrors.CheckSumInvalid, $"Wrong length: {entry.Path}");
                }
            }
            done += entry.Size;
            if (isBackup)
            {
                Step(OnValidateBackupFile, done, total, entry.Path, null, null);
            }
            else
            {
                Raise(OnValidateImagefile, Percent(done, total));
                Step(OnProcessValidatePartitionSectors, done, total, entry.Path, null, null);
            }
        }
        return 0;
    }

    /// <summary>Raises the progress of one file done; stops the run when aborted or a callback asks to stop.</summary>
    private static void Step(StatusCallback? progress, ulong done, ulong total, string variable, Stopwatch? clock, StatusCallback? throughput)
    {
        bool goOn = Raise(progress, Percent(done, total), done, variable);
        if (clock != null && clock.Elapsed.TotalSeconds > 0)
        {
            goOn &= Raise(throughput, (ulong)(done / clock.Elapsed.TotalSeconds));
        }
        if (progress != OnAllProgress)
        {
            goOn &= Raise(OnAllProgress, Percent(done, total), done, variable, true);
        }
        if (!goOn || abortRequested)
        {
            throw new OperationCanceledException();
        }
    }

    private static ulong Percent(ulong done, ulong total) => total == 0 ? 100 : done * 100 / total;

    private static bool Ask(BufferCallback? callback, string show, out string reply)
    {
        reply = string.Empty;
        return callback == null || callback(show, ref reply) == DiskImageEALStatus.ResultEnum.Success;
    }

    private static string? RootOf(object storage) => storage switch
    {
        Drive drive => drive.Volume.Root,
        Volume volume => volume.Root,
        _ => null,
    };
}
