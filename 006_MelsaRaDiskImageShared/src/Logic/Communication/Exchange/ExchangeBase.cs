/*
 * Holds the backup set shared by the exchange client and server, and derives from its folder the
 * path of the status.xml file they exchange messages through.
 */
using MelsaRa.DiskImage.Shared.Logic.Backup;

namespace MelsaRa.DiskImage.Shared.Logic.Communication.Exchange
{
    public class ExchangeBase
    {
        protected BackupSet BackupSet;
        public string Folder
        {
            get { return BackupSet.BackupSetFolder; }
        }

        public string Filename
        {
            get { return Path.Combine(Folder, "status.xml"); }
        }

        public ExchangeBase(BackupSet backupSet)
        {
            BackupSet = backupSet;
        }
    }
}
