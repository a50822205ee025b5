/*
 * Represents one saved report file by its path and lets callers read it for display, check that it
 * still exists, or delete it. CreationTime and IsValid query the disk on every access, so they
 * change when the file is removed outside this object. Read turns the "# " headings written by
 * ReportCreator into either a dashed underline or bold tags. The parameterless constructor and the
 * XmlIgnore on Status let XmlSerializer store the path and initiation source but not the status.
 */
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.Shared.Lib.Base.FileEx;
using Logging = MelsaRa.Shared.Lib.Base.Logging;
using System.Xml.Serialization;

namespace MelsaRa.DiskImage.Shared.Report
{
    public class ReportFile
    {
        public string Filename { get; set; }            // Full path to report file
        public InitiationSource InitiationSource { get; set; }

        /// <summary>
        /// Read from the file system on each access; null when no path is set or the file is gone.
        /// </summary>
        public DateTime? CreationTime
        {
            get 
                {
                    if (Filename != null && File.Exists(Filename))
                        return File.GetCreationTime(Filename);
                    else
                        return null; 
                }
        }

        /// <summary>
        /// Defaults to OK and is excluded from XML serialization, so a deserialized instance always
        /// starts at OK.
        /// </summary>
        [XmlIgnore]
        public Logic.Status.StatusEnum Status { get; set; } = Logic.Status.StatusEnum.OK;         // Most recent status (not serialized)

        /// <summary>
        /// Constructor for deserialization.
        /// </summary>
        public ReportFile()
        {
        }

        /// <summary>
        /// Constructor for ReportFile
        /// </summary>
        /// <param name="filename"></param>
        public ReportFile(string filename)
        {
            Filename = filename;
        }

        /// <summary>
        /// Constructor for ReportFile
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="initiationSource"></param>
        public ReportFile(string filename, InitiationSource initiationSource)
        {
            Filename = filename;
            InitiationSource = initiationSource;
        }

        /// <summary>
        /// Read a report for display purposes
        /// </summary>
        /// <param name="translateToDashes"></param>
        /// <returns></returns>
        public string Read(bool translateToDashes = true)
        {
            try
            {
                // Stays null when no path is set. Otherwise every line is rebuilt with
                // Environment.NewLine, so a file that ends in a newline gains one extra empty line
                // at the end.
                string result = null;
                if (Filename != null)
                {
                    // Load a report from file and translate headings (begin w # and end w \r\n) into spaces and underlining hyphens
                    var lines = File.ReadAllText(Filename).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
                    result = string.Empty;
                    foreach (var line in lines)
                    {
                        // For example, "# Summary" becomes "Summary" followed by a line of seven
                        // dashes, or "<b>Summary</b>" when translateToDashes is false.
                        if (line.StartsWith("# "))
                        {
                            if (translateToDashes)
                            {
                                result += line[2..] + Environment.NewLine;
                                result += new string('-', line[2..].Length) + Environment.NewLine;
                            }
                            else
                            {
                                result += "<b>" + line[2..] + "</b>" + Environment.NewLine;
                            }
                        }
                        else
                            result += line + Environment.NewLine;
                    }
                }

                return result;
            }
            catch
            { 
                // A missing or unreadable file yields null instead of an exception.
                return null; 
            }
        }

        /// <summary>
        /// Delete a report file.
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            if (Filename == null)
            {
                Logging.Internals.Log?.Error("Error deleting report file: Filename is null");
                return false;
            }

            // A file that is already gone counts as deleted, so repeated calls still return true.
            if (!File.Exists(Filename))
            {
                Logging.Internals.Log?.Info("Report file doesn't exist (already deleted): " + Filename);
                return true;
            }

            if (FileOps.Delete(Filename) == false)
            {
                Logging.Internals.Log?.Error("Error deleting report file: " + Filename);
                return false;
            }

            Logging.Internals.Log?.Info("Report file deleted: " + Filename);
            return true;
        }

        /// <summary>
        /// Verifies that this report file is valid
        /// </summary>
        public bool IsValid => Filename != null && File.Exists(Filename);

        /// <summary>
        /// Creates a deletion request.
        /// </summary>
        /// <returns></returns>
        public BackupSet.DeletionRequest CreateDeletionRequest()
        {
            // Requests removal of reports only; backups and any scheduled task are left untouched.
            return new BackupSet.DeletionRequest
            {
                DeleteBackups = false,
                DeleteReports = true,
                DeleteTask = false,
                HasScheduledTask = false,
            };
        }
    }
}
