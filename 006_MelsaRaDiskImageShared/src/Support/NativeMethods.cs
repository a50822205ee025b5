/*
 * P/Invoke declarations for the shell32 known-folder path lookup and the kernel32 execution state
 * that PowerManagementHelper calls.
 */
using System.Runtime.InteropServices;

namespace MelsaRa.DiskImage.Shared.Support
{
    internal static class NativeMethods
    {
        [DllImport("shell32.dll")]
        internal static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, nint hToken, out nint pszPath);

        [DllImport("kernel32.dll")]
        internal static extern uint SetThreadExecutionState(uint esFlags);
    }
}
