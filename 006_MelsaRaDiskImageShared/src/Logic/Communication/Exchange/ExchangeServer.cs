/*
 * Reads a status message from the backup set's status file, retrying on any failure and returning
 * null when every try fails.
 */
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskImage.Shared.Logic.Communication.Exchange
{
    public class ExchangeServer : ExchangeBase
    {
        public ExchangeServer(BackupSet backupSet) : base(backupSet)
        {
        }

        public StatusMessage? ReceiveMessage()
        {
            int counter = 0;
            StatusMessage? ret;
            while (true)
            {
                try
                {
                    // Open throws when the client has not yet written the file, and that lands in
                    // the retry path below.
                    using (FileStream stream = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        MessageStream messageStream = new MessageStream(stream);
                        ret = messageStream.ReceiveMessageFromClient();
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including a failure inside ReceiveMessageFromClient, is
                    // logged and then retried, so a half-written file gets another read.
                    Internals.Log?.Error("ReceiveMessageFromClient failed");
                    Internals.Log?.Error(ex);
                    counter++;
                    // The tenth failure ends the loop with null, after nine 500 ms waits.
                    if (counter == 10) // 5 seconds
                    {
                        ret = null;
                        break;
                    }
                    Thread.Sleep(500);
                }
            }
            return ret;
        }
    }
}
