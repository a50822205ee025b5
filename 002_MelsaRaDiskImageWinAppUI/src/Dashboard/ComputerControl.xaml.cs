/*
 * Fills a dashboard panel with the machine name, a hardware line (CPU, installed memory, GPU) and
 * an OS line (version and last boot time). Update builds both lines from private properties that
 * query WMI or SystemInfo. Each property swallows failures and returns an empty string, so one
 * failed lookup only blanks its own part of the text. Separate helpers read adapter memory size
 * from the registry and compute boot duration from power-management registry values.
 */
using Microsoft.Win32;
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.Base.SystemInfo;
using MelsaRa.Shared.Lib.UI.Converter;
using System;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Windows.Controls;
using TaskScheduler = Microsoft.Win32.TaskScheduler;


namespace MelsaRa.DiskImage.WinApp.UI.Dashboard
{
    /// <summary>
    /// Interaction logic for ComputerControl.xaml
    /// </summary>
    public partial class ComputerControl : UserControl
    {
        public ComputerControl()
        {
            InitializeComponent();
            Update();
        }

        /// <summary>
        /// The constructor calls this once. It is public so callers can refresh the texts later. If
        /// StartTime is null, the null format argument renders as empty text.
        /// </summary>
        public void Update()
        {
            ComputerName.Text = Environment.MachineName;
            Info1.Text = string.Format(Properties.Resources.ComputerControl_CPUInfo, CPUName, PhysicalMemory, GPUName);
            Info2.Text = string.Format(Properties.Resources.ComputerControl_OSInfo, WindowsVersion, BootTime.StartTime?.ToString("F"));
        }

        private string CPUName
        {
            get
            {
                try
                {
                    string name = string.Empty;

                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
                    // Every processor row overwrites name, so on a multi-socket machine the last
                    // row wins. A row with no Name throws, and the catch turns that into an empty
                    // string.
                    foreach (ManagementObject item in searcher.Get().Cast<ManagementObject>())
                    {
                        name = item?["Name"].ToString();
                    }

                    return name?.Trim() ?? string.Empty;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        private string PhysicalMemory
        {
            get
            {
                try
                {
                    ManagementObjectSearcher ramSearcher = new ManagementObjectSearcher("select TotalPhysicalMemory from Win32_ComputerSystem");
                    // Returns on the first row. WMI exposes TotalPhysicalMemory as an unsigned
                    // 64-bit value, so unboxing it directly to ulong matches the boxed type.
                    foreach (ManagementObject item in ramSearcher.Get())
                    {
                        return Converter.ConvertBytes((ulong)item["TotalPhysicalMemory"]);
                    }
                }
                catch
                {
                    // Ignore
                }

                return string.Empty;
            }
        }

        private string WindowsVersion
        {
            get
            {
                try
                {
                    string osDescription = SystemInfo.ProductName;
                    // With ReleaseId "2009", Build 19045 and UBR 3803, the result is the product
                    // name followed by " 2009 19045.3803". Optional parts are appended only when
                    // present.
                    if (!string.IsNullOrEmpty(SystemInfo.ReleaseId))
                    {
                        osDescription += " " + SystemInfo.ReleaseId;
                    }

                    // Invariant culture keeps the build text independent of the user's locale.
                    osDescription += " " + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", SystemInfo.Build, SystemInfo.UBR);

                    if (!string.IsNullOrEmpty(SystemInfo.Codename))
                    {
                        osDescription += " " + SystemInfo.Codename;
                    }

                    // Trim drops the leading space that is left when ProductName is empty.
                    return osDescription.Trim();
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        private string GPUName
        {
            get
            {
                try
                {
                    string gpuName = string.Empty;
                    ulong adapterRam = 0;

                    // The filter skips controllers with no current colour depth or no description.
                    // Among the rest, only the first row with a non-empty description is used.
                    ManagementObjectSearcher win32VideoController = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController where CurrentBitsPerPixel is not null and Description is not null");
                    foreach (ManagementObject item in win32VideoController.Get())
                    {
                        if (string.IsNullOrEmpty(gpuName))
                        {
                            gpuName = item?["Description"]?.ToString();
                            object ram = item?["AdapterRAM"];
                            if (ram != null)
                            {
                                try
                                {
                                    // A value that can't be converted is logged at debug level and
                                    // skipped, without ending the lookup.
                                    adapterRam += Convert.ToUInt64(ram);
                                }
                                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                                {
                                    Internals.Log?.Debug($"ComputerControl.GPU: Failed to convert AdapterRAM to UInt64 (value={ram}, type={ram.GetType().Name}): {ex.Message}");
                                }
                            }
                        }
                    }

                    return gpuName?.Trim() ?? string.Empty;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        private long GetVideoMemSize()
        {
            try
            {
                // HardwareInformation.qwMemorySize was added with WDDM 1.1 as REG_QWORD
                using (RegistryKey key = GetMemKey())
                {
                    // A missing key or missing values fall through to 0, as does any exception.
                    if (key != null)
                    {
                        object value = key.GetValue("HardwareInformation.qwMemorySize");
                        if (value != null)
                        {
                            // A REG_QWORD is read back as a boxed long, which is why the direct
                            // cast matches.
                            return (long)value;
                        }
                        else
                        {
                            // HardwareInformation.MemorySize is REG_DWORD or REG_BINARY but can only hold up to 4GB visual memory size
                            value = key.GetValue("HardwareInformation.MemorySize");
                            if (value != null)
                            {
                                byte[] valueBytes = (byte[])value;

                                long memory = 0;

                                // Four bytes or fewer are read as a 32-bit value; otherwise the
                                // first eight bytes are read as a 64-bit value. On a little-endian
                                // machine, bytes 00 00 00 40 give 0x40000000 = 1073741824 (1 GiB).
                                if (valueBytes.Length <= 4)
                                {
                                    memory = BitConverter.ToInt32(valueBytes, 0);
                                }
                                else
                                {
                                    memory = BitConverter.ToInt64(valueBytes, 0);
                                }

                                return memory;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Ignore
            }

            return 0;
        }

        private RegistryKey GetMemKey()
        {
            RegistryKey key = null;
            int i = 0;
            // Tries the subkeys "0000" through "0009" under the class key, formatted by D4 (i = 3
            // gives "0003"). It stops at the first one that opens and returns null if none do. The
            // caller owns and disposes the returned key.
            do
            {
                key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\ControlSet001\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}\" + i.ToString("D4"));
                i++;
            }
            while (key == null && i < 10);
            return key;
        }

        public static class BootTime
        {
            private const string REGISTRY_POWER_KEY = @"SYSTEM\CurrentControlSet\Control\Session Manager\Power";
            private const string REGISTRY_FWPOSTTIME_VALUE = "FwPOSTTime";
            private const string REGISTRY_TOTALHIBERNATETIME_VALUE = "TotalHibernateTime";

            public static DateTime? StartTime
            {
                get
                {
                    try
                    {
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery("SELECT LastBootUpTime FROM Win32_OperatingSystem WHERE Primary='true'"));
                        foreach (ManagementObject item in searcher.Get())
                        {
                            // LastBootUpTime is a WMI datetime string, which
                            // ManagementDateTimeConverter turns into a local DateTime. Only the
                            // first row of the primary OS is used.
                            return ManagementDateTimeConverter.ToDateTime(item.Properties["LastBootUpTime"].Value.ToString());
                        }
                    }
                    catch
                    {
                        // Ignore
                    }

                    return null;
                }
            }

            public static TimeSpan? Duration
            {
                get
                {
                    try
                    {
                        RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_POWER_KEY, false);
                        object postTime = key?.GetValue(REGISTRY_FWPOSTTIME_VALUE);
                        object hibernateTime = key?.GetValue(REGISTRY_TOTALHIBERNATETIME_VALUE);
                        // Both values must exist. Their sum is treated as milliseconds, so 5000
                        // and 12000 give 17 seconds.
                        if (postTime != null && hibernateTime != null)
                        {
                            return TimeSpan.FromMilliseconds(Convert.ToInt64(postTime) + Convert.ToInt64(hibernateTime));
                        }
                    }
                    catch
                    {
                        // Ignore
                    }

                    return null;
                }
            }
        }
    }
}
