/*
 * Starts clone, image restore and tree-based file restore jobs on DiskImageControl with a small
 * source folder, and checks the files that arrive in the target folder. Run puts the engine and a
 * completion callback on a parameter object the caller made, so each test can add hooks such as
 * PrepareCloneProcess or OnDefineTargetVolumeSize. It then waits up to 30 seconds for the result.
 * Image and FileBackup make the two kinds of backup directly through the engine and return a
 * BackupFile naming them. Dispose resets the engine's static callbacks between tests.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Logic;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.FileObjects;
using MelsaRa.DiskImage.Shared.Logic.Status;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;

namespace MelsaRa.DiskImage.Tests.Shared;

/// <summary>W7/W8/W9: clone, image restore and restore of files picked in the backup's tree, as the wizards start them in DiskImageControl.</summary>
[Collection(nameof(PortableData))]
public class RestoreTests : IDisposable
{
    private readonly string folder;
    private readonly string source;
    private readonly string target;
    private readonly DiskImageControl control = new();
    private readonly DiskImageEAL engine = new(null, null);

    public RestoreTests(PortableData data)
    {
        folder = Directory.CreateDirectory(Path.Combine(data.Folder, Guid.NewGuid().ToString("N"))).FullName;
        source = Path.Combine(folder, "src");
        target = Path.Combine(folder, "target");
        Directory.CreateDirectory(Path.Combine(source, "sub"));
        Directory.CreateDirectory(target);
        File.WriteAllText(Path.Combine(source, "a.txt"), "hello");
        File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "world");
    }

    public void Dispose() => DiskImageEAL.ResetAllCallbacks();

    private TaskResult Run(Action<DiskImageControlParameters> start, DiskImageControlParameters parameters)
    {
        var finished = new TaskCompletionSource<TaskResult>();
        // These are set after the caller's initializer, so they replace any engine or finish
        // callback the test put there.
        parameters.DiskImageEAL = engine;
        parameters.FinishProcess = finished.SetResult;
        start(parameters);
        Assert.True(finished.Task.Wait(TimeSpan.FromSeconds(30)));
        return finished.Task.Result;
    }

    private BackupFile Image()
    {
        string image = Path.Combine(folder, "disk.omg");
        Assert.Equal(0, engine.CreateImage([new Drive(source)], [], [], image, DiskImageEAL.CompressionTypes.Low, DiskImageEAL.ImageTypes.UsedSectorsOnly,
            DiskImageEAL.ImageFormat.DiskImage, null, null, null));
        return new BackupFile { Filename = image };
    }

    private BackupFile FileBackup()
    {
        // This is the engine's own BackupSet type, not the settings BackupSet alias used elsewhere
        // in this file. The wildcard criterion takes in everything below the source folder.
        var set = EAL.Lib.BackupSet.CreateBackupSet("BackupSet");
        set.AddBackupSetCriteria(Path.Combine(source, "*"));
        string backup = Path.Combine(folder, "files.obk");
        // CreateBackup returns 0 on success.
        Assert.Equal(0, engine.CreateBackup(set, backup, "test", DiskImageEAL.CompressionTypes.Normal, null, null, false));
        return new BackupFile { Filename = backup };
    }

    [Fact]
    public void CloneCopiesTheSourceDiskOntoTheTarget()
    {
        // Each entry maps a target drive to its source drive, target first.
        var linkage = new TargetSourceLinkageList { { new Drive(target), new Drive(source) } };
        ulong? prepared = null;

        // The last argument, 10, must reach PrepareCloneProcess unchanged, as the assertion on
        // prepared checks.
        var result = Run(p => control.StartClone(p, linkage, 10), new DiskImageControlParameters { PrepareCloneProcess = size => prepared = size });

        Assert.True(result.Success, result.ToString());
        Assert.Equal(10UL, prepared);
        Assert.Equal("world", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
    }

    [Fact]
    public void ImageDriveIsRestoredOntoTheTargetDrive()
    {
        var backupFile = Image();
        var imageDrive = Assert.Single(backupFile.BackedUpVolumesInFile!, p => p.IsDrive).ImageDrive;
        // The target folder, taken as a drive, receives the image's only whole drive.
        var linkage = new TargetSourceLinkageList { { new Drive(target), imageDrive } };

        var result = Run(p => control.RestoreImage(p, new BackupSet(), backupFile, linkage), new DiskImageControlParameters());

        Assert.True(result.Success, result.ToString());
        Assert.Equal("hello", File.ReadAllText(Path.Combine(target, "a.txt")));
        Assert.Equal("world", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
    }

    /// <summary>As the restore wizard runs it: its progress object, and a target with more room than the image, whose size the user picks.</summary>
    [Fact]
    public void ImageRestoredAsTheWizardRunsItTakesTheChosenSizeAndTimesTheJob()
    {
        var backupFile = Image();
        var imageDrive = Assert.Single(backupFile.BackedUpVolumesInFile!, p => p.IsDrive).ImageDrive;
        var linkage = new TargetSourceLinkageList { { new Drive(target), imageDrive } };
        StatusImageRestore? status = null;
        (ulong Min, ulong Max)? offered = null;
        // PrepareRestoreProcess builds the status object from the set, file, size and folder.
        // OnDefineTargetVolumeSize records the offered range and answers with its maximum.
        var parameters = new DiskImageControlParameters
        {
            PrepareRestoreProcess = (set, file, size, folder) => status = new StatusImageRestore(set.ID, size) { BackupFilenameToRestoreFrom = file.Filename, TargetFolder = folder },
            OnDefineTargetVolumeSize = (min, max) => (offered = (min, max)).Value.Max,
        };

        var result = Run(p => control.RestoreImage(p, new BackupSet(), backupFile, linkage), parameters);

        Assert.True(result.Success, result.ToString());
        // Min below Max shows the target had more room than the image needed.
        Assert.True(offered!.Value.Min < offered.Value.Max);
        Assert.Equal("world", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
        // The status object made in PrepareRestoreProcess timed the job, so its elapsed time must
        // be positive.
        Assert.True(status!.TimeLog.Elapsed > TimeSpan.Zero);
    }

    /// <summary>The file backup's drive and the image's drive are the tree; the image's volume "C:\" is a folder of the target.</summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void OnlyTheFilePickedInTheTreeIsRestoredIntoTheTarget(bool image)
    {
        // false builds a file backup and true a disk image, and both trees must lead down to sub.
        var backupFile = image ? Image() : FileBackup();
        var root = new BackupFileObject();
        root.InitRoot(backupFile.Filename);
        // The root has one child. The loop then descends through the only folder child on each
        // level until it reaches sub, however many levels lie above it.
        BackupFileObject node = Assert.Single(root.Children!);
        while (node.Name != "sub")
        {
            node = Assert.Single(node.Children!, c => c.IsFolder);
        }
        // Selecting b.txt through its view model marks it for restore. Nothing else is selected,
        // so only that file should come back.
        new BackupFileObjectViewModel { BackupFileObject = Assert.Single(node.Children!, c => c.Name == "b.txt") }.IsSelected = true;
        var restored = new List<string>();

        // The callback is recorded only when its start flag is false. Exactly one such call, for
        // b.txt, is expected.
        var result = Run(p => control.RestoreBackup(p, new BackupSet(), backupFile, root, target, false),
            new DiskImageControlParameters { UpdateStatusControlRestore = (file, size, count, start) => { if (!start) restored.Add(file); } });

        Assert.True(result.Success, result.ToString());
        Assert.Equal("b.txt", Path.GetFileName(Assert.Single(restored)));
        // The whole target tree must hold one file with b.txt's text, inside a folder named sub,
        // so the folder path is kept.
        var file = Assert.Single(Directory.GetFiles(target, "*", SearchOption.AllDirectories));
        Assert.Equal("world", File.ReadAllText(file));
        Assert.Equal("sub", Path.GetFileName(Path.GetDirectoryName(file)));
    }
}
