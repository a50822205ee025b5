namespace MelsaRa.DiskImage.Shared.Logic.Status;

/// <summary>
/// The state of a backup file or report; Failed is the same as Error.
/// </summary>
public enum StatusEnum
{
	None,
	OK,
	Warning,
	Error,
	Failed = Error,
}
