/*
 * Drives DiskImageControl through whole backup, validation, restore, import and cancel runs on a
 * source tree of a.txt plus sub/b.txt. It checks results, the progress stages and what the saved
 * settings hold. Run passes a parameter object carrying the engine, a progress sink and a
 * completion callback to a start method, then waits up to 30 seconds for the TaskResult given to
 * FinishProcess. Backup builds on Run and asserts success, so later steps can rely on a finished
 * file. Dispose resets the engine's static callbacks such as OnProcessCurrentFile.
 */
using System.IO.Compression;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.FileObjects;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.Shared.Logic.Support;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;

namespace MelsaRa.DiskImage.Tests.Shared;

/// <summary>W4/W9/W10/W15: file backups made, validated, restored, imported and cancelled through DiskImageControl and the engine stand-in.</summary>
[Collection(nameof(PortableData))]
public class DiskImageControlTests : IDisposable
{
    /// <summary>
    /// This is a fresh subfolder of the shared portable data folder, named by a Guid without
    /// dashes, so files of different tests never collide.
    /// </summary>
    private readonly string folder;
    private readonly string source;
    private readonly DiskImageControl control = new();
    private readonly DiskImageEAL engine = new(null, null);
    /// <summary>
    /// Receives each ProgressEnum reported through UpdateStats in order, so tests can assert which
    /// stages ran.
    /// </summary>
    private readonly List<ProgressEnum> stages = [];

    public DiskImageControlTests(PortableData data)
    {
        folder = Directory.CreateDirectory(Path.Combine(data.Folder, Guid.NewGuid().ToString("N"))).FullName;
        source = Path.Combine(folder, "src");
        Directory.CreateDirectory(Path.Combine(source, "sub"));
        File.WriteAllText(Path.Combine(source, "a.txt"), "hello");
        File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "world");
    }

    public void Dispose() => DiskImageEAL.ResetAllCallbacks();

    private BackupSet NewFileBackupSet()
    {
        // Selecting the source folder itself takes in both files. Validation is switched on, so
        // each backup is followed by a ValidateBackup stage. The test folder is the target.
        var backupSet = new BackupSet { Description = "Files", BackupScope = BackupScope.Files, SelectedFoldersAndFiles = [new SelectedFileObject(source)] };
        backupSet.BackupSettings.ValidateBackups = true;
        backupSet.BackupSettings.TargetFolders.AddPath(folder);
        return backupSet;
    }

    private TaskResult Run(Action<DiskImageControlParameters> start)
    {
        // The completion source turns the FinishProcess callback into a waitable task. If the
        // callback never comes within 30 seconds, the assert fails instead of the test hanging.
        var finished = new TaskCompletionSource<TaskResult>();
        start(new DiskImageControlParameters { DiskImageEAL = engine, UpdateStats = stages.Add, FinishProcess = finished.SetResult });
        Assert.True(finished.Task.Wait(TimeSpan.FromSeconds(30)));
        return finished.Task.Result;
    }

    private BackupFile Backup(BackupSet backupSet, string name)
    {
        var backupFile = backupSet.CreateNewBackupFile();
        // The file name is set so the test knows where the backup lands. The same-day test instead
        // leaves naming to CreateNewBackupFile.
        backupFile.Filename = Path.Combine(folder, name);
        var result = Run(p => control.StartBackup(p, backupSet, backupFile, false));
        Assert.True(result.Success, result.ToString());
        return backupFile;
    }

    [Fact]
    public void FileBackupIsMadeValidatedAndKeptInItsSet()
    {
        var backupSet = NewFileBackupSet();

        var backupFile = Backup(backupSet, "files.obk");

        // Exactly two stages, in this order: the backup, then its validation.
        Assert.Equal([ProgressEnum.CreateBackup, ProgressEnum.ValidateBackup], stages);
        // Reloading from disk shows the set and its backup file were persisted, not only kept in
        // memory.
        Assert.True(SharedConfig.Load(false));
        var loaded = Assert.Single(SharedConfig.GlobalSettings.BackupSets.FindByID(backupSet.ID)!.BackupFiles);
        Assert.Equal(backupFile.Filename, loaded.Filename);
        Assert.True(loaded.IsFileBackup);
        Assert.False(loaded.IsIncremental);
        Assert.Equal(StatusEnum.OK, loaded.FileStatus);
        Assert.True(loaded.FileAndFolderCount >= 4);
    }

    [Fact]
    public void FilesAreRestoredIntoTheTargetFolder()
    {
        var backupSet = NewFileBackupSet();
        var backupFile = Backup(backupSet, "restore.obk");
        // InitRoot reads the tree of the finished backup file. RestoreBackup then receives that
        // tree as the object root to restore from.
        var root = new BackupFileObject();
        root.InitRoot(backupFile.Filename);
        var target = Path.Combine(folder, "target");

        var result = Run(p => control.RestoreBackup(p, backupSet, backupFile, root, target, true));

        Assert.True(result.Success, result.ToString());
        var restored = Directory.GetFiles(target, "b.txt", SearchOption.AllDirectories);
        Assert.Equal("world", File.ReadAllText(Assert.Single(restored)));
    }

    [Fact]
    public void SetBackedUpTwiceTheSameDayKeepsBothAndTheSecondRestores()
    {
        var backupSet = NewFileBackupSet();
        // No file name is set, so CreateNewBackupFile picks one. Two runs on the same day must get
        // different names, which the count of distinct existing files checks below.
        foreach (var run in new[] { 1, 2 })
        {
            var backupFile = backupSet.CreateNewBackupFile();
            Assert.True(Run(p => control.StartBackup(p, backupSet, backupFile, false)).Success);
        }
        var target = Path.Combine(folder, "target");

        // BackupFiles[1] is the second backup. It is restored with an empty BackupFileObject and
        // must still bring back b.txt.
        var result = Run(p => control.RestoreBackup(p, backupSet, backupSet.BackupFiles[1], new BackupFileObject(), target, true));

        Assert.True(result.Success, result.ToString());
        Assert.Equal(2, backupSet.BackupFiles.Select(f => f.Filename).Where(File.Exists).Distinct().Count());
        Assert.Equal("world", File.ReadAllText(Assert.Single(Directory.GetFiles(target, "b.txt", SearchOption.AllDirectories))));
    }

    [Fact]
    public void EncryptedBackupRestoresWithItsPassword()
    {
        var backupSet = NewFileBackupSet();
        // AES-256 with a password at backup time. RestoreSecurePassword is a separate property,
        // set here to the same password before restoring.
        backupSet.Encryption = DiskImageEAL.EncryptionTypes.ENCRYPTION_AES256;
        backupSet.SecurePassword = SecureStringEx.ConvertFromString("secret");
        var backupFile = Backup(backupSet, "secret.obk");
        var target = Path.Combine(folder, "target");
        backupSet.RestoreSecurePassword = SecureStringEx.ConvertFromString("secret");

        var result = Run(p => control.RestoreBackup(p, backupSet, backupFile, new BackupFileObject(), target, true));

        Assert.True(result.Success, result.ToString());
        Assert.Equal("hello", File.ReadAllText(Assert.Single(Directory.GetFiles(target, "a.txt", SearchOption.AllDirectories))));
    }

    [Fact]
    public void CancelledBackupEndsCancelled()
    {
        var backupSet = NewFileBackupSet();
        var backupFile = backupSet.CreateNewBackupFile();
        backupFile.Filename = Path.Combine(folder, "cancel.obk");
        // The static per-file hook cancels the job from inside the engine while a file is
        // processed, yet reports that file as a success. Dispose resets the hook.
        DiskImageEAL.OnProcessCurrentFile = _ =>
        {
            control.Cancel();
            return DiskImageEALStatus.ResultEnum.Success;
        };

        var result = Run(p => control.StartBackup(p, backupSet, backupFile, false));

        // The cancelled job must report Cancelled and not Success, and validation must never
        // start.
        Assert.True(result.Cancelled);
        Assert.False(result.Success);
        Assert.DoesNotContain(ProgressEnum.ValidateBackup, stages);
    }

    [Fact]
    public void BackupFileOfNoKnownSetIsImportedAsANewSet()
    {
        var made = Backup(NewFileBackupSet(), "import.obk");
        // Removing the set from the settings leaves the backup file on disk but unknown to any
        // set, so FindBackupFile returns null.
        SharedConfig.GlobalSettings.BackupSets.Remove(made.ParentBackupSet!);
        Assert.Null(SharedConfig.GlobalSettings.BackupSets.FindBackupFile(made.Filename));

        // CreateNewBackupFileFromFile reads the file and CreateFromBackupFile builds a new set
        // around it. The asserts below expect the description from the file name without its
        // extension: "import" from "import.obk".
        var imported = BackupSet.CreateFromBackupFile(BackupSet.CreateNewBackupFileFromFile(made.Filename)!);
        SharedConfig.GlobalSettings.AddBackupSet(imported);

        Assert.True(SharedConfig.Load(false));
        var found = SharedConfig.GlobalSettings.BackupSets.FindBackupFile(made.Filename)!;
        Assert.Equal(imported.ID, found.ParentBackupSet!.ID);
        Assert.Equal(BackupScope.Files, found.ParentBackupSet.BackupScope);
        Assert.Equal("import", found.ParentBackupSet.Description);
    }

    [Fact]
    public void IncrementalBackupHoldsOnlyTheChangedFile()
    {
        var backupSet = NewFileBackupSet();
        var full = Backup(backupSet, "full.obk");
        // Moving the write time a minute ahead makes a.txt count as changed without waiting, while
        // b.txt stays as it was.
        File.SetLastWriteTime(Path.Combine(source, "a.txt"), DateTime.Now.AddMinutes(1));

        var incremental = Backup(backupSet, "incr.obk");

        Assert.True(incremental.IsIncremental);
        Assert.Equal(full.Filename, incremental.BaseFilename);
        // The incremental file is opened as a zip archive whose stored files sit under data/.
        // Exactly one such entry, ending in a.txt, shows the unchanged b.txt was left out.
        using var zip = ZipFile.OpenRead(incremental.Filename);
        var data = Assert.Single(zip.Entries, e => e.FullName.StartsWith("data/"));
        Assert.EndsWith("a.txt", data.FullName);
    }

    [Fact]
    public void JobWithoutEngineStillFinishes()
    {
        var finished = new TaskCompletionSource<TaskResult>();

        // No DiskImageEAL is given. FinishProcess must still be called, with a failed result,
        // before StartBackup returns, since the task is checked without waiting.
        control.StartBackup(new DiskImageControlParameters { FinishProcess = finished.SetResult }, NewFileBackupSet(), new BackupFile(), false);

        Assert.True(finished.Task.IsCompleted);
        Assert.False(finished.Task.Result.Success);
    }
}
