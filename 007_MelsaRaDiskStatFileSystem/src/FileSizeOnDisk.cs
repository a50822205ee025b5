using Microsoft.Win32.SafeHandles;
using MelsaRa.Shared.Lib.Base.FileEx;
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using static MelsaRa.DiskStat.FileSystem.NativeMethods;

namespace MelsaRa.DiskStat.FileSystem
{
    public static class FileSizeOnDisk
    {
        /// <summary>
        /// Holds the cluster size per root path, filled on first request. A failed lookup is cached
        /// as 1 (sizes are then not rounded), so that path is not queried again.
        /// </summary>
        private static ConcurrentDictionary<string, uint> ClusterSizeMapping = new ConcurrentDictionary<string, uint>();
        //======================================================================

        private static uint GetClusterSize(string drive)
        {
            // A null or empty root returns 0 without calling Windows.
            if ((drive == null) || string.IsNullOrEmpty(drive))
            {
                return 0;
            }

            uint clusterSize;
            if (!ClusterSizeMapping.TryGetValue(drive, out clusterSize))
            {
                int result = GetDiskFreeSpaceW(drive, out uint sectorsPerCluster, out uint bytesPerSector, out _, out _);
                // Cluster size is sectors per cluster times bytes per sector, for example 8 × 512
                // = 4096.
                clusterSize = result == 0 ? 1 : sectorsPerCluster * bytesPerSector;

                // If another thread added the path first, its value is kept and this one is only
                // returned to the current caller.
                ClusterSizeMapping.TryAdd(drive, clusterSize);
            }

            return clusterSize;
        }
        //======================================================================
        
        /// <summary>
        /// Gets the size the specified file occupies on disk.
        /// </summary>
        /// <param name="nativeFile">The file.</param>
        /// <param name="useGetFileInformationByHandleEx">Whether small files are measured through their file handle.</param>
        /// <returns>The size on disk in bytes.</returns>
        public static long Get(NativeFile nativeFile, bool useGetFileInformationByHandleEx)
        {             
            try
            {    
                // Files whose content is held online only, and zero-length files, count as 0.
                if (nativeFile == null || nativeFile.IsAvailableOnlineOnly || nativeFile.Size == 0)
                {
                    return 0;
                }  
                  
                uint clusterSize = GetClusterSize(nativeFile.RootPath);

                // For compressed or sparse files the logical size overstates the space used.
                // Windows is asked for the size actually stored, which is then rounded up to whole
                // clusters.
                if (nativeFile.IsCompressed || nativeFile.IsSparseFile)
                {
                    uint low = GetCompressedFileSizeW(nativeFile.FullPath, out uint high);
                    // The size comes back split into two 32-bit halves and is joined here into one
                    // 64-bit value.
                    long size = ((long)high << 32) | low;
                    // This rounds up to whole clusters. For example, 5000 bytes with 4096-byte
                    // clusters gives (5000 + 4095) / 4096 × 4096 = 8192.
                    return (size + clusterSize - 1) / clusterSize * clusterSize;
                }
                else
                {
                    // Files under 900 bytes take a separate path. If
                    // useGetFileInformationByHandleEx is false, they fall through and report 0.
                    if (nativeFile.Size < 900)
                    {
                        long size;
                        if (useGetFileInformationByHandleEx)
                        {
                            using SafeFileHandle shareFileHandle = GetFileHandle(nativeFile.FullPath);
                            size = 0;

                            if (GetFileInformationByHandleEx(shareFileHandle.DangerousGetHandle(), FILE_INFO_BY_HANDLE_CLASS.FileStandardInfo,
                                out FILE_STANDARD_INFO fileStandard, (uint)Marshal.SizeOf<FILE_STANDARD_INFO>()))
                            {
                                // 900 Byte files will return 0 size when they definently occupy at least one cluster.
                                // You can also create a huge empty file which occupies no space (sparse files).
                                // Therefore we must test for small files.
                                size = fileStandard.AllocationSize.ToInt64() < clusterSize ? 0 : fileStandard.AllocationSize.ToInt64();
                            }
                            else
                            {
                                // If the handle query fails, the logical size is rounded up to
                                // whole clusters instead, so 300 bytes becomes 4096.
                                size = nativeFile.Size;
                                size = (size + clusterSize - 1) / clusterSize * clusterSize;
                            }

                            return size;  
                        }                         
                    }
                    else
                    {
                        // From 900 bytes up, the logical size is rounded up to whole clusters. For
                        // example, 10000 bytes at 4096 gives 12288.
                        var fileSize = nativeFile.Size;
                        return (fileSize + clusterSize - 1) / clusterSize * clusterSize;
                    }
                    
                }


                return 0L;
            }
            catch
            {
                throw;
            }

        }

        private static SafeFileHandle GetFileHandle(string path)
        {
            // BackupSemantics lets the handle open directories as well as files. Read sharing
            // makes the open fail while another handle has the file open for writing.
            return CreateFile(path, EFileAccess.FILE_GENERIC_READ, EFileShare.Read, IntPtr.Zero, ECreationDisposition.OpenExisting, EFileAttributes.BackupSemantics, IntPtr.Zero);
        }

    }
}
