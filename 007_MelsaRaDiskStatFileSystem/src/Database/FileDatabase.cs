using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace MelsaRa.DiskStat.FileSystem.Database
{
    /// <summary>
    /// A saved disk analysis (*.oods), read straight from the file. Tables:
    /// volume (name, volume_label, drive_type, is_ready, total_size, available_free_space, serial_no,
    /// machine_name, network_share, network_path, date_created);
    /// folder (id, parent_id, full_path, name, creation_time, last_write_time, attributes, size, size_on_disk);
    /// file (id, folder_id, name, creation_time, last_write_time, attributes, size, size_on_disk).
    /// Paths are Windows paths; lookups ignore the kind of separator and trailing separators.
    /// </summary>
    public class FileDatabase : DatabaseBase
    {
        public FileDatabase(string fullPath) : base(fullPath)
        {
        }

        public IEnumerable<VirtualDrive> FindVolumes()
        {
            var drives = new List<VirtualDrive>();
            using var command = Connection.CreateCommand();
            command.CommandText = $"SELECT * FROM {TABLE_VOLUME}";
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                DateTime created = SafeGetDateTime(reader, "date_created");
                drives.Add(new VirtualDrive
                {
                    Name = SafeGetString(reader, "name"),
                    VolumeLabel = SafeGetString(reader, "volume_label"),
                    DriveType = (DriveType)SafeGetLong(reader, "drive_type"),
                    IsReady = SafeGetLong(reader, "is_ready") != 0,
                    TotalSize = SafeGetLong(reader, "total_size"),
                    AvailableFreeSpace = SafeGetLong(reader, "available_free_space"),
                    SerialNo = SafeGetString(reader, "serial_no"),
                    MachineName = SafeGetString(reader, "machine_name"),
                    NetworkShare = SafeGetString(reader, "network_share"),
                    NetworkPath = SafeGetString(reader, "network_path"),
                    DateCreated = created == DateTime.MinValue ? null : created,
                });
            }
            return drives;
        }

        /// <summary>
        /// The sub-folders and files of the folder, or an empty stack when the folder is not stored.
        /// </summary>
        public Stack<VirtualFile> ReadFolder(string fullPath)
        {
            var files = new Stack<VirtualFile>();
            long folderId = FindFolderId(fullPath);
            if (folderId < 0)
            {
                return files;
            }
            using var command = ChildrenCommand(folderId, -1);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                files.Push(ReadEntry(reader, fullPath));
            }
            return files;
        }

        /// <summary>
        /// The stored file or folder with this full path, or null.
        /// </summary>
        public VirtualFile? FindOneFile(string fullPath)
        {
            string key = Normalize(fullPath);
            int split = key.LastIndexOf('\\');
            if (split < 0)
            {
                return null;
            }
            long folderId = FindFolderId(key.Substring(0, split));
            using var command = Connection.CreateCommand();
            command.CommandText = $"SELECT name, creation_time, last_write_time, attributes | 16 AS attributes, size, size_on_disk FROM {TABLE_FOLDER} " +
                                  $"WHERE rtrim(replace(full_path, '/', '\\'), '\\') = @key COLLATE NOCASE " +
                                  $"UNION ALL SELECT name, creation_time, last_write_time, attributes, size, size_on_disk FROM {TABLE_FILE} " +
                                  $"WHERE folder_id = @folder AND name = @name COLLATE NOCASE LIMIT 1";
            command.Parameters.AddWithValue("@key", key);
            command.Parameters.AddWithValue("@folder", folderId);
            command.Parameters.AddWithValue("@name", key.Substring(split + 1));
            using var reader = command.ExecuteReader();
            return reader.Read() ? ReadEntry(reader, key.Substring(0, split + 1)) : null;
        }

        /// <summary>
        /// The id of the stored folder, or -1.
        /// </summary>
        internal long FindFolderId(string fullPath)
        {
            using var command = Connection.CreateCommand();
            command.CommandText = $"SELECT id FROM {TABLE_FOLDER} WHERE rtrim(replace(full_path, '/', '\\'), '\\') = @key COLLATE NOCASE LIMIT 1";
            command.Parameters.AddWithValue("@key", Normalize(fullPath));
            object? id = command.ExecuteScalar();
            return id is long value ? value : -1;
        }

        /// <summary>
        /// The folder's sub-folders (first) and files, by name; with index >= 0 only that one entry.
        /// </summary>
        internal SqliteCommand ChildrenCommand(long folderId, int index)
        {
            var command = Connection.CreateCommand();
            command.CommandText = $"SELECT 0 AS kind, name, creation_time, last_write_time, attributes | 16 AS attributes, size, size_on_disk FROM {TABLE_FOLDER} WHERE parent_id = @id " +
                                  $"UNION ALL SELECT 1 AS kind, name, creation_time, last_write_time, attributes, size, size_on_disk FROM {TABLE_FILE} WHERE folder_id = @id " +
                                  "ORDER BY kind, name" + (index >= 0 ? " LIMIT 1 OFFSET @index" : string.Empty);
            command.Parameters.AddWithValue("@id", folderId);
            command.Parameters.AddWithValue("@index", index);
            return command;
        }

        internal VirtualFile ReadEntry(SqliteDataReader reader, string parentFolder)
        {
            return new VirtualFile
            {
                ParentFolderFullname = parentFolder,
                Name = SafeGetString(reader, "name"),
                CreationTime = SafeGetDateTime(reader, "creation_time"),
                LastWriteTime = SafeGetDateTime(reader, "last_write_time"),
                FileAttributes = (FileAttributes)SafeGetLong(reader, "attributes"),
                Size = SafeGetLong(reader, "size"),
                SizeOnDisk = SafeGetLong(reader, "size_on_disk"),
            };
        }

        /// <summary>
        /// "C:\/Users/" (Path.Combine off Windows) gives "C:\Users".
        /// </summary>
        private static string Normalize(string? path)
        {
            string key = (path ?? string.Empty).Replace('/', '\\');
            while (key.Contains("\\\\"))
            {
                key = key.Replace("\\\\", "\\");
            }
            return key.TrimEnd('\\');
        }
    }
}
