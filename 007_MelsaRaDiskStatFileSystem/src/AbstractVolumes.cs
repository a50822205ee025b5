/*
 * Gathers volume nodes from several sources into one list: native drives from the system, virtual
 * drives from analysis files, and disk image or disk backup drives from files chosen by extension.
 * Each virtual, image or backup drive gets the next value of a static counter shared by every
 * instance. IDs therefore keep rising across lists, and MaxID reports the last one handed out. A
 * disk image adds its container volume first and then the drives found inside it, parented to that
 * container. Backup drives are added directly with no parent.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.Shared.Lib.Base.FileEx;
using MelsaRa.Shared.Lib.Base.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Principal;

namespace MelsaRa.DiskStat.FileSystem
{
    public class AbstractVolumes : List<AbstractVolume>
    {
        /// <summary>
        /// Paths are lower-cased before they are matched against these suffixes, so the suffixes
        /// must stay lower-case.
        /// </summary>
        public const String FileExtension_DiskImage = ".omg";
        public const String FileExtension_FileBackup = ".obk";
        public const String FileExtension_VHDImage = ".vhd";
        public const String FileExtension_VHDXImage = ".vhdx";
        public const String FileExtension_AVHDImage = ".avhd";
        public const String FileExtension_AVHDXImage = ".avhdx";

        // Constructors
        public AbstractVolumes()
        {
        }

        public Boolean HasLocalDrives => this.Any(p => p.IsFixed || p.IsRemovable);
        public Boolean HasNetworkDrives => this.Any(p => p.IsNetwork);
        public Boolean HasLoadedDrives => this.Any(p => p.IsVirtual);
        public Boolean HasDiskImageDrives => this.Any(p => p.IsImageDriveOrContainer);
        public Boolean HasDiskBackupDrives => this.Any(p => p.IsBackupDriveOrContainer);

        /// <summary>
        /// Static, so it is shared by every list and never reset in this code. Pre-increment makes
        /// the first ID handed out 1.
        /// </summary>
        private static Int64 ID { get; set; }
        public static Int64 MaxID { get => AbstractVolumes.ID; }

        /// <summary>
        /// Native volumes get no ID and no parent. Both flags are passed straight to
        /// NativeDrives.GetAllDrives.
        /// </summary>
        public void InitNativeDrives(Boolean allowRemovableDrives, Boolean hideDrivesNotReady)
        {
            List<NativeDrive>? nds = NativeDrives.GetAllDrives(allowRemovableDrives, hideDrivesNotReady);
            foreach (NativeDrive nd in nds)
            {
                AbstractVolume vol = new AbstractVolume(null, nd);
                Add(vol);
            }
        }

        public void InitVirtualDrives(List<String> analysisFilePaths)
        {
            Internals.Log?.Debug("InitVirtualDrives");
            // An empty path list skips the lookup, so no IDs are consumed.
            if (analysisFilePaths.Count > 0)
            {
                List<VirtualDrive>? vds = VirtualDrives.GetAllDrives(analysisFilePaths);
                foreach (VirtualDrive vd in vds)
                {
                    // Pre-increment: if MaxID is 3, the next two drives get 4 and 5.
                    AbstractVolume vol = new AbstractVolume(null, vd) { ID = ++ID };
                    Add(vol);
                }
            }
        }

        public void InitDiskImageFiles(List<String> analysisFilePaths, System.Security.SecureString? password = null)
        {
            // .vhd and .vhdx files go to the disk image loader together with .omg files. .obk
            // files go to the backup loader.
            _InitDiskImageFiles(analysisFilePaths, new() { AbstractVolumes.FileExtension_DiskImage, FileExtension_VHDImage, FileExtension_VHDXImage }, new() { AbstractVolumes.FileExtension_FileBackup }, password);
        }
        private void _InitDiskImageFiles(List<String> analysisFilePaths, List<String> fileExtensionDiskImages, List<String> fileExtensionFileBackups, System.Security.SecureString? password = null)
        {
            Internals.Log?.Debug("InitDiskImageFiles");
            if (analysisFilePaths.Count > 0)
            {
                List<String> diskImages = new List<String>();
                foreach (String fileExtension in fileExtensionDiskImages)
                { 
                    // A path is lower-cased before matching, so DISK.VHDX matches .vhdx. A .vhdx
                    // path does not match .vhd, because EndsWith needs the whole suffix. A path
                    // that matches no extension is dropped, and a path listed twice is loaded
                    // twice.
                    diskImages.AddRange(analysisFilePaths.Where(p => p.ToLower().EndsWith(fileExtension)).ToList()); 
                }
                List<String> diskBackups = new List<String>();
                foreach (String fileExtension in fileExtensionFileBackups)
                { 
                    diskBackups.AddRange(analysisFilePaths.Where(p => p.ToLower().EndsWith(fileExtension)).ToList()); 
                }
                // Images are loaded before backups, so image volumes come before backup volumes in
                // the list.
                if (diskImages?.Count > 0)
                {
                    InitDiskImageDrives(diskImages, password);
                }
                if (diskBackups?.Count > 0)
                {
                    InitDiskBackupDrives(diskBackups, password);
                }
            }
        }

        /// <summary>
        /// Chooses the loader by an exact-case suffix test and treats the password as valid when
        /// loading yields at least one drive. Any other extension returns false.
        /// </summary>
        public static Boolean CheckPasswordValidity(String fullPath, SecureString password)
        {
            if (fullPath.EndsWith(AbstractVolumes.FileExtension_DiskImage))
            {
                List<DiskImageDrive>? drives = DiskImageDrives.LoadOneImage(fullPath, password);
                return (drives != null) && (drives.Count > 0);
            }
            else if (fullPath.EndsWith(AbstractVolumes.FileExtension_FileBackup))
            {
                List<DiskBackupDrive>? drives = DiskBackupDrives.LoadOneBackup(fullPath, password);
                return (drives != null) && (drives.Count > 0);
            }
            else
                return false;
        }

        private void InitDiskImageDrives(List<String> analysisFilePaths, System.Security.SecureString? password = null)
        {
            Internals.Log?.Debug("InitDiskImageDrives");
            if (analysisFilePaths.Count > 0)
            {
                foreach (String path in analysisFilePaths)
                {
                    // The container volume is added ahead of its drives and gets no ID. Its Name
                    // is only the file name, while ImageFilePath keeps the full path.
                    DiskImageContainerFile dicf = new DiskImageContainerFile { Name = System.IO.Path.GetFileName(path), ImageFilePath = path };
                    AbstractVolume hostVolume = new AbstractVolume(null, dicf);
                    Add(hostVolume);
                    // Each image is loaded on its own so that the drives returned can be attached
                    // to the right container.
                    List<String> oneImagePath = new List<String>();
                    oneImagePath.Add(path);
                    List<DiskImageDrive>? vds = DiskImageDrives.GetAllDrives(oneImagePath, password);
                    foreach (DiskImageDrive diskImageDrive in vds) { 
                        AbstractVolume vol = new AbstractVolume(hostVolume, diskImageDrive) { ID = ++ID};
                        Add(vol);
                    }
                }
            }
        }
        private void InitDiskBackupDrives(List<String> analysisFilePaths, System.Security.SecureString? password = null)
        {
            Internals.Log?.Debug("InitDiskBackupDrives");
            if (analysisFilePaths.Count > 0)
            {
                // All backup files go to one call, and the resulting drives are added at top level
                // with no container.
                List<DiskBackupDrive>? vds = DiskBackupDrives.GetAllDrives(analysisFilePaths, password);
                foreach (DiskBackupDrive diskBackupDrive in vds)
                {
                    AbstractVolume vol = new AbstractVolume(null, diskBackupDrive) { ID = ++ID };
                    Add(vol);
                }
            }
        }
    }
}
