using MelsaRa.Shared.Lib.Base.FileEx;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MelsaRa.DiskStat.FileSystem
{
    /// <summary>
    /// One drive of the local machine, built from DriveInfo. Size and label are read in Init and
    /// change only on Refresh. Network names and the serial number are read on first access and
    /// then cached. AvailableFreeSpace is the space free to the current user, which can be below
    /// the drive's total free space under quotas. UsedSpace is TotalSize minus it: 1000 GB total
    /// with 250 GB free gives 750 GB.
    /// </summary>
    public class NativeDrive
    {
        #region DiskDrive Common Properties
        /// <summary>
        /// Gets or sets the type of the drive.
        /// </summary>
        /// <value>
        /// The type of the drive.
        /// </value>
        public DriveType DriveType { get; set; }
        //======================================================================

        /// <summary>
        /// Gets or sets a value indicating whether this instance is ready.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is ready; otherwise, <c>false</c>.
        /// </value>
        public bool IsReady { get; set; }
        //======================================================================

        /// <summary>
        /// Gets or sets the total size.
        /// </summary>
        /// <value>
        /// The total size.
        /// </value>
        public long TotalSize { get; set; }
        //======================================================================

        /// <summary>
        /// Gets or sets the available free space.
        /// </summary>
        /// <value>
        /// The available free space.
        /// </value>
        public long AvailableFreeSpace { get; set; }
        //======================================================================

        /// <summary>
        /// Gets the size of the used space.
        /// </summary>
        /// <value>
        /// The size of the used space.
        /// </value>
        public long UsedSpace => TotalSize - AvailableFreeSpace;
        //======================================================================

        /// <summary>
        /// Gets a value indicating whether this instance is a fixed (internal) hard disk.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is fixed; otherwise, <c>false</c>.
        /// </value>
        public bool IsFixed => DriveType == DriveType.Fixed && !IsRemovable;
        //======================================================================

        /// <summary>
        /// Gets a value indicating whether this instance is a network drive.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is network; otherwise, <c>false</c>.
        /// </value>
        public bool IsNetwork => DriveType == DriveType.Network;
        //======================================================================

        public bool IsRemovable => DriveType == DriveType.Removable;
        //======================================================================

        /// <summary>
        /// Gets the logical disk volume.
        /// </summary>
        /// <value>
        /// The logical disk volume.
        /// </value>
        public string LogicalDiskVolume => System.IO.Path.GetPathRoot(Name).RemoveLastDirectorySeparator();
        //======================================================================

        /// <summary>
        /// Gets the name of the machine.
        /// </summary>
        /// <value>
        /// The name of the machine.
        /// </value>
        public string MachineName => Environment.MachineName;
        //======================================================================         
     
        #endregion 

        #region DiskDrives Custom Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the name of the volume label.
        /// </summary>
        /// <value>
        /// The name of the volume label.
        /// </value>
        public string VolumeLabel { get; set; } = string.Empty;


        /// <summary>
        /// Null means not yet looked up, and the getters use null to start the lookup. An empty
        /// string means a lookup that found nothing.
        /// </summary>
        private string _NetworkShare = null!;
        private string _NetworkPath = null!;
        private string _SerialNo = null!;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="NativeDrive"/> class.
        /// </summary>
        public NativeDrive()
        {
            // Produces an empty drive that is not ready, with Unknown type and zero sizes.
            Init(null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NativeDrive"/> class.
        /// </summary>
        /// <param name="driveInfo">The drive information.</param>
        public NativeDrive(DriveInfo driveInfo)
        {
            Init(driveInfo);
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            // An empty Name has no drive to query, so the current values are kept. Refresh does
            // not clear the cached network names or serial number.
            if (string.IsNullOrEmpty(Name))
            {
            }
            else
                Init(new DriveInfo(Name));
        }

        /// <summary>
        /// Sizes and label are read only when the drive reports ready. An exception while reading
        /// them marks the drive not ready and zeroes them.
        /// </summary>
        private void Init(DriveInfo driveInfo)
        {
            long size = 0L;

            if (driveInfo == null)
            {
                Name = "";
                DriveType = DriveType.Unknown;
                IsReady = false;
                VolumeLabel = "";
                TotalSize = AvailableFreeSpace = size;
            }
            else
            {
                Name = driveInfo.Name;
                DriveType = driveInfo.DriveType;
                // IsReady is read once here, so a drive that becomes ready later needs Refresh.
                IsReady = driveInfo.IsReady;

                if (IsReady)
                {
                    // The drive can stop being ready between the IsReady check and these reads,
                    // for example when media is removed. That is why these reads are caught.
                    try
                    {
                        VolumeLabel = driveInfo.VolumeLabel;
                        AvailableFreeSpace = driveInfo.AvailableFreeSpace;
                        TotalSize = driveInfo.TotalSize;
                    }
                    catch
                    {
                        VolumeLabel = "";
                        TotalSize = AvailableFreeSpace = size;
                        IsReady = false;
                    }
                }
                else
                {
                    VolumeLabel = "";
                    TotalSize = AvailableFreeSpace = size;
                }
            }
        }

        /// <summary>
        /// Gets the network share.
        /// </summary>
        public string NetworkShare
        {
            get
            {
                // Both values come from one lookup, so reading either one fills both.
                if (_NetworkShare == null)
                {
                    GetUniversalNameInfo();
                }
                return _NetworkShare;
            }
        }
        //======================================================================

        /// <summary>
        /// Gets the network path.
        /// </summary>
        public string NetworkPath
        {
            get
            {
                if (_NetworkPath == null)
                {
                    GetUniversalNameInfo();
                }
                return _NetworkPath;
            }
        }

        /// <summary>
        /// Asks Windows for the UNC name of the drive and splits it into its last part and the
        /// rest. For example, \\srv\data gives share "data" and path "\\srv". For a local drive, or
        /// on any failure, both end up empty.
        /// </summary>
        private void GetUniversalNameInfo()
        {
            //This methodll request the UNC network name and then split it 
            // up into the share name and path.
            try
            {
                if (LogicalDiskVolume != null)
                {
                    NativeMethods.UNIVERSAL_NAME_INFO uni = new NativeMethods.UNIVERSAL_NAME_INFO();
                    int size = Marshal.SizeOf(uni);

                    // This first call only fills size with the buffer length the result needs. Its
                    // return code is ignored.
                    NativeMethods.WNetGetUniversalName(LogicalDiskVolume, NativeMethods.InfoLevel.UniversalName, ref uni, ref size);
                    // The returned structure points at a string stored in this same buffer. The
                    // buffer has to stay allocated until PtrToStructure has copied the string out.
                    IntPtr buf = Marshal.AllocHGlobal(size);
                    if (NativeMethods.WNetGetUniversalName(LogicalDiskVolume, NativeMethods.InfoLevel.UniversalName, buf, ref size) == 0)
                    {
                        if (buf != IntPtr.Zero)
                        {
                            // Marshal the returned pointer to a UNIVERSAL_NAME_INFO structure
                            object nameInfo = Marshal.PtrToStructure(buf, typeof(NativeMethods.UNIVERSAL_NAME_INFO));
                            if (nameInfo != null)
                                uni = (NativeMethods.UNIVERSAL_NAME_INFO)nameInfo;
                        }

                        string uncPath = uni.lpUniversalName; // Your UNCPath
                        if (!string.IsNullOrEmpty(uncPath))
                        {
                            _NetworkShare = Path.GetFileName(uncPath); // The network share --
                                                                       // the last folder in the UNCPath
                            if (NetworkShare != null)
                            {
                                // This removes the share and the separator before it: \\srv\data
                                // is 10 characters, and removing 4 + 1 leaves \\srv. _NetworkShare
                                // is already set at this point, so reading NetworkShare does not
                                // start another lookup.
                                _NetworkPath = uncPath.Substring(0, uncPath.Length - (NetworkShare.Length + 1));
                            }
                        }
                    }
                    Marshal.FreeHGlobal(buf);
                }
            }
            catch { }
            // Empty strings mark the lookup as done, so a drive that is not a network drive is not
            // queried again.
            _NetworkShare ??= "";
            _NetworkPath ??= "";
        }

        /// <summary>
        /// Gets the serial no.
        /// </summary>
        /// <value>
        /// The serial no.
        /// </value>
        public string SerialNo
        {
            get
            {
                try
                {
                    // GetVolumeInformation expects a root path with a trailing separator, so "C:"
                    // has to become "C:\".
                    string driveDirectory = FileOps.AddMissingDirectorySeparator(LogicalDiskVolume);

                    if (_SerialNo == null && driveDirectory != null)
                    {
                        bool ok = NativeMethods.GetVolumeInformation(driveDirectory, null, 0, out uint volumeId, out uint dontCare, out uint dontCare2, null, 0);

                        // The volume serial is shown as a decimal number, so 0x1234ABCD appears as
                        // 305441741. A failed call caches an empty string.
                        _SerialNo = ok ? volumeId.ToString() : "";
                    }
                }
                catch
                {
                    // An exception also caches an empty string, so the lookup is not retried.
                    _SerialNo = string.Empty;
                }

                return _SerialNo;
            }
        }
    }
}
