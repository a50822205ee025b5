namespace MelsaRa.DiskImage.Shared.Logic.Support;

/// <summary>
/// A named group of file extensions (e.g. pictures) for filtering files.
/// </summary>
[Serializable]
public class FileGroup
{
	public Guid ID { get; set; } = Guid.NewGuid();
	public List<string> FileExtensions { get; set; } = new List<string>();

	/// <summary>
	/// <paramref name="fileExtension"/> with or without the dot, any case.
	/// </summary>
	public bool IsFileExtensionMatching(string fileExtension) =>
		FileExtensions.Any(p => string.Equals(p, fileExtension?.TrimStart('.'), StringComparison.OrdinalIgnoreCase));
}
