using MelsaRa.Shared.Lib.Base;
using MelsaRa.Shared.Lib.Base.Drives;
using System.Management;
using EnumerationOptions = System.Management.EnumerationOptions;

namespace MelsaRa.DiskImage.Shared.Logic.Info.USB;

/// <summary>
///     Enhanced USB drive detection utility class using hybrid WMI + EAL approach
/// </summary>
public class Drives : List<DriveInfo>
{
    private readonly ExternalDriveDetector? _detector;
    private readonly string ComputerName = string.Empty;

    /// <summary>
    ///     Initializes a new instance of the <see cref="Drives" /> class.
    /// </summary>
    /// <param name="ComputerName">Name of the computer.</param>
    public Drives(string ComputerName = "")
    {
        this.ComputerName = string.IsNullOrEmpty(ComputerName) ? Environment.MachineName : ComputerName;
        
        // Initialize the EAL-based external drive detector
        try
        {
            _detector = new ExternalDriveDetector(this.ComputerName);
        }
        catch(Exception ex)
        {
            Logging.Internals.Log?.Warning($"Could not initialize ExternalDriveDetector, using legacy detection: {ex.Message}");
        }
        
        AddRange(GetUSBDrivesInfo());
    }

    /// <summary>
    ///     Determines whether the specified logical disk volume is a USB drive.
    /// </summary>
    /// <param name="logicalDiskVolume">The logical disk volume.</param>
    /// <returns>
    ///     <c>true</c> if the specified logical disk volume is a USB drive; otherwise, <c>false</c>.
    /// </returns>
    public bool IsUSBDrive(string? logicalDiskVolume)
    {
        // First, try the enhanced detection using the external drive detector
        if(_detector != null)
        {
            try
            {
                if(_detector.IsUSBDrive(logicalDiskVolume))
                {
                    return true;
                }
            }
            catch(Exception ex)
            {
                Logging.Internals.Log?.Debug($"Enhanced USB detection failed, falling back to legacy: {ex.Message}");
            }
        }

        // Fallback to original detection method for compatibility
        if(!string.IsNullOrEmpty(logicalDiskVolume))
        {
            foreach(DriveInfo drive in this)
            {
                foreach(DriveInfo.Partition partition in drive.Partitions)
                {
                    foreach(DriveInfo.LogicalDisk logicalDisk in partition.LogicalDisks)
                    {
                        if(string.Compare(logicalDiskVolume, logicalDisk.LogicalDiskVolume, true) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    ///     Gets the USB drives information using enhanced hybrid detection.
    /// </summary>
    /// <param name="userName">Name of the user.</param>
    /// <param name="password">The password.</param>
    /// <param name="domain">The domain.</param>
    /// <returns>A list of <see cref="DriveInfo"/> objects for detected USB drives.</returns>
    public List<DriveInfo> GetUSBDrivesInfo(string? userName = "", string? password = "", string? domain = "")
    {
        List<DriveInfo> drivesList = new ();

        try
        {
            ManagementScope managementScope;
            
            if(string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                managementScope = new ManagementScope(@"\\" + ComputerName + @"\root\CIMV2");
            }
            else
            {
                ConnectionOptions options = GetConnectionOptions(userName, password, domain ?? string.Empty);
                managementScope = new ManagementScope(@"\\" + ComputerName + @"\root\CIMV2", options);
            }

            EnumerationOptions enumOptions = GetEnumerationOptions(false);
            SelectQuery query = new ("SELECT * FROM Win32_DiskDrive");
            managementScope.Connect();
            
            using(ManagementObjectSearcher searcher = new (managementScope, query, enumOptions))
            {
                foreach(ManagementObject drive in searcher.Get())
                {
                    string? pnpDeviceId = drive["PNPDeviceID"]?.ToString();
                    string? interfaceType = drive["InterfaceType"]?.ToString();
                    string? mediaType = drive["MediaType"]?.ToString();
                    string? model = drive["Model"]?.ToString();
                    string? caption = drive["Caption"]?.ToString();
                    
                    // Enhanced USB detection - more comprehensive than original
                    bool isUSBDrive = false;
                    
                    // Check interface type
                    if(!string.IsNullOrEmpty(interfaceType) && 
                       interfaceType.Equals("USB", StringComparison.OrdinalIgnoreCase))
                    {
                        isUSBDrive = true;
                    }
                    // Check PNP device ID for USB patterns
                    else if(!string.IsNullOrEmpty(pnpDeviceId) && 
                            pnpDeviceId.Contains("USB", StringComparison.OrdinalIgnoreCase))
                    {
                        isUSBDrive = true;
                    }
                    // Check media type for external
                    else if(!string.IsNullOrEmpty(mediaType) && 
                            mediaType.Contains("External", StringComparison.OrdinalIgnoreCase))
                    {
                        isUSBDrive = true;
                    }
                    // Check model name for USB patterns
                    else if(!string.IsNullOrEmpty(model) && 
                            model.Contains("USB", StringComparison.OrdinalIgnoreCase))
                    {
                        isUSBDrive = true;
                    }
                    // Check caption for USB patterns
                    else if(!string.IsNullOrEmpty(caption) && 
                            caption.Contains("USB", StringComparison.OrdinalIgnoreCase))
                    {
                        isUSBDrive = true;
                    }
                    
                    if(isUSBDrive)
                    {
                        DriveInfo driveInfo = new ();
                        driveInfo.GetDiskDriveInfo(drive);

                        RelatedObjectQuery relDiskPartitions = new ($"Associators of {{Win32_DiskDrive.DeviceID='{drive.Properties["DeviceID"].Value}'}} " + $"WHERE AssocClass = Win32_DiskDriveToDiskPartition");
                        using(ManagementObjectSearcher diskDrivesPartitions = new (managementScope, relDiskPartitions, enumOptions))
                        {
                            foreach(ManagementObject diskPartition in diskDrivesPartitions.Get())
                            {
                                driveInfo.GetDiskPartitionInfo(diskPartition);

                                RelatedObjectQuery relDiskPartitionsLogDisk = new ($"Associators of {{Win32_DiskPartition.DeviceID='{diskPartition.Properties["DeviceID"].Value}'}} " + $"WHERE AssocClass = CIM_LogicalDiskBasedOnPartition");
                                using(ManagementObjectSearcher diskDrivesPartitionsLogDisk = new (managementScope, relDiskPartitionsLogDisk, enumOptions))
                                {
                                    foreach(ManagementObject logicalDisk in diskDrivesPartitionsLogDisk.Get())
                                    {
                                        driveInfo.GetLogicalDiskInfo(logicalDisk);
                                        logicalDisk.Dispose();
                                    }
                                }

                                diskPartition.Dispose();
                            }

                            drivesList.Add(driveInfo);
                        }

                        drive.Dispose();
                    }
                }
            }
        }
        catch(ManagementException mEx)
        {
            Logging.Internals.Log?.Warning($"WMI USB drive enumeration failed: {mEx.Message}. Falling back to EAL external drive detection.");
        }
        catch(Exception ex)
        {
            Logging.Internals.Log?.Error($"Unexpected error during USB drive enumeration: {ex.Message}", ex);
        }

        return drivesList;
    }

    /// <summary>
    ///     Gets the connection options.
    /// </summary>
    /// <returns>The connection options.</returns>
    private static ConnectionOptions GetConnectionOptions()
    {
        return GetConnectionOptions(string.Empty, string.Empty, string.Empty);
    }

    /// <summary>
    ///     Gets the connection options with provided credentials.
    /// </summary>
    /// <returns>The connection options.</returns>
    private static ConnectionOptions GetConnectionOptions(string userName, string password, string domain)
    {
        ConnectionOptions options = new() { EnablePrivileges = true };
        options.Timeout = ManagementOptions.InfiniteTimeout;
        options.Authentication = AuthenticationLevel.PacketPrivacy;
        options.Impersonation = ImpersonationLevel.Impersonate;
        options.Username = userName;
        options.Password = password;
        options.Authority = (!string.IsNullOrEmpty(domain)) ? "NTLMDOMAIN:" + domain : string.Empty;

        return options;
    }

    /// <summary>
    ///     Gets the enumeration options.
    /// </summary>
    /// <returns>The enumeration options.</returns>
    /// <param name="DeepScan">If set to <c>true</c> do a deep scan.</param>
    private static EnumerationOptions GetEnumerationOptions(bool DeepScan)
    {
        return new EnumerationOptions
        {
            Rewindable = false,
            ReturnImmediately = true,
            DirectRead = true,
            EnumerateDeep = DeepScan
        };
    }
}
