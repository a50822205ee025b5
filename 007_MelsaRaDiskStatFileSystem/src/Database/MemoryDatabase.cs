using System;
using Microsoft.Data.Sqlite;

namespace MelsaRa.DiskStat.FileSystem.Database
{
    /// <summary>
    /// A copy in memory of a volume's saved analysis, read once by ReadToMemory and then browsed
    /// folder by folder, one entry per ReadFile call.
    /// </summary>
    public class MemoryDatabase : FileDatabase
    {
        private readonly AbstractVolume Volume;

        public MemoryDatabase(AbstractVolume volume) : base(":memory:")
        {
            Volume = volume;
        }

        public void ReadToMemory()
        {
            var source = new SqliteConnectionStringBuilder { DataSource = Volume.DatabasePath, Mode = SqliteOpenMode.ReadOnly };
            using var file = new SqliteConnection(source.ToString());
            file.Open();
            file.BackupDatabase(Connection);
        }

        /// <summary>
        /// The id of the stored folder, or -1.
        /// </summary>
        public new long ReadFolder(string fullPath) => FindFolderId(fullPath);

        /// <summary>
        /// The entry at index (sub-folders first, then files, by name) of the folder, or null past the end.
        /// </summary>
        public VirtualFile? ReadFile(long folderId, int index)
        {
            if (folderId < 0 || index < 0)
            {
                return null;
            }
            using var pathCommand = Connection.CreateCommand();
            pathCommand.CommandText = $"SELECT full_path FROM {TABLE_FOLDER} WHERE id = @id";
            pathCommand.Parameters.AddWithValue("@id", folderId);
            string parent = pathCommand.ExecuteScalar() as string ?? string.Empty;
            using var command = ChildrenCommand(folderId, index);
            using var reader = command.ExecuteReader();
            return reader.Read() ? ReadEntry(reader, parent) : null;
        }
    }
}
