using System.IO.Pipes;
using MelsaRa.DiskImage.Shared.Logic.Status;

namespace MelsaRa.DiskImage.Shared.Logic.Communication.Pipe
{
    public class PipeClient
    {
        private const int ConnectTimeoutMs = 5000;

        /// <summary>
        /// The phase of the main app's job the tray app was last told of; progress updates name it.
        /// </summary>
        private static ProgressEnum CurrentProgress = ProgressEnum.ShowStats;

        /// <summary>
        /// Tells the tray app of a job's phases as the job reports them (UpdateStats), and of its
        /// end (FinishProcess) as a phase of ShowStats.
        /// </summary>
        public static void ReportJob(DiskImageControlParameters parameters)
        {
            var updateStats = parameters.UpdateStats;
            var finishProcess = parameters.FinishProcess;
            parameters.UpdateStats = progress => { SendStart(progress); updateStats?.Invoke(progress); };
            parameters.FinishProcess = taskResult => { SendStart(ProgressEnum.ShowStats); finishProcess?.Invoke(taskResult); };
        }

        private static bool SendStart(ProgressEnum progress)
        {
            CurrentProgress = progress;
            return SendMessage(new StatusMessage { MessageType = StatusMessage.MessageTypeEnum.Start, Progress = progress });
        }

        /// <summary>
        /// The overall progress of the running phase in percent.
        /// </summary>
        public static bool SendUpdate(ulong globalProgress) =>
            SendMessage(new StatusMessage { MessageType = StatusMessage.MessageTypeEnum.Update, Progress = CurrentProgress, GlobalProgress = globalProgress });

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
