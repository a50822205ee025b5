using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Tests.Shared;
using MelsaRa.Shared.Lib.Base.Settings;

namespace MelsaRa.DiskImage.Tests.WinApp;

/// <summary>
/// W14 /CLEANUP: App (a WPF Application, which can't load here) deletes every backup.cfg under
/// GetAppDataFolder(BackupConfig); this checks, through the 006 code it calls, that these are the
/// saved sets and that the settings and reports stay.
/// </summary>
[Collection(nameof(PortableData))]
public class CleanupTests
{
    [Fact]
    public void DeletingTheBackupConfigurationsRemovesTheSetsButKeepsSettingsAndReports()
    {
        var backupSet = new BackupSet { Description = "To be cleaned up" };
        SharedConfig.GlobalSettings.AddBackupSet(backupSet);
        SharedConfig.UserSettings.Language = "it";
        SharedConfig.UserSettings.Save(false);
        string report = Path.Combine(backupSet.BackupSetFolder, SharedGlobals.GetReportFileName());
        File.WriteAllText(report, "# Summary");

        string[] found = Directory.GetFiles(SharedConfig.GetAppDataFolder(CommonSettings.SettingsTypeEnum.BackupConfig),
            SharedGlobals.BackupSetFilename, SearchOption.AllDirectories);
        Assert.Contains(Path.Combine(backupSet.BackupSetFolder, SharedGlobals.BackupSetFilename), found);
        foreach (string file in found)
        {
            File.Delete(file);
        }

        Assert.True(SharedConfig.Load(false));
        Assert.Empty(SharedConfig.GlobalSettings.BackupSets);
        Assert.Equal("it", SharedConfig.UserSettings.Language);
        Assert.True(File.Exists(report));
    }
}
