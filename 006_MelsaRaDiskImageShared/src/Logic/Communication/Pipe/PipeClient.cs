using System.IO.Pipes;

namespace MelsaRa.DiskImage.Shared.Logic.Communication.Pipe
{
    public class PipeClient
    {
        private const int ConnectTimeoutMs = 5000;

        /// <summary>
        /// Returns false rather than throwing on any failure, so callers can use it as a
        /// best-effort send.
        /// </summary>
        public static bool SendMessage(StatusMessage msg)
        {
            try
            {
                if (!NamedPipeCheck.PipeExists(PipeConfig.PipeName))
                {
                    return false;
                }

                using (NamedPipeClientStream pipeStream = new NamedPipeClientStream(PipeConfig.ServerName, PipeConfig.PipeName, PipeDirection.Out))
                {
                    // Hello messages use a 10 ms connect so probing for a server does not stall;
                    // other messages wait up to five seconds.
                    if (msg.IsHello)
                    {
                        pipeStream.Connect(10);
                    }
                    else
                    {
                        pipeStream.Connect(ConnectTimeoutMs);
                    }

                    MessageStream messageStream = new MessageStream(pipeStream);
                    messageStream.SendMessageToServer(msg);
                    pipeStream.Flush();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
