/*
 * Hands out the entries of one backup folder, one per call. On its first call, Find reads the
 * folder through DiskBackupProcessing on the parent's root volume file system and keeps the result
 * in a stack. Each call pops one entry, and Find returns null once the stack is empty or when no
 * file system is available. Dispose only drops the stack reference.
 */
using MelsaRa.DiskStat.FileSystem.DiskImage;
using System;
using System.Collections.Generic;

namespace MelsaRa.DiskStat.FileSystem
{
    public class DiskBackupFiles : IDisposable
    {
        private readonly AbstractObject Parent;
        private bool Disposed = false;

        private Stack<DiskBackupFile> DiskBackupFileList = null!;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiskBackupFiles"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public DiskBackupFiles(AbstractObject parent)
        {
            this.Parent = parent;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="DiskBackupFiles"/> class.
        /// </summary>
        ~DiskBackupFiles()
        {
            Dispose(false);
        }
        //=====================================================================

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        //=====================================================================

        protected virtual void Dispose(bool disposing)
        {
            if (Disposed) return;

            if (disposing)
            {
                if (DiskBackupFileList != null)
                {
                    DiskBackupFileList = null!;
                }
            }

            Disposed = true;
        }
        //=====================================================================

        /// <summary>
        /// Gets the disk image file.
        /// </summary>
        public DiskBackupFile Find()
        {
            // The folder is read at most once while the stack exists: an empty result stays
            // non-null, so later calls do not read it again.
            if ((DiskBackupFileList == null) && (Parent?.RootVolume?.VolumeFilesystem != null))
            {
                var processing = new DiskBackupProcessing(Parent.RootVolume.VolumeFilesystem);
                DiskBackupFileList = processing.ReadFolder(Parent.ObjectID);
            }

            DiskBackupFile? diskBackupFile = null;

            if (DiskBackupFileList?.Count > 0)
            {
                // Entries come out in the reverse of the order ReadFolder pushed them.
                diskBackupFile = DiskBackupFileList.Pop();
            }

            return diskBackupFile!;
        }
    }
}
