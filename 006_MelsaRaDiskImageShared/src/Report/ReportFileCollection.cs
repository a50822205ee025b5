using MelsaRa.Shared.Lib.Base.FileEx;
using Logging = MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskImage.Shared.Report
{
    /// <summary>
    /// A collection of ReportFiles
    /// </summary>
    [Serializable]
    public class ReportFileCollection : List<ReportFile>
    {
        /// <summary>
        /// Empty constructor for deserialization purpose
        /// </summary>
        public ReportFileCollection() 
        { 
        }

        /// <summary>
        /// Constructor that takes a collection of filenames
        /// </summary>
        /// <param name="filenames"></param>
        public ReportFileCollection(IEnumerable<string> filenames) 
        {
            if (filenames != null)
            {
                foreach (var filename in filenames)
                    Add(new ReportFile(filename));
            }
        }

        /// <summary>
        /// Deletes all files from the collection
        /// </summary>
        public bool Delete()
        {
            // Every report file is deleted, then the first entry's folder if that leaves it empty.
            if (this.Count > 0)
            {
                var filename = this[0].Filename;
                if (this.All(p => p.Delete()))
                {
                    if (filename != null)
                        FileOps.DeleteEmptyFolder(FileOps.GetDirectoryName(filename));
                    this.Clear();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Loads all report files in the specified folder and its subfolders into the collection.
        /// </summary>
        public int LoadReports(string path)
        {
            try
            {
                if (path != null)
                {
                    Logging.Internals.Log?.Info("Loading report files from " + path);

                    // Get all report files from the folder (including all subfolders)
                    string[] files = Directory.GetFiles(path, "*.txt", SearchOption.AllDirectories);
                    foreach (string filename in files)
                    {
                        var file = new ReportFile(filename);
                        Add(file);
                    }
                }
            }
            catch (DirectoryNotFoundException e)
            {
                Logging.Internals.Log?.Error(path + " not found - no reports loaded. Exception: " + e.Message);
                this.Clear();
            }
            catch (UnauthorizedAccessException e)
            {
                Logging.Internals.Log?.Error("Access denied to " + path + " - no reports loaded. Exception: " + e.Message);
                this.Clear();
            }
            catch (Exception e)
            {
                Logging.Internals.Log?.Error($"Unexpected error loading reports from {path}: {e}");
                throw; // rethrow since it's not recoverable
            }

            return Count;
        }

        /// <summary>
        /// Combines two report collections (merges one into the first one).
        /// Identical file items are discarded.
        /// </summary>
        /// <param name="reportFiles">The other ReportFileCollection to merge into this one.</param>
        public void Merge(ReportFileCollection reportFiles)
        { 
            foreach (var reportFile in reportFiles)
            {
                // Duplicates are found by path, ignoring case, and the first entry kept wins;
                // duplicates already inside the incoming collection are also dropped.
                if (!this.Any(p => string.Equals(p.Filename, reportFile.Filename, StringComparison.InvariantCultureIgnoreCase)))
                    Add(reportFile);
            }
        }

        /// <summary>
        /// Number of valid report files (filename != null, File.Exists(filename) == true)
        /// </summary>
        public int CountValidReports => this.Count(p => p.IsValid);
    }
}
