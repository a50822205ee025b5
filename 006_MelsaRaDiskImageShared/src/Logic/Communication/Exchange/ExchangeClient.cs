/*
 * Writes a status message into the backup set's status file, retrying while the file is busy.
 */
using MelsaRa.DiskImage.Shared.Logic.Backup;

namespace MelsaRa.DiskImage.Shared.Logic.Communication.Exchange
{
    public class ExchangeClient : ExchangeBase
    {
        public ExchangeClient(BackupSet backupSet) : base(backupSet)
        {
        }


        public bool SendMessage(StatusMessage msg)
        {
            int counter = 0;
            bool ret;
            while (true)
            {
                try
                {
                    // Create truncates any earlier message, and ReadWrite sharing lets the server
                    // read the file while it is open here.
                    using (FileStream stream = new FileStream(Filename, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    {
                        MessageStream messageStream = new MessageStream(stream);
                        messageStream.SendMessageToServer(msg);
                        ret = true;
                        break;
                    }
                }
                catch (IOException)
                {
                    counter++;
                    // Gives up on the tenth IOException, after nine 500 ms waits, and returns
                    // false; other exception types escape to the caller.
                    if (counter == 10) // 5 seconds
                    {
                        ret = false;
                        break;
                    }
                    Thread.Sleep(500);
                }
            }
            return ret;
        }
    }
}
