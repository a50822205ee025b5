using System;
using System.Collections.Generic;
using System.IO;
using System.Security;

namespace MelsaRa.DiskStat.FileSystem.Security
{
    /// <summary>
    /// Holds the password of each opened image or backup file for this process, so that loading its
    /// volumes can open an encrypted file without the password being passed along.
    /// </summary>
    public class DiskImagePasswordManager
    {
        public static DiskImagePasswordManager Instance { get; } = new DiskImagePasswordManager();

        private readonly Dictionary<string, SecureString> Passwords = new Dictionary<string, SecureString>(StringComparer.OrdinalIgnoreCase);

        private DiskImagePasswordManager()
        {
        }

        public void StorePassword(string filename, SecureString password)
        {
            SecureString copy = password.Copy();
            copy.MakeReadOnly();
            lock (Passwords)
            {
                Passwords[Path.GetFullPath(filename)] = copy;
            }
        }

        /// <summary>
        /// Returns the password stored for the file, or null.
        /// </summary>
        public SecureString? GetPassword(string filename)
        {
            lock (Passwords)
            {
                return Passwords.TryGetValue(Path.GetFullPath(filename), out SecureString? password) ? password : null;
            }
        }
    }
}
