/*
 * Writes a small SQLite database with the tables of a saved analysis (volume, folder and file) and
 * opens it as a virtual volume through AbstractVolumes. The test then lists the volume's children
 * with AbstractFiles, first without read-ahead and then with it, and afterwards looks up a file by
 * its full path with VirtualFiles.FindOneFile. Config.DatabasePath must point at the temporary
 * folder before the database files are listed.
 */
using MelsaRa.DiskStat.FileSystem;
using Microsoft.Data.Sqlite;

namespace MelsaRa.DiskImage.Tests.DiskStat;

/// <summary>L3: a saved analysis (.oods) opened and browsed, from the file and from memory.</summary>
public class AnalysisTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("j7-").FullName;

    public void Dispose()
    {
        // Microsoft.Data.Sqlite pools connections, and a pooled connection can keep the file open,
        // which makes the delete fail on Windows.
        SqliteConnection.ClearAllPools();
        Directory.Delete(folder, true);
    }

    private string WriteAnalysis()
    {
        // The extension comes from Config, so Config.DatabaseFiles finds the file.
        string path = Path.Combine(folder, "pc." + Config.DatabaseFilenameExtension);
        using var connection = new SqliteConnection("Data Source=" + path);
        connection.Open();
        using var command = connection.CreateCommand();
        // The sizes are consistent. Free space: 1000000 - 250000 = 750000 used. Folder 3 holds
        // a.doc (42). Folder 2 holds notes.txt (5), plus 42 below it, giving 47. The root holds
        // pagefile.sys (100), plus 47 below it, giving 147.
        command.CommandText = """
            CREATE TABLE volume (name TEXT, volume_label TEXT, drive_type INTEGER, is_ready INTEGER, total_size INTEGER,
                available_free_space INTEGER, serial_no TEXT, machine_name TEXT, network_share TEXT, network_path TEXT, date_created TEXT);
            CREATE TABLE folder (id INTEGER PRIMARY KEY, parent_id INTEGER, full_path TEXT, name TEXT, creation_time TEXT,
                last_write_time TEXT, attributes INTEGER, size INTEGER, size_on_disk INTEGER);
            CREATE TABLE file (id INTEGER PRIMARY KEY, folder_id INTEGER, name TEXT, creation_time TEXT, last_write_time TEXT,
                attributes INTEGER, size INTEGER, size_on_disk INTEGER);
            INSERT INTO volume VALUES ('C:\', 'System', 3, 1, 1000000, 250000, 'AB12', 'PC1', '', '', '2024-05-01 10:00:00');
            INSERT INTO folder VALUES (1, NULL, 'C:\', '', '2024-01-01', '2024-01-01', 16, 147, 12288);
            INSERT INTO folder VALUES (2, 1, 'C:\Users', 'Users', '2024-01-02', '2024-01-03', 16, 47, 8192);
            INSERT INTO folder VALUES (3, 2, 'C:\Users\Me', 'Me', '2024-01-02', '2024-01-04', 16, 42, 4096);
            INSERT INTO file VALUES (1, 1, 'pagefile.sys', '2024-01-01', '2024-04-01', 32, 100, 4096);
            INSERT INTO file VALUES (2, 2, 'notes.txt', '2024-01-05', '2024-01-06', 32, 5, 4096);
            INSERT INTO file VALUES (3, 3, 'a.doc', '2024-01-07', '2024-01-08', 32, 42, 4096);
            """;
        command.ExecuteNonQuery();
        return path;
    }

    private static Dictionary<string, long> Children(AbstractObject parent, bool readAhead)
    {
        using var files = new AbstractFiles(parent, false, readAhead);
        var children = new Dictionary<string, long>();
        // Find returns null once the listing is exhausted.
        for (var file = files.Find(); file != null; file = files.Find())
        {
            // Folders map to -1, so the dictionaries compare names and kinds, plus sizes for
            // files.
            children[file.Name] = file.IsFolder ? -1 : file.Size;
        }
        return children;
    }

    [Fact]
    public void SavedAnalysisIsOpenedAndBrowsed()
    {
        string path = WriteAnalysis();
        Config.DatabasePath = folder;

        var volumes = new AbstractVolumes();
        // The names from Config.DatabaseFiles are joined with the folder to give full paths.
        volumes.InitVirtualDrives(Config.DatabaseFiles.Select(f => Path.Combine(folder, f)).ToList());

        var volume = Assert.Single(volumes);
        Assert.True(volume.IsVirtual);
        Assert.Equal(("System", 750000L, path), (volume.VolumeLabel, volume.UsedSpace, volume.DatabasePath));
        Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), volume.DateCreated);
        // Only direct children are listed: Users and pagefile.sys, whose parent or folder is 1. Me
        // and a.doc lie deeper.
        Assert.Equal(new Dictionary<string, long> { ["Users"] = -1, ["pagefile.sys"] = 100 }, Children(volume, false));

        // The folder is built by name under the volume rather than taken from a listing, so its
        // path alone must locate it in the database.
        var users = new AbstractFile(AbstractObjectType.Folder, volume) { Name = "Users" };
        Assert.Equal(new Dictionary<string, long> { ["Me"] = -1, ["notes.txt"] = 5 }, Children(users, true));
        // The memory database is released between the read-ahead listing and the lookup, so
        // FindOneFile must still find a.doc afterwards.
        VirtualFiles.ReleaseMemoryDatabase(volume);

        var me = new AbstractFile(AbstractObjectType.Folder, users) { Name = "Me" };
        Assert.Equal(42, VirtualFiles.FindOneFile(me.FullPath + @"\a.doc", me)?.Size);
    }
}
