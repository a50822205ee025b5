using System.IO.Pipes;
using MelsaRa.DiskImage.Shared.Logic.Communication;
using MelsaRa.DiskImage.Shared.Logic.Communication.Pipe;
using MelsaRa.DiskImage.Shared.Logic.Status;

namespace MelsaRa.DiskImage.Tests.Shared;

/// <summary>T3: a status message from the main app reaches the tray app's pipe server.</summary>
[Collection("Pipe")]
public class PipeTests
{
    [Fact]
    public async Task StatusMessageSentOverThePipeIsReceived()
    {
        var id = Guid.NewGuid();
        using var server = new PipeServer();
        var receive = Task.Run(server.ReceiveMessage);

        using (var client = new NamedPipeClientStream(".", "oodipepipe", PipeDirection.Out))
        {
            await client.ConnectAsync(5000);
            new MessageStream(client).SendMessageToServer(new StatusMessage
            {
                MessageType = StatusMessage.MessageTypeEnum.Update, BackupSetID = id, Progress = ProgressEnum.CreateBackup, GlobalProgress = 42,
            });
        }
        var message = await receive.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.True(message!.IsUpdate);
        Assert.Equal(id, message.BackupSetID);
        Assert.Equal(ProgressEnum.CreateBackup, message.Progress);
        Assert.Equal(42UL, message.GlobalProgress);
    }

    [Fact]
    public void MessageOfAnotherVersionIsRefused()
    {
        using var stream = new MemoryStream();
        new StreamString(stream).WriteString("oodipe-pipe-v0.9");
        new StreamString(stream).WriteString("<StatusMessage />");
        stream.Position = 0;

        Assert.Throws<MessageStreamException>(() => new MessageStream(stream).ReceiveMessageFromClient());
    }
}
