/*
 * Signals a received status message whose version tag or XML was rejected.
 */
namespace MelsaRa.DiskImage.Shared.Logic.Communication
{
    public class MessageStreamException : Exception
    {
        public MessageStreamException(string message, Exception? innerException = null) : base(message, innerException)
        {
        }
    }
}
