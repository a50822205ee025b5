using System.IO;

namespace MelsaRa.DiskImage.Shared.Support
{
    /// <summary>
    /// Checks that a folder can take log files.
    /// </summary>
    public static class LogPathValidator
    {
        public class ValidationResult
        {
            public bool IsValid { get; set; }
            public string? ErrorMessage { get; set; }
            public string? ValidatedPath { get; set; }
        }

        /// <summary>
        /// Valid when the folder exists (or can be made) and a file can be written in it.
        /// </summary>
        public static ValidationResult Validate(string? path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return new ValidationResult { ErrorMessage = "The path is empty." };
            try
            {
                var folder = Path.GetFullPath(path);
                Directory.CreateDirectory(folder);
                var probe = Path.Combine(folder, Path.GetRandomFileName());
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                return new ValidationResult { IsValid = true, ValidatedPath = folder };
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
            {
                return new ValidationResult { ErrorMessage = ex.Message };
            }
        }
    }
}
