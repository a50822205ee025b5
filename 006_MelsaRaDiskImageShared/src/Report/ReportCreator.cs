/*
 * Builds a plain-text report for one backup-set operation and writes it into that set's folder.
 * SaveReport drives the flow: it writes a "# " Summary heading, the aligned summary block from
 * CreateReport, a "# " Log heading with one line per collected report item, and a closing notice.
 * CreateReport looks up the backup set in the global settings and picks the label/value rows that
 * apply to the operation kind. It hands them to CreateText, which pads labels to a common width
 * and collapses separators. Progress status, duration, task result and report items are inherited
 * members read at save time, so the report reflects whatever was set on them before the call.
 */
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.Shared.Lib.Base.Config;
using MelsaRa.Shared.Lib.Base.FileEx;
using System.Linq;

namespace MelsaRa.DiskImage.Shared.Report
{
    using Report = global::MelsaRa.DiskImage.Resources.Properties.Report;
    using Resources = global::MelsaRa.DiskImage.Resources.Properties.Resources;

    public class ReportCreator : ReportBase
    {
        /// <summary>
        /// Set as soon as the path is built and before the file is opened, so it holds the target
        /// path even when writing later fails.
        /// </summary>
        public string Filename { get; private set; }  // Full path to report file

        /// <summary>
        /// Constructor for ReportCreator
        /// </summary>
        /// <param name="backupSetID"></param>
        public ReportCreator(Guid backupSetID) : base(backupSetID) { }

        /// <summary>
        /// Save report to a report file in the backup set folder.
        /// </summary>
        /// <param name="operation">Backup, Restore, ...</param>
        /// <param name="backupFilename"></param>
        /// <returns></returns>
        public bool SaveReport(Operation operation, string backupFilename)
        {
            // Any failure, whether creating the folder, opening the file or writing to it, is
            // swallowed and reported only as a false result.
            try
            {
                var folder = BackupSet.GetBackupSetFolder(BackupSetID);
                FileOps.CreateDirectory(folder);
                Filename = System.IO.Path.Combine(folder, SharedGlobals.GetReportFileName());

                // FileMode.Create replaces an existing report of the same name instead of
                // appending to it.
                using (var file = new FileStream(Filename, FileMode.Create))
                {
                    using (var writer = new StreamWriter(file))
                    {
                        // Summary
                        writer.WriteLine(CreateHeading(Report.Report_Heading_Summary));
                        // Null when the backup set is no longer in the global settings; the
                        // Summary heading is then written with no body beneath it.
                        var summary = CreateReport(operation, BackupSetID, backupFilename);
                        if (summary != null)
                            writer.WriteLine(summary);

                        // Log
                        writer.WriteLine(CreateHeading(Report.Report_Heading_Log));
                        // Each item renders as a timestamp, a type tag and its text, in the order
                        // the items were collected.
                        foreach (var m in ReportItems)
                        {
                            writer.WriteLine(m.ToString());
                        }

                        writer.WriteLine(CopyrightNotice);
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Create a heading for a report
        /// </summary>
        /// <param name="heading">Caption to display</param>
        /// <returns></returns>
        private string CreateHeading(string heading)
        {
            // The "# " prefix is the marker ReportFile.Read looks for when rendering headings; the
            // trailing "\n" plus WriteLine's own newline leave a blank line under each heading.
            return $"# {heading}\n";
        }

        /// <summary>
        /// Create a report text
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="backupSetID"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        private string? CreateReport(Operation operation, Guid backupSetID, string filename)
        {
            // A missing backup-set list and an unknown ID both give null, so SaveReport writes no
            // summary body.
            var backupSet = SharedConfig.GlobalSettings.BackupSets?.FindByID(backupSetID);
            if (backupSet == null)
                return null;

            // Get MostRecentBackupFile
            var mostRecentBackupFile = backupSet.BackupFiles?.MostRecentBackupFile;

            // Determine the size of the just created backup file
            ulong? fileSize = null;
            // The size is optional: a missing file or any I/O error leaves fileSize null, which
            // hides the size row instead of failing the report.
            try
            {
                if (File.Exists(filename))
                {
                    var fi = new FileInfo(filename);
                    fileSize = (ulong)fi.Length;
                }
            }
            catch { }

            // Converts the last recorded phase into the text shown in the Result row, taking the
            // operation kind into account.
            var phaseStatus = Phase.MapStatus(ProgressStatus?.Phase, operation);

            // Rows print in this order, and the leading boolean of each entry is the condition
            // under which it shows, so one list serves backup, restore and clone. Single-argument
            // entries are separators. For example, an incremental backup with a base file shows
            // the target path as the new backup file plus a base-file row, while the source row
            // appears only for restores. The final separator exists only when an error information
            // or error code row is shown.
            var reportColumns = new List<ReportColumn> {
                new(true, Resources.SummaryBackupControl_Description, backupSet.Description),
                new(true, Report.Report_InitiationSource, MapInitiationSource(InitiationSource)),
                new(!operation.IsCloneDisk, Report.Report_TargetPath, operation.IsBackup ? filename : TargetFolder),
                new(operation.IsBackup && mostRecentBackupFile?.IsIncremental == true && mostRecentBackupFile.BaseFilename != null, Report.Report_BaseFilename, mostRecentBackupFile?.BaseFilename),
                new(operation.IsRestore, Resources.BackupAndRestoreProgressControl_Source, mostRecentBackupFile?.Filename),
                new(true), // Separator
                new(operation.IsBackup, Resources.BackupAndRestoreProgressControl_BackupStrategy, BackupSetViewModel.GetBackupStrategyDisplayText(backupSet.BackupSettings.BackupStrategy, mostRecentBackupFile?.IsIncremental ?? false)),
                new(operation.IsBackup && (backupSet?.HasRetentionPolicy ?? false), Report.Report_RetentionPolicy, BackupSetViewModel.GetRetentionPolicyText(backupSet?.BackupSettings.RetentionPolicy)),
                new(operation.IsImageBackup, Resources.ImageType_Label, BackupSetViewModel.GetImageTypeText(backupSet)),
                new(operation.IsBackup && mostRecentBackupFile?.IsVirtualDisk != true, Resources.ManageOneBackupControl_Compression, BackupSetViewModel.GetCompressionTypeText(mostRecentBackupFile?.Compression)),
                new(operation.IsImageBackup, Resources.ImageFormat_Label, BackupSetViewModel.GetImageFormatText(backupSet?.BackupSettings?.ImageFormat)),
                new(operation.IsBackup || operation.IsCloneDisk, Resources.Validation_Label, (backupSet?.BackupSettings?.ValidateBackups == true) ? Resources.Yes : Resources.No),
                new(operation.IsBackup && mostRecentBackupFile?.IsVirtualDisk != true, Resources.ManageOneBackupControl_Encryption, mostRecentBackupFile?.IsEncrypted == true ? Resources.Yes : Resources.No),
                new(true), // Separator
                new(operation.IsBackup, BackupSetViewModel.MapBackupSourceLabel(backupSet), BackupSetViewModel.MapBackupSourceText(backupSet)),
                new(true), // Separator
                new(true, Report.Report_Result, phaseStatus),
                new(true, Resources.ProgressControl_Duration, Duration.ToString(@"hh\:mm\:ss")),
                new(true), // Separator
                new(operation.IsBackup, Report.Report_ExcludedElements, string.Join(Environment.NewLine, backupSet?.BackupSettings?.ExcludedFileObjects.AsStringList ?? new List<string>())),
                new(true), // Separator
                new(operation.IsFileRestore && (ProgressStatus as StatusFileRestore)?.FilesRestored != null, Resources.ProgressControl_FilesRestored, (ProgressStatus as StatusFileRestore)?.FilesRestored),
                new(operation.IsImageRestore && (ProgressStatus as StatusImageRestore)?.ThroughputReadingInBytesPerSecond > 0, Resources.ProgressControl_ThroughputReadingInBytesPerSecond, ConvertBytesDual((ProgressStatus as StatusImageRestore)?.ThroughputReadingInBytesPerSecond)),
                new(operation.IsImageBackup && (ProgressStatus as StatusImageBackup)?.ThroughputWritingInBytesPerSecond > 0, Resources.ProgressControl_ThroughputWritingInBytesPerSecond, ConvertBytesDual((ProgressStatus as StatusImageBackup)?.ThroughputWritingInBytesPerSecond)),
                new(fileSize != null, Resources.ProgressControl_SizeOfBackup, ConvertBytesDual(fileSize)),
                new(true), // Separator
                new(TaskResult?.HasErrorInformation ?? false, Resources.ProgressControl_ErrorInformation, TaskResult?.ErrorInformation),
                new(TaskResult?.HasErrorCode ?? false, Resources.ProgressControl_ErrorCode, TaskResult?.ErrorCode),
                new(TaskResult?.HasErrorInformation == true || TaskResult?.HasErrorCode == true) // Separator
            };
            
            // The column list is turned into the finished summary text here; the lookups above
            // only decide which rows are included.
            return CreateText(reportColumns);
        }

        /// <summary>
        /// Create a complete report out of a list of report columns
        /// </summary>
        /// <param name="reportColumns"></param>
        /// <returns></returns>
        private string CreateText(List<ReportColumn> reportColumns) 
        {
            // Determine maximum label length
            int labelLength = 0;
            // First pass: the widest label among visible non-separator rows sets the column width.
            // With labels of 6 and 11 characters the width is 11, and the 6-character label is
            // later given 5 characters of padding.
            foreach(var rc in reportColumns.Where(p => p.IsVisible))
            {
                if (rc.IsSeparator)
                    continue;

                if (rc.Label.Length > labelLength)
                    labelLength = rc.Label.Length;
            }

            string report = string.Empty;

            // Create Report
            bool prevIsSep = false;
            foreach(var rc in reportColumns.Where(p => p.IsVisible))
            {
                // A separator adds only a newline once some text exists; combined with the newline
                // the next row puts before itself, this yields one blank line. prevIsSep collapses
                // a run of separators into a single blank line.
                if (rc.IsSeparator && report.Length > 0)
                {
                    if (!prevIsSep)
                    {
                        report += Environment.NewLine;
                        prevIsSep = true;
                    }
                }
                else
                {
                    // The padding count makes every value start in the same column. Rows whose
                    // text comes back empty are skipped and do not reset prevIsSep, so separators
                    // on either side of them still collapse.
                    var clipboardText = rc.GetClipboardText(labelLength - rc.Label.Length);
                    if (!string.IsNullOrEmpty(clipboardText))
                    {
                        if (report.Length > 0)
                            report += Environment.NewLine;

                        report += clipboardText;
                        prevIsSep = false;                        
                    }                    
                }
            }

            return report;
        }

        /// <summary>
        /// Notice for separate txt file
        /// </summary>
        private static string CopyrightNotice => Environment.NewLine + Environment.NewLine +
                                                 string.Format(global::MelsaRa.DiskImage.Resources.Properties.Report.Clipboard_Notice, DateTime.Now.ToString(), Product.VersionString);

        /// <summary>
        /// Mapping initiation source to human readable text
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string MapInitiationSource(InitiationSource source) => source switch
        {
            InitiationSource.Manual => global::MelsaRa.DiskImage.Resources.Properties.Report.InitiationSource_Manual,
            InitiationSource.ScheduledTask => global::MelsaRa.DiskImage.Resources.Properties.Report.InitiationSource_ScheduledTask,
            InitiationSource.HotplugEvent => global::MelsaRa.DiskImage.Resources.Properties.Report.InitiationSource_HotplugEvent,

            _ => global::MelsaRa.DiskImage.Resources.Properties.Report.InitiationSource_Manual,
        };
    }
}
