/*
 * Turns backup files into a flat list of DiskBackupDrive entries, one per volume whose file system
 * opens. GetAllDrives calls LoadOneBackup for each path and appends its results. LoadOneBackup
 * starts the image engine, fills in a missing password and opens the backup. It then walks the
 * backup's drives and hands each drive's volume list to ReadVolumeList, which builds the entries;
 * with no drives, it hands over the backup's own volume list. Failures are logged or swallowed and
 * show up only as fewer entries.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskStat.FileSystem.Security;
using MelsaRa.Shared.Lib.Base.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;

namespace MelsaRa.DiskStat.FileSystem
{
    public class DiskBackupDrives
    {
        /// <summary>
        /// Results keep the order of analysisFilePaths. The same password goes to every file, and a
        /// null one is resolved per file inside LoadOneBackup.
        /// </summary>
        public static List<DiskBackupDrive> GetAllDrives(List<string> analysisFilePaths, SecureString password = null)
        {
            List<DiskBackupDrive> allDriveList = new List<DiskBackupDrive>();

            try
            {
                Internals.Log?.Debug($"GetAllDrives");

                foreach (var diskBackupFileItem in analysisFilePaths)
                {
                    // This catch drops only the failing backup, so the remaining paths are still
                    // read.
                    try
                    {
                        var drivelist = LoadOneBackup( diskBackupFileItem, password);

                        if (drivelist != null && drivelist.Count > 0)
                        {
                            foreach (var drive in drivelist)
                            {
                                allDriveList.Add(drive);
                            }
                        }
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                Internals.Log?.Error($"GetAllDrives", ex);
            }

            return allDriveList;
        }

        /// <summary>
        /// Returns an empty list for a missing file or a null BackupInformation. An exception after
        /// some volumes were added returns the entries collected so far, because the catch falls
        /// through to the return.
        /// </summary>
        public static List<DiskBackupDrive> LoadOneBackup(string fullPath, SecureString password = null)
        {
            Internals.Log?.Debug($"Image file: {fullPath}");

            List<DiskBackupDrive> diskBackupDriveList = new List<DiskBackupDrive>();

            try
            {
                if (!System.IO.File.Exists(fullPath))
                {
                    Internals.Log?.Error($"LoadOneImage", new Exception($"File not found: {fullPath}"));
                    return diskBackupDriveList;
                }

                // DiskImageEngine.Start builds the engine on a separate thread and waits for it.
                // An init failure is rethrown here and ends in the catch below.
                DiskImageEngine.Start();

                // A file opened without a password uses the one stored for it when it was opened.
                password ??= DiskImagePasswordManager.Instance.GetPassword(fullPath);

                BackupInformation? backupInformation = BackupInformation.Create(fullPath);

                if (backupInformation == null)
                {
                    Internals.Log?.Error($"LoadOneImage", new Exception($"BackupInformation.Create failed"));
                    return diskBackupDriveList;
                }

                var backupParentList = backupInformation.GetBackupParentList();

                foreach (var backupsetName in backupParentList)
                { 
                }

                var driveList = backupInformation.GetBackupDriveList();
                ulong driveCount = driveList.GetDriveCount();

                DateTime? dateCreated = null;

                // The creation date is parsed once, with the current culture. An unparseable value
                // leaves dateCreated null, so no entry gets a DateCreated.
                if (DateTime.TryParse(backupInformation.GetBackupCreationDate(), out DateTime parseResult))
                {
                    dateCreated = parseResult;
                }

                // With no drives listed, volumes are read from the backup itself instead of from a
                // drive.
                if (driveCount > 0)
                {
                    for (uint i = 0; i < driveCount; i++)
                    {
                        var drive = driveList.Get(i);
                      
                        string model = drive.GetModel();

                        BackupDriveVolumeList backupDriveVolumeList = new BackupDriveVolumeList(drive);
                        ReadVolumeList(diskBackupDriveList, backupDriveVolumeList, fullPath, dateCreated, backupInformation, password);
                    }
                }
                else
                {
                    BackupDriveVolumeList backupDriveVolumeList = new BackupDriveVolumeList(backupInformation);
                    ReadVolumeList(diskBackupDriveList, backupDriveVolumeList, fullPath, dateCreated, backupInformation, password);

                }
            }
            catch (Exception ex)
            {
                Internals.Log?.Error($"LoadOneImage", ex);
            }


            return diskBackupDriveList;
        }

        /// <summary>
        /// Reads the volume list.
        /// </summary>
        /// <param name="diskBackupDriveList">The disk backup drive list.</param>
        /// <param name="volumeList">The volume list.</param>
        /// <param name="fullPath">The full path.</param>
        /// <param name="dateCreated">The date created.</param>
        /// <param name="backupInformation">The backup information.</param>
        private static void ReadVolumeList(List<DiskBackupDrive> diskBackupDriveList, BackupDriveVolumeList volumeList,
            string fullPath, DateTime? dateCreated, BackupInformation backupInformation, SecureString? password = null )
        { 
            // Entries are appended to the caller's list after whatever earlier drives added. For
            // example, three volumes where one file system lookup fails add two entries.
            uint volumeCount = volumeList.GetCount();

            for (uint j = 0; j < volumeCount; j++)
            {
                var volume = volumeList.Get(j);
                string volumeLabel = volume.GetLabel();

                // The file system is requested from the backup with the password, not from the
                // volume. A null result skips the volume with no entry and no log.
                DiskImageFileSystem? filesystem = backupInformation.GetFileSystem(password);
                if (filesystem == null)
                {
                    // Skip volumes that are not supported by DiskBrowserItem due to password issues                     
                    continue;
                }

                // Name and VolumeLabel both take the label. Every entry is marked as a ready fixed
                // drive, whatever the source disk was.
                var image = new DiskBackupDrive()
                {
                    Name = volumeLabel,
                    VolumeLabel = volumeLabel,
                    TotalSize = (long)volume.GetSize(),
                    DriveType = DriveType.Fixed,
                    IsReady = true,
                    AvailableFreeSpace = (long)volume.GetFreeSpace(),
                    ImageFilePath = fullPath,
                    VolumeFilesystem = filesystem
                };

                if (dateCreated.HasValue)
                {
                    image.DateCreated = dateCreated;
                }

                diskBackupDriveList.Add(image);
            }
        }
    }
}
