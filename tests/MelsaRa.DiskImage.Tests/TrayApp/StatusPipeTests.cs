using System.IO.Pipes;
using MelsaRa.DiskImage.Shared.Logic.Communication;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.TrayApp.Logic;

namespace MelsaRa.DiskImage.Tests.Tray;

/// <summary>
/// T3: the main app's job status reaches the tray's Server callback. PipeClient.SendMessage first
/// probes the pipe through kernel32, which Linux lacks, so the test sends as it does after the probe.
/// </summary>
[Collection("Pipe")]
public class StatusPipeTests
{
    private readonly List<StatusMessage> Received = new List<StatusMessage>();

    /// <summary>
    /// Linux queues a connection on the pipe's socket and drops it with the pipe the server is done
    /// with, so a message that isn't handled within a second is sent again.
    /// </summary>
    private async Task Send(StatusMessage message, int receivedAfter)
    {
        for (int attempt = 0; attempt < 10; attempt++)
        {
            using (var client = new NamedPipeClientStream(".", "oodipepipe", PipeDirection.Out))
            {
                client.Connect(5000);
                new MessageStream(client).SendMessageToServer(message);
            }
            var timeout = DateTime.Now.AddSeconds(receivedAfter > 0 ? 1 : 0.5);
            while (DateTime.Now < timeout && Received.Count < receivedAfter)
            {
                await Task.Delay(20);
            }
            if (receivedAfter == 0 || Received.Count >= receivedAfter)
            {
                await Task.Delay(200);
                return;
            }
        }
    }

    [Fact]
    public async Task ProgressOfTheMainAppReachesTheTray()
    {
        new Server().Start(message =>
        {
            lock (Received)
                Received.Add(message);
        });

        await Send(new StatusMessage { MessageType = StatusMessage.MessageTypeEnum.Hello }, 0);
        await Send(new StatusMessage { MessageType = StatusMessage.MessageTypeEnum.Start, Progress = ProgressEnum.CreateImage }, 1);
        await Send(new StatusMessage { MessageType = StatusMessage.MessageTypeEnum.Update, Progress = ProgressEnum.CreateImage, GlobalProgress = 42 }, 2);
        await Send(new StatusMessage { MessageType = StatusMessage.MessageTypeEnum.Start, Progress = ProgressEnum.ShowStats }, 3);
        // The loop waits for a client; one more message lets it see the stop.
        Server.Stop();
        await Send(new StatusMessage { MessageType = StatusMessage.MessageTypeEnum.Hello }, 0);

        // What the tray's tip shows for each: the job, its progress, then nothing once it is over.
        var tips = Received.Select(m => new ActionStatus(m.Progress) { GlobalProgress = m.GlobalProgress }.Text);
        Assert.Equal(["Creating image", "Creating image: 42 %", null], tips);
    }
}
