using MelsaRa.DiskImage.EAL.Lib;
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace MelsaRa.DiskStat.FileSystem
{
    internal static class DiskImageEngine
    {
        private static Thread DiskImageInitThread = null!;
        /// <summary>
        /// Gets or sets the disk image eal.
        /// </summary>
        /// <value>
        /// The disk image eal.
        /// </value>
        public static DiskImageEAL DiskImageEAL { get; set; } = null!;

        /// <summary>
        /// Gets or sets a value indicating whether [disk image initialized].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disk image initialized]; otherwise, <c>false</c>.
        /// </value>
        public static bool DiskImageInitialized { get; set; }

        /// <summary>
        /// Each call replaces DiskImageEAL with a new instance. The caller blocks on Join until the
        /// thread has set DiskImageInitialized.
        /// </summary>
        public static void Start()
        {
            // Run DiskImage initialization on a background thread
            ExceptionDispatchInfo? initError = null;
            DiskImageInitThread = new Thread(() =>
            {
                try
                {
                    DiskImageEAL = new DiskImageEAL(null, null);
                    DiskImageInitialized = true;
                }
                catch (Exception ex)
                {
                    initError = ExceptionDispatchInfo.Capture(ex);
                }
            });

            DiskImageInitThread.Start();
            DiskImageInitThread.Join(); // Wait for initialization to complete
            initError?.Throw();
        }
    }
}
