/*
 * Classifies a target file path into one PathCheckResult. It tests in order for an empty path, an
 * invalid drive, a missing file name, too little free space and a missing folder, and returns at
 * the first failure.
 */
using System;
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;
using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.Support;

namespace MelsaRa.DiskImage.Shared.Logic.Support;

public class PathValidator
{
	public static PathCheckResult CheckPath(string path, ulong? requiredFreeSpace = null)
	{
		try
		{
			var drive = new DriveInfoEx(path);

			if (string.IsNullOrWhiteSpace(drive.Path))
			{
				return PathCheckResult.EmptyPath;
			}

			if (!drive.IsValid)
			{
				return PathCheckResult.InvalidPath;
			}

			var fullPath = Path.GetFullPath(drive.Path);

			// A path ending in a separator, such as a folder path with a trailing backslash, has
			// an empty file name and stops here.
			if (string.IsNullOrWhiteSpace(Path.GetFileName(fullPath)))
			{
				return PathCheckResult.NoFilenameGiven;
			}

			// Free space is compared only when a size is passed.
			if (requiredFreeSpace != null && drive.AvailableFreeSpace < requiredFreeSpace)
			{
				return PathCheckResult.NotEnoughFreeSpace;
			}

			if (!Directory.Exists(Path.GetDirectoryName(fullPath)))
			{
				// PathDoesNotExist is returned only when the missing folder could be created.
				if (FileOps.CanDirectoryBeCreated(fullPath) == true)
				{
					return PathCheckResult.PathDoesNotExist;
				}
				return PathCheckResult.InvalidPath;
			}

			return PathCheckResult.Okay;
		}
		catch (Exception e) when (e is ArgumentException or ArgumentNullException or PathTooLongException or NotSupportedException or UnauthorizedAccessException or IOException)
		{
			Internals.Log?.Debug("PathValidator: Invalid path detected (type=" + e.GetType().Name + "): " + e.Message);
			return PathCheckResult.InvalidPath;
		}
	}
}
