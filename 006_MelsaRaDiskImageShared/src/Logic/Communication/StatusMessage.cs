using MelsaRa.DiskImage.Shared.Logic.Status;

namespace MelsaRa.DiskImage.Shared.Logic.Communication
{
    /// <summary>
    /// What the main app tells the tray app about a running operation.
    /// </summary>
    [Serializable]
    public class StatusMessage
    {
        public enum MessageTypeEnum { Hello, Start, Update }

        public MessageTypeEnum MessageType { get; set; }
        public ProgressEnum Progress { get; set; }
        public ulong GlobalProgress { get; set; }

        public bool IsHello => MessageType == MessageTypeEnum.Hello;
        public bool IsStart => MessageType == MessageTypeEnum.Start;
        public bool IsUpdate => MessageType == MessageTypeEnum.Update;
    }
}
