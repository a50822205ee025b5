/*
 * Runs real file backups through DiskImageControl and checks that the set's retention policy,
 * invoked through the ApplyRetentionPolicy callback after each backup, deletes the oldest backups
 * beyond the limit but keeps one that an incremental backup depends on. Each test gets its own
 * folder holding a one-file source and serving as the set's only target. Backup runs one job to
 * completion and collects every deleted filename in deleted.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Logic;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.FileObjects;
using MelsaRa.DiskImage.Shared.Logic.Status;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;

namespace MelsaRa.DiskImage.Tests.Shared;

/// <summary>W2/W4: a set's retention policy applied after each backup, as the main window joins it to the job.</summary>
[Collection(nameof(PortableData))]
public class RetentionPolicyTests : IDisposable
{
    private readonly string folder;
    private readonly DiskImageControl control = new();
    private readonly DiskImageEAL engine = new(null, null);
    private readonly List<string> deleted = [];
    private readonly BackupSet backupSet;

    public RetentionPolicyTests(PortableData data)
    {
        // A fresh GUID folder per instance keeps backups of different tests apart, since xUnit
        // builds one instance per test.
        folder = Directory.CreateDirectory(Path.Combine(data.Folder, Guid.NewGuid().ToString("N"))).FullName;
        string source = Directory.CreateDirectory(Path.Combine(folder, "src")).FullName;
        File.WriteAllText(Path.Combine(source, "a.txt"), "hello");
        backupSet = new BackupSet { Description = "Kept", BackupScope = BackupScope.Files, SelectedFoldersAndFiles = [new SelectedFileObject(source)] };
        backupSet.BackupSettings.RetentionPolicy.Enabled = true;
        backupSet.BackupSettings.TargetFolders.AddPath(folder);
    }

    /// <summary>
    /// ResetAllCallbacks is static, so callbacks left on DiskImageEAL by one test are cleared
    /// before the next.
    /// </summary>
    public void Dispose() => DiskImageEAL.ResetAllCallbacks();

    private BackupFile Backup(string name)
    {
        var backupFile = backupSet.CreateNewBackupFile();
        backupFile.Filename = Path.Combine(folder, name);
        var finished = new TaskCompletionSource<TaskResult>();
        // The job runs asynchronously: the retention callback records what ApplyRetentionPolicy
        // returns, and FinishProcess completes the task waited on below.
        control.StartBackup(new DiskImageControlParameters
        {
            DiskImageEAL = engine,
            ApplyRetentionPolicy = (result, set) => deleted.AddRange(set.ApplyRetentionPolicy(result)),
            FinishProcess = finished.SetResult,
        }, backupSet, backupFile, false);
        // Wait returns false after 30 seconds, failing the test instead of hanging on a job that
        // never finishes.
        Assert.True(finished.Task.Wait(TimeSpan.FromSeconds(30)));
        Assert.True(finished.Task.Result.Success);
        return backupFile;
    }

    [Fact]
    public void OnlyTheNewestBackupsAreKept()
    {
        backupSet.BackupSettings.BackupStrategy = BackupStrategy.Full;
        backupSet.BackupSettings.RetentionPolicy.MaxBackupsToRetain = 2;
        var first = Backup("1.obk");
        Backup("2.obk");
        Assert.Empty(deleted);

        Backup("3.obk");

        // With a limit of 2, the third backup leaves 2.obk and 3.obk, so only 1.obk goes.
        Assert.Equal([first.Filename], deleted);
        Assert.False(File.Exists(first.Filename));
        Assert.Equal(BackupFile.DeletionReasonType.RetentionPolicy, first.DeletionReason);
        Assert.Equal(2, backupSet.BackupFiles.CountOfExistingBackups);
    }

    [Fact]
    public void ABackupAKeptOneBuildsOnStays()
    {
        backupSet.BackupSettings.BackupStrategy = BackupStrategy.Incremental;
        backupSet.BackupSettings.RetentionPolicy.MaxBackupsToRetain = 1;
        var full = Backup("full.obk");
        var incremental = Backup("incr.obk");

        Assert.True(incremental.IsIncremental);
        Assert.Empty(deleted);
        // Though the limit is 1, the full backup stays because the kept incremental one builds on
        // it.
        Assert.True(File.Exists(full.Filename));
    }
}
