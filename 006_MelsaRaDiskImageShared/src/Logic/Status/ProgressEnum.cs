namespace MelsaRa.DiskImage.Shared.Logic.Status;

/// <summary>
/// What the program is busy with, as the status bar and the tray show it.
/// </summary>
public enum ProgressEnum
{
	ShowStats,
	CreateImage,
	ValidateImage,
	RestoreImage,
	CreateBackup,
	ValidateBackup,
	RestoreBackup,
	Clone,
	ImportBackup,
	DeleteBackup,
	DeleteReport,
	ReadingBackupSets,
	DoneOverview,
}
