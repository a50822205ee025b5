namespace MelsaRa.DiskImage.Shared.Logic.Support;

/// <summary>
/// The outcome of PathValidator.CheckPath. Two naming generations are in use; aliases share values.
/// </summary>
public enum PathCheckResult
{
	Okay = 0, PathExistsAndHasWritePermission = 0,
	PathDoesNotExist = 1, PathDoesNotExistButWillBeCreated = 1,
	NotEnoughFreeSpace = 2, NotEnoughDiskSpace = 2,
	NoFilenameGiven = 3, InvalidFilename = 3,
	InvalidPath,
	EmptyPath,
	PathExistsButNoDirectory,
	PathExistsButNoWritePermission,
}
