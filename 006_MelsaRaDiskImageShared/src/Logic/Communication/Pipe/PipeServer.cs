using System.IO.Pipes;

namespace MelsaRa.DiskImage.Shared.Logic.Communication.Pipe
{
    /// <summary>
    /// The tray app's end of the pipe: one instance waits for one client and reads its message.
    /// </summary>
    public class PipeServer : IDisposable
    {
        private readonly NamedPipeServerStream _PipeStream = new NamedPipeServerStream(PipeConfig.PipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances);

        public StatusMessage? ReceiveMessage()
        {
            _PipeStream.WaitForConnection();
            return new MessageStream(_PipeStream).ReceiveMessageFromClient();
        }

        public void Dispose()
        {
            _PipeStream.Dispose();
        }
    }
}
