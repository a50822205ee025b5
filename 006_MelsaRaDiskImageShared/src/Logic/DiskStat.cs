/*
 * Measures how much space the Windows folder, the program folders and a set of temporary and cache
 * locations take up, by walking directory trees and summing file lengths. RunAnalysis hands off to
 * AnalyzeAll, which starts the system scan and the programs scan on two separate threads. Each
 * scan builds a DiskStatCategory. Analyze walks its root paths through the recursive
 * AnalyzeInternal and its single files through ProcessFileInfo, which adds each length to the
 * category's CategorySpace. Running totals go out through IProgress, throttled by one static
 * counter that all scans share. The class also reads size on disk through a Win32 call and
 * BitLocker status through WMI.
 */
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;

namespace MelsaRa.DiskImage.Shared.Logic;

public class DiskStat
{
    /// <summary>
    /// GetCompressedFileSizeW returns the low 32 bits of the allocated size and writes the high 32
    /// bits to lpFileSizeHigh; on failure the low part is 0xFFFFFFFF.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "GetCompressedFileSizeW")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint GetCompressedFileSizeW([In] [MarshalAs(UnmanagedType.LPWStr)] string lpFileName,
       [MarshalAs(UnmanagedType.U4)] out uint lpFileSizeHigh);

    /// <summary>
    /// Progress&lt;T&gt; captures the calling thread's synchronization context, so called from a UI
    /// thread, updateProgress runs there. DoProcessing only starts threads and returns, so the
    /// await ends before any scan does; completion shows up as a Finished or Cancelled report.
    /// </summary>
    public async void RunAnalysis(CancellationTokenSource cancellationToken, Action<ProgressState> updateProgress)
    {
        // With the counter at zero, the first file processed triggers a report at once, because 0
        // % 1000 is 0.
        UpdateCounter = 0;
        var progressHandler = new Progress<ProgressState>(progressState =>
        {
            updateProgress(progressState);
        });

        await Task.Run(() =>
        {
            DoProcessing(progressHandler, cancellationToken);
        });
    }

    private void DoProcessing(IProgress<ProgressState>? progress, CancellationTokenSource cancellationToken)
    {
        try
        {
            AnalyzeAll(progress, cancellationToken);
        }
        catch
        {
            // ignored
        }
    }


    /// <summary>
    /// The threads are started and not joined. Each one swallows its own exceptions, so a scan that
    /// throws stops without sending a final state report.
    /// </summary>
    public static void AnalyzeAll(IProgress<ProgressState>? progress, CancellationTokenSource cancellationToken)
    {
        var analyzeSystem = new Thread(() => { try { AnalyzeSystem(progress, cancellationToken); } catch { } });
        analyzeSystem.Start();

        var analyzePrograms = new Thread(() => { try { AnalyzePrograms(progress, cancellationToken); } catch { } });
        analyzePrograms.Start();
    }


    /// <summary>
    /// Counts files since the last throttled report. Both scan threads read and reset it.
    /// </summary>
    private static long UpdateCounter = 0;

    public enum DiskStatSubtype
    {
        None,
        TempFiles,
        InternetTempFiles,
        WindowsUpdateCache,
        MemoryDumps,
        ErrorReports,
        ThumbnailCache,
        SetupProtocolCache,
        IndexCache,
        RecycleBin
    }

    public enum DiskStatType
    {
        None,
        System,
        Programs,
        Temp,
        Users
    }

    public delegate bool StatusDelegate(KeyValuePair<DiskStatSubtype, string> file, long completeSize, long completeFiles);

    /// <summary>
    /// Intermediate reports leave State at its default, Running, and carry the running Space. The
    /// final reports from the system and programs scans set only the type and State, so their Space
    /// is 0 and must not replace the last total.
    /// </summary>
    public class ProgressState
    {
        public enum StateType
        {
            Running,
            Finished,
            Cancelled,
            Failed
        }

        public bool IsCancelled => State == StateType.Cancelled;
        public StateType State { get; set; }
        public DiskStatType DiskStatType { get; set; }
        public ulong Space { get; set; }
    }


    /// <summary>
    /// Walks one directory level per call: subdirectories recurse and files go to ProcessFileInfo.
    /// A failure inside a subdirectory, such as access denied, is swallowed and skips only that
    /// subtree. A failure enumerating the root passed in from Analyze propagates out of the scan.
    /// </summary>
    private static void AnalyzeInternal(KeyValuePair<DiskStatSubtype, string> path
        , DiskStatCategory category, IProgress<ProgressState>? progress, CancellationTokenSource? cancellationToken)
    {
        foreach (string fileEntry in Directory.EnumerateFileSystemEntries(path.Value, "*", SearchOption.TopDirectoryOnly))
        {
            // Checked before every entry, so cancellation takes effect within one entry. Each
            // recursion level returns in turn as it sees the same token.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            if (Directory.Exists(fileEntry))
            {
                try
                {
                    var pDirInfo = new DirectoryInfo(fileEntry);
                    // Reparse points such as junctions and symbolic links are not followed, so no
                    // tree is counted twice through a link and no link loop can recurse forever.
                    if (pDirInfo.Attributes.HasFlag(FileAttributes.ReparsePoint))
                        continue;
                    // Exclusion is an exact string match against the enumerated path, so an
                    // excluded path must be built from the same base path that enumeration starts
                    // from.
                    if (category.ExcludedPaths != null
                        && category.ExcludedPaths.Contains(fileEntry))
                    {
                        continue;
                    }

                    AnalyzeInternal(new KeyValuePair<DiskStatSubtype, string>(path.Key, fileEntry), category, progress, cancellationToken);
                }
                catch
                {
                }
            }
            else
            {
                ProcessFileInfo(new KeyValuePair<DiskStatSubtype, string>(path.Key, fileEntry), category, progress, cancellationToken);
            }
        }
        // Sends an unthrottled report each time a directory finishes, on top of the per-1000-file
        // reports.
        progress?.Report(new ProgressState()
        {
            DiskStatType = category.Type, Space = category.CategorySpace
        });
    }

    /// <summary>
    /// Adds the logical length (FileInfo.Length), not the size on disk. Reparse-point files return
    /// before the counter moves, so they neither count nor advance throttling.
    /// </summary>
    private static void ProcessFileInfo(KeyValuePair<DiskStatSubtype, string> file, DiskStatCategory category
        , IProgress<ProgressState>? progress, CancellationTokenSource? cancellationToken)
    {
        FileInfo pInfo = new FileInfo(file.Value);
        if (pInfo.Attributes.HasFlag(FileAttributes.ReparsePoint))
        {
            return;
        }

        var newSpace = (ulong)pInfo.Length;
        category.CategorySpace += newSpace;
        // Example: the first file sees counter 0 and reports. Files 2 to 1000 see 1 to 999 and
        // stay silent. File 1001 sees 1000, reports and resets. That gives one report per 1000
        // files.
        if (UpdateCounter % 1000 == 0)
        {
            UpdateCounter = 0;
            progress?.Report(new ProgressState()
            {
                DiskStatType = category.Type, Space = category.CategorySpace
            });
        }

        UpdateCounter++;
    }

    /// <summary>
    /// Directory roots are walked before single files. Cancellation is checked before each root and
    /// each file.
    /// </summary>
    private static void Analyze(DiskStatCategory category, IProgress<ProgressState>? progress, CancellationTokenSource? cancellationToken)
    {
        foreach (var path in category.Paths)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            AnalyzeInternal(path, category, progress, cancellationToken);
        }

        foreach (var file in category.Files)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            ProcessFileInfo(file, category, progress, cancellationToken);
        }
    }

    /// <summary>
    /// CategorySpace builds up over every path and file in the category as the scan runs, so each
    /// instance serves one scan.
    /// </summary>
    public class DiskStatCategory
    {
        public List<KeyValuePair<DiskStatSubtype, string>> Paths { get; set; } = new();
        public List<KeyValuePair<DiskStatSubtype, string>> Files { get; set; } = new();
        public DiskStatType Type { get; set; }
        /// <summary>
        /// Null means nothing is excluded; AnalyzeInternal checks for null before using it.
        /// </summary>
        public string[] ExcludedPaths { get; set; }
        public List<KeyValuePair<DiskStatSubtype, string>> FilePaths = new();
        public List<KeyValuePair<DiskStatSubtype, string>> DirectoryPaths = new();


        public ulong CategorySpace { get; set; }
    }

    /// <summary>
    /// Set to the AnalyzeTemp category before its scan starts, so readers see CategorySpace grow
    /// while that scan runs.
    /// </summary>
    public static DiskStatCategory tempCategory = null;

    /// <summary>
    /// Tags a path with subtype None; the overload below takes an explicit subtype.
    /// </summary>
    private static KeyValuePair<DiskStatSubtype, string> GetPath(string path)
    {
        return new(DiskStatSubtype.None, path);
    }

    private static KeyValuePair<DiskStatSubtype, string> GetPath(DiskStatSubtype type, string path)
    {
        return new(type, path);
    }

    private static void AnalyzePrograms(IProgress<ProgressState>? progress, CancellationTokenSource? cancellationToken)
    {
        var paths = new List<KeyValuePair<DiskStatSubtype, string>>()
        {
            new(DiskStatSubtype.None, Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))
            , new(DiskStatSubtype.None, Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86))
        };
        var category = new DiskStatCategory()
        {
            Paths = paths, Type = DiskStatType.Programs
        };
        Analyze(category, progress, cancellationToken);
        
        // Sent after Analyze returns. Cancelled is chosen when the token was cancelled at that
        // point, otherwise Finished.
        progress.Report(new ()
        {
            DiskStatType = DiskStatType.Programs, State = cancellationToken.IsCancellationRequested ? ProgressState.StateType.Cancelled : ProgressState.StateType.Finished
        });
    }


    /// <summary>
    /// Joins the high and low halves: high 1 and low 4096 give 4294967296 + 4096 = 4294971392. On
    /// the failure signal it falls back to the logical length. For a missing file that lookup
    /// throws, and the method returns 0.
    /// </summary>
    public static long GetFileSizeOnDisk(string file)
    {
        try
        {
            var info = new FileInfo(file);
            uint sizeOnDiskHigh;
            uint sizeOnDisk = GetCompressedFileSizeW(file, out sizeOnDiskHigh);

            if (sizeOnDisk == 0xFFFFFFFF && sizeOnDiskHigh == 0) //Some error occurred like File not found
                return info.Length;

            // sizeOnDiskHigh*2**32 + sizeOnDisk
            return ((long)sizeOnDiskHigh << 32) | sizeOnDisk;
        }
        catch (System.Exception exc)
        {
            return 0;
        }
    }

    /// <summary>
    /// Get BitLocker protection status for a volume using WMI.
    /// Returns: 0 = Unprotected, 1 = Protected, 2 = Locked, or null if no encryption metadata.
    /// </summary>
    private static string? GetProtectionStatus(char driveLetter)
    {
        try
        {
            // Ensure drive letter has colon (e.g., "C" → "C:")
            string deviceId = $"{driveLetter}:";

            // Query WMI for encryption status
            var searcher = new ManagementObjectSearcher(
                @"ROOT\CIMV2\Security\MicrosoftVolumeEncryption",
                $"SELECT * FROM Win32_EncryptableVolume WHERE DriveLetter='{deviceId}'"
            );

            // Returns the status of the first matching volume. With no match the loop does not run
            // and the method falls through to null. A value that is not a uint becomes null
            // through "as uint?".
            foreach (ManagementBaseObject mo in searcher.Get())
            {
                uint? status = mo["ProtectionStatus"] as uint?;
                return status?.ToString();
            }
        }
        catch (Exception exc)
        {
            Log?.Debug($"GetProtectionStatus: WMI query failed for drive '{driveLetter}': {exc.Message}");
        }

        return null; // No metadata or WMI access denied
    }

    /// <summary>
    /// True if drive is BitLocker-encrypted and currently locked (needs unlock before access).
    /// </summary>
    public static bool IsBitlockerLocked(char drive)
    {
        // Each call runs a new WMI query. If the query fails, the result is null, so the drive is
        // reported as not locked.
        return GetProtectionStatus(drive) is "2";
    }

    /// <summary>
    /// True if drive is BitLocker-encrypted but accessible (protected, not locked).
    /// </summary>
    public static bool IsBitlockerProtected(char drive)
    {
        return GetProtectionStatus(drive) is "1";
    }

    /// <summary>
    /// True if drive has any BitLocker encryption metadata (protected or locked).
    /// </summary>
    public static bool IsBitlockerEncrypted(char drive)
    {
        // Only protected or locked counts as encrypted; the encryption provider also lists
        // unencrypted volumes with status 0.
        return GetProtectionStatus(drive) is "1" or "2";
    }

    /// <summary>
    /// Counts the whole Windows folder tree, including its temp, update and dump folders, under the
    /// System type.
    /// </summary>
    private static void AnalyzeSystem(IProgress<ProgressState>? progress, CancellationTokenSource? cancellationToken)
    {
        var paths = new List<KeyValuePair<DiskStatSubtype, string>>()
        {
            new(DiskStatSubtype.None, Environment.GetFolderPath(Environment.SpecialFolder.Windows))
        };
        var category = new DiskStatCategory()
        {
            Paths = paths, Type = DiskStatType.System
        };
        Analyze(category, progress, cancellationToken);

        progress.Report(new ()
        {
            DiskStatType = DiskStatType.System, State = cancellationToken.IsCancellationRequested ? ProgressState.StateType.Cancelled : ProgressState.StateType.Finished
        });
    }

    /// <summary>
    /// AnalyzeTemp reads these switches when it is called. They are static, so every caller shares
    /// them.
    /// </summary>
    public static bool TemporaryInternetFiles = true;
    public static bool TemporaryFiles = true;
    public static bool WindowsUpdateCache = true;
    public static bool MemoryDumps = true;
    public static bool ErrorReports = true;
    public static bool ThumbnailCache = true;
    public static bool SetupProtocolFiles = true;
    public static bool IndexCache = true;
    public static bool RecycleBin = true;

    /// <summary> retrieves temp spaces of a drive
    /// Be aware: drive can be null
    /// </summary>
    /// <param name="drive">drive letter or null</param>
    public static void AnalyzeTemp(string? drive, IProgress<ProgressState>? progress, CancellationTokenSource? cancellationToken)
    {
        var paths = new List<KeyValuePair<DiskStatSubtype, string>>();
        var files = new List<KeyValuePair<DiskStatSubtype, string>>();
        // The parent of the current user's profile, so each of its subfolders is treated as one
        // user's profile.
        string usersPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "..");
        if (TemporaryFiles)
        {
            foreach (string directory in Directory.EnumerateDirectories(usersPath, "*", SearchOption.TopDirectoryOnly))
            {
                string tempPath = Path.Combine(directory, @"AppData\Local\Temp");
                if (Directory.Exists(tempPath))
                    paths.Add(GetPath(DiskStatSubtype.TempFiles, tempPath));
            }
            // Added without the existence check that the per-user temp folders get.
            string windowsTempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "temp");
            paths.Add(GetPath(DiskStatSubtype.TempFiles, windowsTempPath));
        }

        if (TemporaryInternetFiles)
        {
            foreach (string directory in Directory.EnumerateDirectories(usersPath, "*", SearchOption.TopDirectoryOnly))
            {
                string tempPath = Path.Combine(directory, @"AppData\Local\Microsoft\Windows\INetCache");
                if (Directory.Exists(tempPath))
                    paths.Add(GetPath(DiskStatSubtype.InternetTempFiles, tempPath));
            }
        }

        if (WindowsUpdateCache)
        {
            string updatePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"SoftwareDistribution\Download");
            if (Directory.Exists(updatePath))
                paths.Add(GetPath(DiskStatSubtype.WindowsUpdateCache, updatePath));
        }

        if (MemoryDumps)
        {
            string dumpPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Minidump");
            if (Directory.Exists(dumpPath))
                paths.Add(GetPath(DiskStatSubtype.MemoryDumps, dumpPath));
            dumpPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "LiveKernelReports");
            if (Directory.Exists(dumpPath))
                paths.Add(GetPath(DiskStatSubtype.MemoryDumps, dumpPath));
            // A single dump file goes into Files, not Paths, so ProcessFileInfo counts it
            // directly.
            string dumpFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "memory.dmp");
            if (File.Exists(dumpFile))
                files.Add(GetPath(DiskStatSubtype.MemoryDumps, dumpFile));
        }

        if (ErrorReports)
        {
            string reportPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Microsoft\Windows\WER\ReportArchive");
            if (Directory.Exists(reportPath))
                paths.Add(GetPath(DiskStatSubtype.ErrorReports, reportPath));
            reportPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Microsoft\Windows\WER\ReportQueue");
            if (Directory.Exists(reportPath))
                paths.Add(GetPath(DiskStatSubtype.ErrorReports, reportPath));
        
            foreach (string directory in Directory.EnumerateDirectories(usersPath, "*", SearchOption.TopDirectoryOnly))
            {
                reportPath = Path.Combine(directory, @"AppData\Local\Microsoft\Windows\WER\ReportArchive");
                if (Directory.Exists(reportPath))
                    paths.Add(GetPath(DiskStatSubtype.ErrorReports, reportPath));

                reportPath = Path.Combine(directory, @"AppData\Local\Microsoft\Windows\WER\ReportQueue");
                if (Directory.Exists(reportPath))
                    paths.Add(GetPath(DiskStatSubtype.ErrorReports, reportPath));
            }
        }

        if (ThumbnailCache)
        {
            foreach (string directory in Directory.EnumerateDirectories(usersPath, "*", SearchOption.TopDirectoryOnly))
            {
                string thumbsFile = Path.Combine(directory, @"AppData\Local\iconcache.db");
                if (File.Exists(thumbsFile))
                    files.Add(GetPath(DiskStatSubtype.ThumbnailCache, thumbsFile));
            }
        }

        // With a null drive, every fixed drive's recycle bin is included. With a drive given, it
        // is combined as passed, e.g. "D:\" gives "D:\$Recycle.bin", with no type or lock check.
        if (RecycleBin)
        {
            if (drive == null) // include all fixed drives
            {
                var allDrives = DriveInfo.GetDrives();
                foreach (DriveInfo driveInfo in allDrives)
                {
                    // Locked BitLocker volumes are skipped because their contents cannot be read.
                    // Name is a root like "C:\", so Name[0] is the drive letter.
                    if (driveInfo.DriveType == DriveType.Fixed && !IsBitlockerLocked(driveInfo.Name[0]))
                    {
                        paths.Add(GetPath(DiskStatSubtype.RecycleBin, Path.Combine(driveInfo.Name, @"$Recycle.bin")));
                    }
                }
            }
            else
            {
                paths.Add(GetPath(DiskStatSubtype.RecycleBin, Path.Combine(drive, @"$Recycle.bin")));
            }
        }

        var category = new DiskStatCategory()
        {
            Paths = paths, Files = files, Type = DiskStatType.Temp
        };
        tempCategory = category;
        // Runs on the calling thread and sends no final Finished or Cancelled report, unlike the
        // system and programs scans.
        Analyze(category, progress, cancellationToken);
    }

    /// <summary>
    /// Scans every profile folder and common application data. Each profile's Temp folder is
    /// excluded so temp space is not counted under users. Exclusions are built from the same
    /// profile parent the scan starts from, so the exact-match check in AnalyzeInternal can hit
    /// them.
    /// </summary>
    private static void AnalyzeUsers(IProgress<ProgressState>? progress, CancellationTokenSource? cancellationToken)
    {
        var excludePaths = new List<string>();
        string userPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "..");
        foreach (string directory in Directory.EnumerateDirectories(userPath, "*", SearchOption.TopDirectoryOnly))
        {
            string tempPath = Path.Combine(directory, @"AppData\Local\Temp");
            if (Directory.Exists(tempPath))
                excludePaths.Add(tempPath);
        }
        var category = new DiskStatCategory()
        {
            Type = DiskStatType.Users
            , ExcludedPaths = excludePaths.ToArray()
            , Paths =
            {
                GetPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "..")),
                GetPath(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData))
            }
        };
        Analyze(category, progress, cancellationToken);
    }
}
