using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MelsaRa.DiskStat.FileSystem.Support;

/// <summary>
/// Wraps the shell32 SHFileOperation call. The int it returns is not inspected, so a true result
/// from these methods means the call was made, not that every file was handled.
/// </summary>
public class ShellFileOperation
{
    /// <summary>
    /// File Operation Function Type for SHFileOperation
    /// </summary>
    public enum FileOperationType : uint
    {
        /// <summary>
        /// Move the objects
        /// </summary>
        FO_MOVE = 0x0001,

        /// <summary>
        /// Copy the objects
        /// </summary>
        FO_COPY = 0x0002,

        /// <summary>
        /// Delete (or recycle) the objects
        /// </summary>
        FO_DELETE = 0x0003,

        /// <summary>
        /// Rename the object(s)
        /// </summary>
        FO_RENAME = 0x0004,
    }

    /// <summary>
    /// File Operation Flags for SHFileOperation
    /// </summary>
    [Flags]
    public enum FileOperationFlags : ushort
    {
        /// <summary>
        /// Do not show a dialog during the process
        /// </summary>
        FOF_SILENT = 0x0004,

        /// <summary>
        /// Do not ask the user to confirm selection
        /// </summary>
        FOF_NOCONFIRMATION = 0x0010,

        /// <summary>
        /// Delete the file to the recycle bin.  (Required flag to send a file to the bin
        /// </summary>
        FOF_ALLOWUNDO = 0x0040,

        /// <summary>
        /// Show the progress bar
        /// </summary>
        FOF_SIMPLEPROGRESS = 0x0100,

        /// <summary>
        /// Don't show any errors
        /// </summary>
        FOF_NOERRORUI = 0x0400,

        /// <summary>
        /// Warn if files would be deleted permanently instead of recycled
        /// </summary>
        FOF_WANTNUKEWARNING = 0x4000,
        /// <summary>
        /// The destination specifies multiple files
        /// </summary>
        FOF_MULTIDESTFILES = 0x0001,
        /// <summary>
        /// Not used
        /// </summary>
        FOF_CONFIRMMOUSE = 0x0002,
        /// <summary>
        /// Rename if file already exists
        /// </summary>
        FOF_RENAMEONCOLLISION = 0x0008,
        /// <summary>
        /// Fill in SHFILEOPSTRUCT.hNameMappings
        /// Must be freed using SHFreeNameMappings
        /// </summary>
        FOF_WANTMAPPINGHANDLE = 0x0020,
        /// <summary>
        /// On *.*, do only files
        /// </summary>
        FOF_FILESONLY = 0x0080,
        /// <summary>
        /// Don't ask the user before creating a new directory
        /// </summary>
        FOF_NOCONFIRMMKDIR = 0x0200,
        /// <summary>
        /// Don't copy NT file Security Attributes.
        /// </summary>
        FOF_NOCOPYSECURITYATTRIBS = 0x0800,
    }

    /// <summary>
    /// SHFILEOPSTRUCT for SHFileOperation from COM
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    private struct SHFILEOPSTRUCT
    {
        public IntPtr hwnd;
        /// <summary>
        /// The native wFunc field is 4 bytes wide, so the enum is marshalled as U4 to keep the
        /// fields after it at the right offsets.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public FileOperationType wFunc;
        public string pFrom;
        public string pTo;
        /// <summary>
        /// The native fFlags field is a WORD, which is why FileOperationFlags is based on ushort.
        /// </summary>
        public FileOperationFlags fFlags;
        [MarshalAs(UnmanagedType.Bool)]
        public bool fAnyOperationsAborted;
        public IntPtr hNameMappings;
        public string lpszProgressTitle;
    }

    [DllImport("shell32.dll", CharSet = CharSet.Auto)]
    private static extern int SHFileOperation(ref SHFILEOPSTRUCT FileOp);

    private static bool Send(FileOperationType type, FileOperationFlags flags, List<string> paths, string? targetPath = null)
    {
        try
        {
            // A null or empty list returns false without calling the shell.
            if (paths == null || paths.Count == 0) { return false; }
            // pFrom must be a double-null-terminated list: every path ends in \0 and one more \0
            // closes the list. For "a" and "b" this builds "a\0b\0\0".
            string mPaths = "";
            foreach (string s in paths)
            { mPaths += s + "\0"; }
            // Without this closing terminator the shell would read on past the last path.
            mPaths += "\0";

            SHFILEOPSTRUCT sf = new SHFILEOPSTRUCT()
            {
                wFunc = type,
                pFrom = mPaths,
                fFlags = flags
            };
            // pTo also needs two terminators. The marshaller adds one and this "\0" supplies the
            // second.
            if (targetPath != null)
            { sf.pTo = targetPath + "\0"; }

            SHFileOperation(ref sf);

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static bool MoveToRecycleBin(string path)
    { return MoveToRecycleBin(new List<string>() { path }); }

    public static bool MoveToRecycleBin(List<string> paths)
    {
        // FOF_ALLOWUNDO is what sends items to the recycle bin. FOF_WANTNUKEWARNING asks the user
        // before deleting any item that cannot be recycled.
        return Send(ShellFileOperation.FileOperationType.FO_DELETE, FileOperationFlags.FOF_ALLOWUNDO | FileOperationFlags.FOF_WANTNUKEWARNING, paths);
    }

    public static bool Copy(List<string> paths, string targetPath)
    {
        // When a name already exists at the target, the shell gives the new copy a different name
        // instead of overwriting it.
        return Send(ShellFileOperation.FileOperationType.FO_COPY, FileOperationFlags.FOF_RENAMEONCOLLISION, paths, targetPath);
    }

    public static bool Move(List<string> paths, string targetPath)
    {
        return Send(ShellFileOperation.FileOperationType.FO_MOVE, FileOperationFlags.FOF_RENAMEONCOLLISION, paths, targetPath);
    }

    private static bool deleteFile(string path, ShellFileOperation.FileOperationFlags flags)
    {
        try
        {
            SHFILEOPSTRUCT sf = new SHFILEOPSTRUCT()
            {
                wFunc = ShellFileOperation.FileOperationType.FO_DELETE,
                pFrom = path + '\0' + '\0',
                fFlags = flags
            };

            SHFileOperation(ref sf);

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static bool DeleteCompletelySilent(string path)
    {
        // There is no dialog, confirmation or error UI. FOF_ALLOWUNDO is absent, so the delete
        // does not go through the recycle bin.
        return deleteFile(path, FileOperationFlags.FOF_SILENT | FileOperationFlags.FOF_NOCONFIRMATION | FileOperationFlags.FOF_NOERRORUI);
    }



    public static bool OpenFile(string path)
    {
        try
        {
            // Check if the file exists as-is
            bool exists = File.Exists(path);
            
            // If path is long (>= 260 chars) and we couldn't find it, try adding \\?\ prefix
            if (!exists && path.Length >= 260 && !path.StartsWith(@"\\?\"))
            {
                // The \\?\ form is used only for the existence test. File.Exists returns false
                // instead of throwing for paths it cannot read.
                string longPath = @"\\?\" + Path.GetFullPath(path);
                exists = File.Exists(longPath);
            }
            
            if (exists)
            {
                // With UseShellExecute and the "open" verb, the handler registered for the file
                // type opens the file, not the file run as a process.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = path,
                    UseShellExecute = true,
                    Verb = "open"
                };

                Process.Start(startInfo);
                return true;
            }
        }
        catch (Exception)
        {
            // Any exception from path handling or from starting the process is reported as false.
            return false;
        }
        return false;
    }
}
