/*
 * Produces AbstractFile nodes for the entries under one parent object. On each Find call it picks
 * a source by the kind of the parent's root volume: virtual, disk image, disk backup, or otherwise
 * the native file system. The chosen enumerator is created on first use and kept in a field, so
 * repeated Find calls reuse the same enumerator object; a null result means it returned nothing.
 * Dispose releases the native and virtual enumerators held in those fields.
 */
using System;

namespace MelsaRa.DiskStat.FileSystem
{
    public class AbstractFiles : IDisposable
    {
        private AbstractObject Parent { get; set; }
        /// <summary>
        /// Only the native enumerator receives this flag, and only the virtual enumerator receives
        /// ReadAhead.
        /// </summary>
        private Boolean UseGetFileInformationByHandleEx = false;
        private Boolean ReadAhead = false;
        private NativeFiles NativeFiles = null;
        private VirtualFiles VirtualFiles = null;
        private DiskImageFiles DiskImageFiles = null;
        private DiskBackupFiles DiskBackupFiles = null;

        public AbstractFiles(AbstractObject parent, Boolean useGetFileInformationByHandleEx, Boolean readAhead)
        {
            this.Parent = parent;
            this.UseGetFileInformationByHandleEx = useGetFileInformationByHandleEx;
            this.ReadAhead = readAhead;
        }

        private Boolean Disposed = false;
        ~AbstractFiles()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The Disposed guard makes a second call a no-op. On the finalizer path (disposing false)
        /// no member objects are touched, and only the flag is set.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (Disposed) return;
            if (disposing)
            {
                if (this.NativeFiles != null)
                    this.NativeFiles.Dispose();
                if (this.VirtualFiles != null)
                    this.VirtualFiles.Dispose();
            }
            Disposed = true;
        }

        /// <summary>
        /// The root volume is found by walking up the parent chain. If the parent is null or has no
        /// volume ancestor, all three tests are false and the native branch runs.
        /// </summary>
        public AbstractFile Find()
        {
            if (this.Parent?.RootVolume?.IsVirtual == true)
                return FindVirtual();
            else if (this.Parent?.RootVolume?.IsImageDriveOrContainer == true)
                return FindDiskImage();
            else if (this.Parent?.RootVolume?.IsBackupDriveOrContainer == true)
                return FindDiskBackup();
            else
                return FindNative();
        }

        private AbstractFile? FindNative()
        {
            // The native enumerator is built from the parent's full path, which is null when there
            // is no parent.
            if (this.NativeFiles == null)
                this.NativeFiles = new NativeFiles(this.Parent?.FullPath, this.UseGetFileInformationByHandleEx);
            NativeFile? nf = this.NativeFiles.Find();
            if (nf == null) return null;
            // The entry's IsDirectory decides whether the node is typed Folder or File. The other
            // three Find methods apply the same rule.
            AbstractFile af = new AbstractFile(nf.IsDirectory ? AbstractObjectType.Folder : AbstractObjectType.File, this.Parent, nf);
            return af;
        }

        private AbstractFile? FindVirtual()
        {
            if (this.VirtualFiles == null)
                this.VirtualFiles = new VirtualFiles(this.Parent, this.ReadAhead);
            VirtualFile? nf = this.VirtualFiles.Find();
            if (nf == null) return null;
            AbstractFile af = new AbstractFile(nf.IsDirectory ? AbstractObjectType.Folder : AbstractObjectType.File, this.Parent, nf);
            return af;
        }

        private AbstractFile? FindDiskImage()
        {
            if (this.DiskImageFiles == null)
                this.DiskImageFiles = new DiskImageFiles(this.Parent);
            DiskImageFile? nf = this.DiskImageFiles.Find();
            if (nf == null) return null;
            AbstractFile af = new AbstractFile(nf.IsDirectory ? AbstractObjectType.Folder : AbstractObjectType.File, this.Parent, nf);
            return af;
        }

        private AbstractFile? FindDiskBackup()
        {
            if (this.DiskBackupFiles == null)
                this.DiskBackupFiles = new DiskBackupFiles(this.Parent);
            DiskBackupFile? nf = this.DiskBackupFiles.Find();
            if (nf == null) return null;
            AbstractFile af = new AbstractFile(nf.IsDirectory ? AbstractObjectType.Folder : AbstractObjectType.File, this.Parent, nf);
            return af;
        }

        /// <summary>
        /// Looks up a single path on the native file system alone, whatever the parent's volume
        /// kind and without the stored enumerators. Returns null when nothing is found.
        /// </summary>
        public static AbstractFile FindOneFile(String fullPath, AbstractObject parent, Boolean useGetFileInformationByHandleEx)
        {
            NativeFile nf = NativeFiles.FindOneFile(fullPath, useGetFileInformationByHandleEx);
            if (nf == null) return null;
            AbstractFile af = new AbstractFile(nf.IsDirectory ? AbstractObjectType.Folder : AbstractObjectType.File, parent, nf);
            return af;
        }
    }
}
