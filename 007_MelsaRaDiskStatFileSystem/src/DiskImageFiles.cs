/*
 * Hands out the entries of one image folder, one per call. On its first call, Find reads the
 * folder through DiskImageProcessing on the parent's root volume file system and stores the
 * entries in a stack. Each call pops one entry, and Find returns null when the stack is empty or
 * no file system exists. Dispose only releases the stack reference.
 */
using MelsaRa.DiskStat.FileSystem.DiskImage;
using MelsaRa.Shared.Lib.Base.Logging;
using System;
using System.Collections.Generic;
using System.IO;

namespace MelsaRa.DiskStat.FileSystem
{
    public class DiskImageFiles : IDisposable
    {
        private readonly AbstractObject Parent;
        private bool Disposed = false;

        private Stack<DiskImageFile> DiskImageFileList = null!;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiskImageFiles"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public DiskImageFiles(AbstractObject parent)
        {
            this.Parent = parent;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="DiskImageFiles"/> class.
        /// </summary>
        ~DiskImageFiles()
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
                if (DiskImageFileList != null)
                {
                    DiskImageFileList = null!;
                }
            }

            Disposed = true;
        }
        //=====================================================================

        /// <summary>
        /// Gets the disk image file.
        /// </summary>
        public DiskImageFile Find()
        {
            // The folder is read once. A read that yields an empty stack stays non-null, so it is
            // not repeated.
            if ((DiskImageFileList == null) && (Parent?.RootVolume?.VolumeFilesystem != null))
            {
                // The root volume's exclusion list is applied only when the parent is an image
                // drive or container; otherwise null is passed.
                var processing = new DiskImageProcessing(Parent.RootVolume.VolumeFilesystem, 
                    Parent.IsImageDriveOrContainer ? Parent?.RootVolume?.ExclusionList : null);
                // The folder is addressed by object ID plus a path relative to the root volume,
                // which is empty for a volume itself. For example, root X:\ and parent X:\Users\a
                // give Users\a.
                DiskImageFileList = processing.ReadFolder(Parent.ObjectID, Parent.IsVolume ? string.Empty : Path.GetRelativePath(Parent.RootVolume.FullPath, Parent.FullPath));
            }

            DiskImageFile? diskImageFile = null;

            if (DiskImageFileList?.Count > 0)
            {
                diskImageFile = DiskImageFileList.Pop();
            }

            return diskImageFile!;
        }
    }
}
