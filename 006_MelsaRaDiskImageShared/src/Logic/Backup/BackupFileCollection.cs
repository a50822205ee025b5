using MelsaRa.Shared.Lib.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace MelsaRa.DiskImage.Shared.Logic.Backup
{
    /// <summary>
    /// Derives from List so the serializer writes the entries as a plain list.
    /// </summary>
    [Serializable]
    public class BackupFileCollection : List<BackupFile>
    {
        public BackupFile MostRecentBackupFile
        {
            get
            {
                // An entry counts as live only if its file exists and no deletion reason is set;
                // the other lookups below use the same filter.
                var res = this.Where(p => p.FileExists && p.DeletionReason == BackupFile.DeletionReasonType.None).OrderByDescending(p => p.FileCreatedTime).FirstOrDefault();
                return (res == default) ? null : res;
            }
        }

        public BackupFile MostRecentFullBackupFile
        {
            get
            {
                var res = this.Where(p => p.FileExists && p.DeletionReason == BackupFile.DeletionReasonType.None && !p.IsIncremental).OrderByDescending(p => p.FileCreatedTime).FirstOrDefault();
                return (res == default) ? null : res;
            }
        }

        public BackupFile LeastRecentBackupFile
        {
            get
            {
                var res = this.Where(p => p.FileExists && p.DeletionReason == BackupFile.DeletionReasonType.None).OrderBy(p => p.FileCreatedTime).FirstOrDefault();
                return (res == default) ? null : res;
            }
        }

        public BackupFile LeastRecentIncrementalBackupFile
        {
            get
            {
                var res = this.Where(p => p.FileExists && p.DeletionReason == BackupFile.DeletionReasonType.None && p.IsIncremental).OrderBy(p => p.FileCreatedTime).FirstOrDefault();
                return (res == default) ? null : res;
            }
        }

        /// <summary>
        /// Yields null when there is no live image, since Path.GetDirectoryName passes null
        /// through.
        /// </summary>
        public string LastBackupFolder => Path.GetDirectoryName(MostRecentBackupFile?.Filename);

        public bool HasValidBackupFiles => this.Any(p => p.FileExists && p.DeletionReason == BackupFile.DeletionReasonType.None);

        /// <summary>
        /// Sum the size of ALL backups (but not the ones planned to be deleted because of retention policies!)
        /// </summary>
        public ulong SizeOfBackups
        {
            get
            {
                ulong size = 0;
                // Missing files are still summed here, unlike the count below; only entries marked
                // for deletion are left out. The ulong sum wraps silently on overflow.
                foreach (BackupFile p in this)
                {
                    if (p.DeletionReason == BackupFile.DeletionReasonType.None)
                    {
                        size += p.Size;
                    }
                }

                return size;
            }
        }

        /// <summary>
        /// Number of existing backup files
        /// </summary>
        public long CountOfExistingBackups
        {
            get
            {
                long count = 0;
                foreach (BackupFile p in this)
                {
                    if (p.DeletionReason == BackupFile.DeletionReasonType.None && p.FileExists)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public DateTime? LastBackupDate
        {
            get
            {
                DateTime? lastBackupDate;

                // start with undefined value:
                lastBackupDate = null;

                foreach (BackupFile p in this)
                {
                    // if we have a backup date, prefer this over file creation time
                    DateTime? effectiveDate = p.BackupCreationTime;
                    // An image counts with the later of its two timestamps, so a backup date
                    // earlier than the file's creation time is replaced by the creation time.
                    if (p.FileCreatedTime != null)
                    {
                        // if backup special date undefined, or if it is older than file creation time, use file creation timestamp
                        if (effectiveDate == null || ((DateTime)p.FileCreatedTime > effectiveDate))
                        {
                            effectiveDate = p.FileCreatedTime;
                        }
                    }

                    // if we have found a date (obviously only when looking at the first backup file in the loop!), or if we have a more recent date - remember as "last":
                    if (effectiveDate != null)
                    {
                        // Unlike the other members, this looks at every entry, including missing
                        // files and those marked for deletion.
                        if (lastBackupDate == null || ((DateTime)effectiveDate > lastBackupDate))
                        {
                            lastBackupDate = effectiveDate;
                        }
                    }
                }
                return lastBackupDate;
            }
        }

        public BackupFile FindFile(string filename)
        {
            try
            {
                // First throws when nothing matches; the catch turns that into null. The match is
                // case-insensitive under the current culture, so path spelling case does not
                // matter.
                return this.First(p => string.Equals(filename, p.Filename, StringComparison.CurrentCultureIgnoreCase));
            }
            catch
            {
                return null;
            }
        }

        public BackupFile FindFileNameOnly(string filename)
        {
            try
            {
                // Compares only the name part, so with the same name in two folders the first
                // entry in list order wins.
                return this.First(p => string.Equals(filename, Path.GetFileName(p.Filename), StringComparison.CurrentCultureIgnoreCase));
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Get the base image filename given the backup scope and the (existing) backup files found in the directory.
        /// The base image file can be a incremental (or a merged full or differential) image file.
        /// </summary>
        public string GetBaseFilename(BackupStrategy backupScopeEnum)
        {
            if (backupScopeEnum == BackupStrategy.Incremental)
            {
                // An incremental builds on the newest live image of either kind, while a
                // differential builds only on the newest full one; a null result means there is no
                // base and a full image is needed.
                var res = MostRecentBackupFile;
                if (res != null) return res.Filename;
            }
            else if (backupScopeEnum == BackupStrategy.Differential)
            {
                var res = MostRecentFullBackupFile;
                if (res != null) return res.Filename;
            }
            return null;
        }


        public int CountOfIncrementalImagesSinceLastFullBackup
        {
            get
            {
                // count how many existing incremental backup images are in the directory 
                // (will be used when auto-calculating base file naming)
                var incrementalCount = 0;
                // Ordered newest first, so the loop counts incremental images back until it meets
                // the most recent live full image; missing or deleted files are skipped without
                // stopping the count.
                var orderedList = this.OrderByDescending(p => p.FileCreatedTime);
                foreach (var fileItem in orderedList)
                {
                    if (fileItem.FileExists && fileItem.DeletionReason == BackupFile.DeletionReasonType.None)
                    {
                        if (fileItem.IsIncremental)
                        {
                            incrementalCount++;
                        }
                        else
                        { // this was a full, exit the loop
                            // Older files lie beyond the last full image and belong to an earlier
                            // chain, so they must not be counted.
                            break;
                        }
                    }
                }
                return incrementalCount;
            }
        }

        
    }

}
