/*
 * Models one drive or volume node whose values are copied once, at construction, from one of six
 * source records: a native drive, a virtual drive, a disk image container or drive, or a disk
 * backup container or drive. Each constructor sets AbstractType before calling the matching
 * private Init overload. That tag later decides how IsValid checks availability and how
 * IsSameDevice compares two volumes. For non-native sources DatabasePath holds the file the volume
 * was loaded from, and the cached figures are snapshots until Refresh re-reads them.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.Shared.Lib.Base.FileEx;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Principal;

namespace MelsaRa.DiskStat.FileSystem
{
    public class AbstractVolume : AbstractObject
    {
        /// <summary>
        /// Sequence number assigned by AbstractVolumes to virtual, image and backup drives. Native
        /// drives and image container volumes keep 0.
        /// </summary>
        public Int64 ID { get; set; }
        public String VolumeLabel { get; set; } = String.Empty;
        public System.IO.DriveType DriveType { get; set; }
        public Boolean IsReady { get; set; }
        public Int64 TotalSize { get; set; }
        public Int64 AvailableFreeSpace { get; set; }
        /// <summary>
        /// Computed on each read. For example, TotalSize 500 and AvailableFreeSpace 120 give 380.
        /// </summary>
        public Int64 UsedSpace => this.TotalSize - this.AvailableFreeSpace;
        /// <summary>
        /// These three map DriveType onto the local and network groupings that
        /// AbstractVolumes.HasLocalDrives and HasNetworkDrives test.
        /// </summary>
        public Boolean IsFixed => (this.DriveType == System.IO.DriveType.Fixed) && !this.IsRemovable;
        public Boolean IsNetwork => (this.DriveType == System.IO.DriveType.Network);
        public Boolean IsRemovable => (this.DriveType == System.IO.DriveType.Removable);
        public String NetworkShare { get; set; } = String.Empty;
        public String NetworkPath { get; set; } = String.Empty;
        public String SerialNo { get; set; } = String.Empty;
        public String MachineName { get; set; } = String.Empty;
        public String DatabasePath { get; set; } = String.Empty;
        public DateTime? DateCreated { get; set; } = null;
        /// <summary>
        /// Only the four image and backup Init overloads fill VolumeFilesystem. Only the two disk
        /// image overloads fill ExclusionList and FileSystem. For other sources they stay null.
        /// </summary>
        public DiskImageFileSystem? VolumeFilesystem { get; set; } = null;
        public List<String>? ExclusionList { get; set; } = null;
        public DiskImageEAL.FileSystemType? FileSystem { get; set; } = null;

        // Constructors

        public AbstractVolume(AbstractObject? parent, NativeDrive nativeDrive) :
            base(AbstractObjectType.Volume, parent)
        {
            this.AbstractType = AbstractType.Native;
            Init(nativeDrive);
        }
        public AbstractVolume(AbstractObject? parent, VirtualDrive virtualDrive) :
            base(AbstractObjectType.Volume, parent)
        {
            this.AbstractType = AbstractType.Virtual;
            Init(virtualDrive);
        }
        public AbstractVolume(AbstractObject? parent, DiskImageContainerFile imageFile) :
            base(AbstractObjectType.Volume, parent)
        {
            // Containers are tagged ImageContainer rather than ImageDrive, so both
            // IsImageDriveOrContainer and IsDiskImageContainer hold for them.
            this.AbstractType = AbstractType.ImageContainer;
            Init(imageFile);
        }
        public AbstractVolume(AbstractObject? parent, DiskImageDrive drive) :
            base(AbstractObjectType.Volume, parent)
        {
            this.AbstractType = AbstractType.ImageDrive;
            Init(drive);
        }
        public AbstractVolume(AbstractObject? parent, DiskBackupContainerFile backupFile) :
            base(AbstractObjectType.Volume, parent)
        {
            this.AbstractType = AbstractType.BackupContainer;
            Init(backupFile);
        }
        public AbstractVolume(AbstractObject? parent, DiskBackupDrive drive) :
            base(AbstractObjectType.Volume, parent)
        {
            this.AbstractType = AbstractType.BackupDrive;
            Init(drive);
        }

        /// <summary>
        /// Checks availability now rather than returning the cached IsReady. Native volumes ask
        /// DriveInfo about the drive named by Name, and an invalid name makes the DriveInfo
        /// constructor throw. Virtual, image-drive and backup-drive volumes only test that
        /// DatabasePath exists as a file. Every other type, including both container types, returns
        /// false.
        /// </summary>
        public Boolean IsValid
        {
            get
            {
                switch (this.AbstractType)
                {
                    case AbstractType.Native:
                        DriveInfo? drive = new DriveInfo(this.Name);
                        return drive?.IsReady ?? false;
                    case AbstractType.Virtual:
                        return System.IO.File.Exists(this.DatabasePath);
                    case AbstractType.ImageDrive:
                        return System.IO.File.Exists(this.DatabasePath);
                    case AbstractType.BackupDrive:
                        return System.IO.File.Exists(this.DatabasePath);
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Rebuilds from the live native drive with the same Name, overwriting the label,
        /// readiness, sizes and network fields. AbstractType, DatabasePath, DateCreated and the
        /// image-specific fields keep their values, because the native Init does not set them.
        /// </summary>
        public void Refresh()
        {
            Init(new NativeDrive(new DriveInfo(this.Name)));
        }

        /// <summary>
        /// Two volumes match when drive type, name and source tag agree, and a null argument gives
        /// false. Virtual, image and backup volumes must also share DatabasePath, so the same drive
        /// name loaded from two different files counts as two devices.
        /// </summary>
        public Boolean IsSameDevice(AbstractVolume otherDevice)
        {
            Boolean ret = (otherDevice != null) &&
                (this.DriveType == otherDevice.DriveType) &&
                (this.Name == otherDevice.Name) &&
                (this.AbstractType == otherDevice.AbstractType);
            if (ret)
            {
                if (this.IsVirtual || this.IsImageDriveOrContainer || this.IsBackupDriveOrContainer)
                {
                    ret = this.DatabasePath == otherDevice?.DatabasePath;
                }
            }
            return ret;
        }

        /// <summary>
        /// Null serial and network strings from the native record are turned into empty strings, so
        /// these properties stay non-null. DatabasePath is not set here.
        /// </summary>
        private void Init(NativeDrive nativeDrive)
        {
            this.Name = nativeDrive.Name;
            this.DriveType = nativeDrive.DriveType;
            this.VolumeLabel = nativeDrive.VolumeLabel;
            this.IsReady = nativeDrive.IsReady;
            this.TotalSize = nativeDrive.TotalSize;
            this.AvailableFreeSpace = nativeDrive.AvailableFreeSpace;
            this.MachineName = nativeDrive.MachineName;
            this.SerialNo = nativeDrive.SerialNo ?? String.Empty;
            this.NetworkShare = nativeDrive.NetworkShare ?? String.Empty;
            this.NetworkPath = nativeDrive.NetworkPath ?? String.Empty;
        }

        private void Init(VirtualDrive virtualDrive)
        {
            this.Name = virtualDrive.Name;
            this.DriveType = virtualDrive.DriveType;
            this.VolumeLabel = virtualDrive.VolumeLabel;
            this.IsReady = virtualDrive.IsReady;
            this.TotalSize = virtualDrive.TotalSize;
            this.AvailableFreeSpace = virtualDrive.AvailableFreeSpace;
            this.MachineName = virtualDrive.MachineName;
            this.SerialNo = virtualDrive.SerialNo;
            this.NetworkShare = virtualDrive.NetworkShare;
            this.NetworkPath = virtualDrive.NetworkPath;
            this.DatabasePath = virtualDrive.DatabasePath;
            this.DateCreated = virtualDrive.DateCreated;
        }

        /// <summary>
        /// Container and drive records supply ImageFilePath, which is stored in DatabasePath. That
        /// is the path IsValid and IsSameDevice test.
        /// </summary>
        private void Init(DiskImageContainerFile drive)
        {
            this.Name = drive.Name;
            this.DriveType = drive.DriveType;
            this.VolumeLabel = drive.VolumeLabel;
            this.IsReady = drive.IsReady;
            this.TotalSize = drive.TotalSize;
            this.AvailableFreeSpace = drive.AvailableFreeSpace;
            this.MachineName = drive.MachineName;
            this.SerialNo = drive.SerialNo;
            this.NetworkShare = drive.NetworkShare;
            this.NetworkPath = drive.NetworkPath;
            this.DatabasePath = drive.ImageFilePath;
            this.DateCreated = drive.DateCreated;
            this.VolumeFilesystem = drive.VolumeFilesystem;
            this.ExclusionList = drive.ExclusionList;
            this.FileSystem = drive.FileSystem;
        }

        private void Init(DiskImageDrive drive)
        {
            this.Name = drive.Name;
            this.DriveType = drive.DriveType;
            this.VolumeLabel = drive.VolumeLabel;
            this.IsReady = drive.IsReady;
            this.TotalSize = drive.TotalSize;
            this.AvailableFreeSpace = drive.AvailableFreeSpace;
            this.MachineName = drive.MachineName;
            this.SerialNo = drive.SerialNo;
            this.NetworkShare = drive.NetworkShare;
            this.NetworkPath = drive.NetworkPath;
            this.DatabasePath = drive.ImageFilePath;
            this.DateCreated = drive.DateCreated;
            this.VolumeFilesystem = drive.VolumeFilesystem;
            this.ExclusionList = drive.ExclusionList;
            this.FileSystem = drive.FileSystem;
        }

        private void Init(DiskBackupContainerFile drive)
        {
            this.Name = drive.Name;
            this.DriveType = drive.DriveType;
            this.VolumeLabel = drive.VolumeLabel;
            this.IsReady = drive.IsReady;
            this.TotalSize = drive.TotalSize;
            this.AvailableFreeSpace = drive.AvailableFreeSpace;
            this.MachineName = drive.MachineName;
            this.SerialNo = drive.SerialNo;
            this.NetworkShare = drive.NetworkShare;
            this.NetworkPath = drive.NetworkPath;
            this.DatabasePath = drive.ImageFilePath;
            this.DateCreated = drive.DateCreated;
            this.VolumeFilesystem = drive.VolumeFilesystem;
        }

        private void Init(DiskBackupDrive drive)
        {
            this.Name = drive.Name;
            this.DriveType = drive.DriveType;
            this.VolumeLabel = drive.VolumeLabel;
            this.IsReady = drive.IsReady;
            this.TotalSize = drive.TotalSize;
            this.AvailableFreeSpace = drive.AvailableFreeSpace;
            this.MachineName = drive.MachineName;
            this.SerialNo = drive.SerialNo;
            this.NetworkShare = drive.NetworkShare;
            this.NetworkPath = drive.NetworkPath;
            this.DatabasePath = drive.ImageFilePath;
            this.DateCreated = drive.DateCreated;
            this.VolumeFilesystem = drive.VolumeFilesystem;
        }
    }

}
