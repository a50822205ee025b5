/*
 * Writes a version header unlike the expected one, then a message, into a memory stream, rewinds
 * it and expects reading to throw.
 */
using MelsaRa.DiskImage.Shared.Logic.Communication;

namespace MelsaRa.DiskImage.Tests.Shared;

/// <summary>T3: the pipe refuses a message of another protocol version.</summary>
public class PipeTests
{
    [Fact]
    public void MessageOfAnotherVersionIsRefused()
    {
        using var stream = new MemoryStream();
        new StreamString(stream).WriteString("oodipe-pipe-v0.9");
        new StreamString(stream).WriteString("<StatusMessage />");
        // Rewinding makes the reader start at the header just written.
        stream.Position = 0;

        Assert.Throws<MessageStreamException>(() => new MessageStream(stream).ReceiveMessageFromClient());
    }
}
