/*
 * Holds the folder where database files are kept and lists the .oods files in it, sorted by name.
 * Only file names are returned, not full paths, and the folder is read again on every access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelsaRa.DiskStat.FileSystem
{
    public static class Config
    {
        public static String DatabasePath { get; set; } = String.Empty;

        public const String DatabaseFilenameExtension = "oods";

        /// <summary>
        /// An empty DatabasePath makes the DirectoryInfo constructor throw, and a missing folder
        /// makes GetFiles throw.
        /// </summary>
        public static List<String> DatabaseFiles
        {
            get
            {
                List<String> files = new List<String>();
                DirectoryInfo di = new DirectoryInfo(DatabasePath);
                FileInfo[]? fis = di.GetFiles("*.oods");
                foreach (FileInfo fi in fis.OrderBy(p => p.Name))
                { files.Add(fi.Name); }
                return files;
            }
        }
    }
}
