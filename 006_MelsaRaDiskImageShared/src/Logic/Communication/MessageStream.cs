using System.IO;
using System.Xml.Serialization;
using MelsaRa.DiskImage.Shared.Logic.Communication.Pipe;

namespace MelsaRa.DiskImage.Shared.Logic.Communication
{
    /// <summary>
    /// Sends and receives a StatusMessage as two framed strings: the connection version tag, then the message as XML.
    /// </summary>
    public class MessageStream
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(StatusMessage));
        private readonly StreamString _StreamString;

        public MessageStream(Stream stream)
        {
            _StreamString = new StreamString(stream);
        }

        public void SendMessageToServer(StatusMessage msg)
        {
            using var writer = new StringWriter();
            Serializer.Serialize(writer, msg);
            _StreamString.WriteString(PipeConfig.ConnectionVersionTag);
            _StreamString.WriteString(writer.ToString());
        }

        /// <summary>
        /// Throws MessageStreamException when the other side speaks another version or sends no message.
        /// </summary>
        public StatusMessage ReceiveMessageFromClient()
        {
            var tag = _StreamString.ReadString();
            if (tag != PipeConfig.ConnectionVersionTag)
                throw new MessageStreamException($"Unexpected connection version: {tag}");
            try
            {
                using var reader = new StringReader(_StreamString.ReadString());
                return (StatusMessage)Serializer.Deserialize(reader)!;
            }
            catch (InvalidOperationException ex)
            {
                throw new MessageStreamException("Invalid status message: " + ex.Message, ex);
            }
        }
    }
}
