/*
 * Registers a set in the settings, builds a StatusFileBackup for it and finishes it with a
 * TaskResult. It then saves the report and either reads the file back or deletes it through the
 * set's Reports. SaveReport must come after Finish, since the report holds the finished status.
 * The shared PortableData collection keeps the settings these sets are added to.
 */
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.Shared.Report;

namespace MelsaRa.DiskImage.Tests.Shared;

/// <summary>W10: a backup's report written into its set's folder, read for display and deleted.</summary>
[Collection(nameof(PortableData))]
public class ReportTests
{
    private static BackupSet NewSet(string description)
    {
        var backupSet = new BackupSet { Description = description, BackupScope = BackupScope.Files };
        // The set must be known to GlobalSettings for its reports to be found through it.
        SharedConfig.GlobalSettings.AddBackupSet(backupSet);
        return backupSet;
    }

    [Fact]
    public void ReportIsWrittenAndReadBack()
    {
        var backupSet = NewSet("Photos");
        var status = new StatusFileBackup(backupSet.ID, 0);
        // Result 0 counts as success and gives "Finished". The failing test's Result 5 gives
        // "Finished with errors".
        status.Finish(new TaskResult { Result = 0 });

        Assert.True(status.SaveReport(new Operation(Operation.OperationEnum.FileBackup), "photos.obk"));

        var text = new ReportFile(status.ReportFile).Read()!;
        Assert.Contains("Summary" + Environment.NewLine + "-------", text);
        Assert.Contains("Photos", text);
        Assert.Contains("File backup: Finished", text);
        Assert.Contains("[Info] Start File backup", text);
        Assert.Single(backupSet.Reports);
    }

    [Fact]
    public void FailedJobIsReportedWithItsError()
    {
        var backupSet = NewSet("Failing");
        var status = new StatusFileBackup(backupSet.ID, 0);
        status.Finish(new TaskResult { Result = 5, ErrorInformation = "disk gone" });
        status.SaveReport(new Operation(Operation.OperationEnum.FileBackup), "x.obk");

        var text = new ReportFile(status.ReportFile).Read()!;
        Assert.Contains("File backup: Finished with errors", text);
        // The error information is appended to the error line after the status words: "Finished
        // with errors disk gone".
        Assert.Contains("[Error] Finished with errors disk gone", text);
    }

    [Fact]
    public void DeletingTheReportsDeletesTheirFiles()
    {
        var backupSet = NewSet("Old reports");
        var status = new StatusFileBackup(backupSet.ID, 0);
        status.Finish(new TaskResult());
        status.SaveReport(new Operation(Operation.OperationEnum.FileBackup), "x.obk");
        // Reports is read once. Delete on that object removes the files, and a fresh read of
        // Reports must then be empty.
        var reports = backupSet.Reports;

        Assert.True(reports.Delete());

        Assert.False(File.Exists(status.ReportFile));
        Assert.Empty(backupSet.Reports);
    }
}
