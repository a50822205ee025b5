/*
 * Checks the comparisons the settings dialog relies on. Target folder lists compare paths without
 * regard to case but with regard to order, reordering through the view model changes that order,
 * and a changed compression makes settings differ.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Info;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.Shared.Lib.Base.Settings;

namespace MelsaRa.DiskImage.Tests.Shared;

/// <summary>W12: the settings dialog saves only changed settings, and the target folders in the order the user set.</summary>
public class SettingsChangeTests
{
    [Fact]
    public void ChangedBackupSettingsAndTargetFolderOrderAreSeen()
    {
        var original = new BackupSettings();
        original.TargetFolders.AddPath(@"D:\Backups");
        original.TargetFolders.AddPath(@"E:\Backups");
        var edited = new BackupSettings();
        edited.TargetFolders.AddPath(@"d:\backups");
        edited.TargetFolders.AddPath(@"E:\Backups");
        // Only the case of the first path differs, and IsIdentical still counts the lists equal.
        Assert.True(edited.TargetFolders.IsIdentical(original.TargetFolders));

        var list = new TargetPathCollectionViewModel(edited.TargetFolders);
        list.MoveDown(0);
        var reordered = new TargetPathCollection();
        // MoveDown(0) swaps the first two entries, and sorting by Index rebuilds the list in its
        // moved order.
        reordered.AddRange(list.OrderBy(p => p.Index).Select(p => p.TargetPath));

        Assert.Equal([@"E:\Backups", @"d:\backups"], reordered.Select(p => p.Path));
        Assert.False(reordered.IsIdentical(original.TargetFolders));
        var unchanged = new BackupSettings();
        Assert.True(unchanged.IsIdentical(new BackupSettings()));
        unchanged.Compression = DiskImageEAL.CompressionTypes.CompressNone;
        // The default compression is therefore not CompressNone.
        Assert.False(unchanged.IsIdentical(new BackupSettings()));
    }
}
