/*
 * Calls PathValidator.CheckPath on paths in a temporary folder to reach each result: an existing
 * folder, a folder it can create, one blocked by a file, and a size no disk offers.
 */
using MelsaRa.DiskImage.Shared.Logic.Support;

namespace MelsaRa.DiskImage.Tests.Shared;

/// <summary>W2: the target file check of the backup wizard.</summary>
public class PathValidatorTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("pv-").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    [Fact]
    public void FileInExistingFolderIsOkay() =>
        Assert.Equal(PathCheckResult.Okay, PathValidator.CheckPath(Path.Combine(folder, "backup.omg")));

    [Fact]
    public void MissingFolderThatCanBeMadeIsReported() =>
        Assert.Equal(PathCheckResult.PathDoesNotExistButWillBeCreated, PathValidator.CheckPath(Path.Combine(folder, "new", "backup.omg")));

    [Fact]
    public void FolderThatCannotBeMadeIsNotOkay()
    {
        var file = Path.Combine(folder, "file.txt");
        File.WriteAllText(file, "x");

        // A regular file sits where a folder would have to be created, so the path can never be
        // made.
        Assert.Equal(PathCheckResult.InvalidPath, PathValidator.CheckPath(Path.Combine(file, "sub", "backup.omg")));
    }

    [Fact]
    public void NotEnoughSpaceIsReported() =>
        Assert.Equal(PathCheckResult.NotEnoughDiskSpace, PathValidator.CheckPath(Path.Combine(folder, "backup.omg"), ulong.MaxValue));
}
