/*
 * Round-trips the static SharedConfig through disk in portable mode. Each test changes global
 * settings, user settings or backup sets, saves, calls Load(false) to read everything back, and
 * checks the loaded values. The tests share the PortableData collection, so they run one at a time
 * against the same static configuration.
 */
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;

namespace MelsaRa.DiskImage.Tests.Shared;

/// <summary>W1/W10/W12: global and user settings and the backup sets, saved and loaded back.</summary>
[Collection(nameof(PortableData))]
public class SettingsTests(PortableData data)
{
    [Fact]
    public void SettingsAndBackupSetsAreSavedAndLoadedBack()
    {
        // Portable mode is required so the files land under the fixture's folder, as the path
        // check at the end confirms.
        Assert.True(SharedConfig.IsPortable);
        var backupSet = new BackupSet { Description = "Documents", BackupScope = BackupScope.Files };
        backupSet.BackupSettings.RetentionPolicy.Enabled = true;
        backupSet.BackupFiles.Add(new BackupFile { Filename = Path.Combine(data.Folder, "a.obk") });
        SharedConfig.GlobalSettings.LogEnabled = true;
        SharedConfig.GlobalSettings.AddBackupSet(backupSet);
        SharedConfig.UserSettings.Language = "de";
        SharedConfig.UserSettings.Save(false);

        Assert.True(SharedConfig.Load(false));

        Assert.True(SharedConfig.GlobalSettings.LogEnabled);
        Assert.Equal("de", SharedConfig.UserSettings.Language);
        var loaded = SharedConfig.GlobalSettings.BackupSets.FindByID(backupSet.ID)!;
        Assert.Equal("Documents", loaded.Description);
        Assert.True(loaded.HasRetentionPolicy);
        Assert.Equal(Path.Combine(data.Folder, "a.obk"), Assert.Single(loaded.BackupFiles).Filename);
        Assert.StartsWith(Path.Combine(data.Folder, "Data"), loaded.BackupSetFolder);
    }

    [Fact]
    public void RemovedBackupSetIsGoneAfterSaving()
    {
        var backupSet = new BackupSet { Description = "Old" };
        SharedConfig.GlobalSettings.AddBackupSet(backupSet);
        SharedConfig.GlobalSettings.BackupSets.Remove(backupSet);
        SharedConfig.GlobalSettings.Save(false);

        Assert.True(SharedConfig.Load(false));

        // Because the set was removed before saving, the reloaded configuration no longer knows
        // its ID.
        Assert.Null(SharedConfig.GlobalSettings.BackupSets.FindByID(backupSet.ID));
    }

    [Fact]
    public void ResetUserSettingsGivesDefaultsOnNextLoad()
    {
        SharedConfig.UserSettings.Language = "fr";
        SharedConfig.UserSettings.Save(false);
        // SaveAdvancedSettings is a static switch, turned on only for this save and off again so
        // later tests don't inherit it.
        GlobalSettings.SaveAdvancedSettings = true;
        SharedConfig.GlobalSettings.ResetUserSettings = true;
        SharedConfig.GlobalSettings.Save(false);
        GlobalSettings.SaveAdvancedSettings = false;

        Assert.True(SharedConfig.Load(false));

        // Load found the reset flag, so the saved language "fr" gives way to the empty default and
        // the flag itself is cleared.
        Assert.Equal(string.Empty, SharedConfig.UserSettings.Language);
        Assert.False(SharedConfig.GlobalSettings.ResetUserSettings);
    }
}
