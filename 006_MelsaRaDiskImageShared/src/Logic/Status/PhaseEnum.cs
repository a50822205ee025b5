namespace MelsaRa.DiskImage.Shared.Logic.Status;

/// <summary>
/// The phases of an operation as the engine reports them; each has its text Report.Phase_{name}.
/// </summary>
public enum PhaseEnum
{
	Start,
	InitializeStorageDisks,
	InitializeOpticalDisks,
	InitializeFloppyDisks,
	InitializeStorageVolumes,
	ProcessUsedSectors,
	ProcessForensicSectors,
	CloneProcessUsedSectors,
	ReadSectors,
	ScanForNamedFilesAndFolders,
	ScanForExcludedFilesAndFolders,
	ScanForFileRecordEntries,
	CreateBackup,
	InitializeBackupFile,
	BackupCurrentFile,
	ReadDataFromBackup,
	RestoreCurrentFile,
	StartImageRestore,
	ProcessImageRestore,
	ValidateBackupFile,
	ValidateImagefile,
	DeleteBackup,
	Finished,
	FinishedWithErrors,
	Cancelled,
}
