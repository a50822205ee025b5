/*
 * Tells whether a named pipe on the local machine has an instance ready by calling WaitNamedPipe
 * through P/Invoke, so a caller can check before it connects.
 */
using System.Runtime.InteropServices;

namespace MelsaRa.DiskImage.Shared.Logic.Communication.Pipe
{
    internal static class NamedPipeCheck
    {
        private const int ERROR_FILE_NOT_FOUND = 2;

        [DllImport("kernel32.dll", EntryPoint = "WaitNamedPipe", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool WaitNamedPipe(string lpNamedPipeName, uint nTimeOut);

        internal static bool PipeExists(string pipeName)
        {
            string fullPath = @"\\.\pipe\" + pipeName;
            // Any false result, whether the pipe is missing or all its instances are busy, counts
            // as no pipe.
            if (!WaitNamedPipe(fullPath, 0))
            {
                Marshal.GetLastWin32Error();
                return false;
            }
            return true;
        }
    }
}
