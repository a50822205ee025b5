/*
 * Reads and writes strings framed by a two-byte big-endian byte count followed by that many bytes
 * of UTF-16 text. A read that hits the end of the stream early, or finds the stream disposed, logs
 * the cause and throws MessageStreamException. Every write flushes the stream after its string.
 */
using System.Text;

namespace MelsaRa.DiskImage.Shared.Logic.Communication
{
    public class StreamString
    {
        private Stream ioStream;
        private UnicodeEncoding streamEncoding;

        public StreamString(Stream ioStream)
        {
            this.ioStream = ioStream ?? throw new ArgumentNullException(nameof(ioStream));
            streamEncoding = new UnicodeEncoding();
        }

        public string ReadString()
        {
            try
            {
                int byte1 = ioStream.ReadByte();
                if (byte1 == -1)
                    throw new IOException("Unexpected end of stream while reading length high byte");

                int byte2 = ioStream.ReadByte();
                if (byte2 == -1)
                    throw new IOException("Unexpected end of stream while reading length low byte");

                // The first byte is the high one: bytes 0x01 and 0x2C give 1*256+44 = 300 bytes,
                // which decode to 150 UTF-16 characters.
                int length = byte1 * 256 + byte2;

                if (length < 0 || length > 65535)
                    throw new IOException($"Invalid string length: {length}");

                // A zero length is a valid empty string, and no body bytes are read.
                if (length == 0)
                    return string.Empty;

                byte[] inBuffer = new byte[length];
                int totalRead = 0;
                while (totalRead < length)
                {
                    // Read may return fewer bytes than asked, so the loop repeats until the whole
                    // body is in and fails if the stream ends first.
                    int bytesRead = ioStream.Read(inBuffer, totalRead, length - totalRead);
                    if (bytesRead == 0)
                        throw new IOException($"Expected to read {length} bytes but only read {totalRead} bytes");
                    totalRead += bytesRead;
                }

                return streamEncoding.GetString(inBuffer);
            }
            catch (Exception ex) when (ex is IOException or ObjectDisposedException)
            {
                // Only I/O and disposal errors are logged and wrapped; other exception types pass
                // through unwrapped.
                MelsaRa.Shared.Lib.Base.Logging.Internals.Log?.Error("StreamString.ReadString failed: " + ex.Message, ex);
                throw new MessageStreamException("Failed to read string from stream: " + ex.Message, ex);
            }
        }

        public int WriteString(string outString)
        {
            // Encodes as little-endian UTF-16 without a byte order mark, which is the form
            // ReadString decodes.
            byte[] outBuffer = streamEncoding.GetBytes(outString);
            int len = outBuffer.Length;
            if (len > UInt16.MaxValue)
            {
                // Longer encodings are cut to 65535 bytes so that the count fits in the two prefix
                // bytes.
                len = (int)UInt16.MaxValue;
            }
            ioStream.WriteByte((byte)(len / 256));
            ioStream.WriteByte((byte)(len & 255));
            ioStream.Write(outBuffer, 0, len);
            ioStream.Flush();

            return outBuffer.Length + 2;
        }
    }
}
