/*
 * Local paths are checked directly. Network paths are checked on a background task with a time
 * limit. A blank path counts as absent.
 */
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskImage.Shared.Logic.Network
{
    /// <summary>
    /// File.Exists that does not hang on an unreachable network path.
    /// </summary>
    public static class NetworkAwareFile
    {
        private static readonly TimeSpan NetworkTimeout = TimeSpan.FromSeconds(5);

        public static bool Exists(string? path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;
            if (!path.IsNetworkPath())
                return File.Exists(path);
            var check = Task.Run(() => File.Exists(path));
            // After five seconds the answer is false, and the abandoned check keeps running.
            return check.Wait(NetworkTimeout) && check.Result;
        }
    }
}
