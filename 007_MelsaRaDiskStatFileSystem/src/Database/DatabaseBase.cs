/*
 * Wraps one SQLite connection to the database file given at construction; the constructor opens it
 * and Dispose closes it. Subclasses get at most one pending transaction and column readers that
 * never throw. Callers pair BeginTransaction with Commit, and the readers turn NULL or unreadable
 * columns into plain defaults.
 */
using Microsoft.Data.Sqlite;

namespace MelsaRa.DiskStat.FileSystem.Database
{
    public class DatabaseBase : IDisposable
    {
        protected const string TABLE_VOLUME = "volume";
        protected const string TABLE_FOLDER = "folder";
        protected const string TABLE_FILE = "file";

        private string FullPath { get; set; }

        /// <summary>
        /// Set by the first Dispose call so that any later call returns at once.
        /// </summary>
        protected bool Disposed = false;

        protected Microsoft.Data.Sqlite.SqliteConnection Connection = null;

        private Microsoft.Data.Sqlite.SqliteTransaction SQLiteTransaction = null;


        public DatabaseBase(string fullPath)
        {
            FullPath = fullPath;
            Init();
        }

        /// <summary>
        /// The finalizer passes false, so the connection is closed only by an explicit Dispose and
        /// never during finalization.
        /// </summary>
        ~DatabaseBase()
        { Dispose(false); }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (Disposed) return;
            if (disposing)
            {
                if (Connection != null)
                {
                    Connection.Close();
                }
            }
            Disposed = true;
        }

        /// <summary>
        /// Builds a fresh builder on every read; with FullPath "C:\data\stat.db", ToString gives
        /// "Data Source=C:\data\stat.db".
        /// </summary>
        protected Microsoft.Data.Sqlite.SqliteConnectionStringBuilder ConnectionString
        {
            get
            {
                Microsoft.Data.Sqlite.SqliteConnectionStringBuilder csb = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder()
                { DataSource = FullPath };
                return csb;
            }
        }

        /// <summary>
        /// The constructor calls this, so a constructed instance holds an open connection; with the
        /// provider's default mode, a missing file is created.
        /// </summary>
        public void Init()
        {
            Connection = new Microsoft.Data.Sqlite.SqliteConnection(ConnectionString.ToString());
            Connection.Open();
        }

        /// <summary>
        /// Holds at most one transaction; with no connection the null-conditional leaves it null,
        /// and a later Commit then returns false.
        /// </summary>
        public void BeginTransaction()
        {
            SQLiteTransaction = Connection?.BeginTransaction();

        }

        /// <summary>
        /// Returns true only if a transaction was pending, then clears it, so a second Commit
        /// without BeginTransaction returns false.
        /// </summary>
        public bool Commit()
        {
            if (SQLiteTransaction != null)
            {
                SQLiteTransaction.Commit();
                SQLiteTransaction = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// GetOrdinal throws for an unknown column and the empty catch swallows it, so a missing
        /// column, a NULL value and a failed read all give string.Empty, and the caller cannot tell
        /// them apart.
        /// </summary>
        protected string SafeGetString(SqliteDataReader reader, string colName)
        {
            try
            {
                int col = reader.GetOrdinal(colName);
                if (!reader.IsDBNull(col))
                {
                    return reader.GetString(col);
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Same pattern as SafeGetString; 0 stands for a missing, NULL or unreadable value.
        /// </summary>
        protected long SafeGetLong(SqliteDataReader reader, string colName)
        {
            try
            {
                int col = reader.GetOrdinal(colName);
                if (!reader.IsDBNull(col))
                {
                    return reader.GetInt64(col);
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// DateTime.MinValue marks a missing, NULL or unparsable value.
        /// </summary>
        protected DateTime SafeGetDateTime(SqliteDataReader reader, string colName)
        {
            try
            {
                int col = reader.GetOrdinal(colName);
                if (!reader.IsDBNull(col))
                {
                    return reader.GetDateTime(col);
                }
            }
            catch { }
            return DateTime.MinValue;
        }
    }
}
