namespace MelsaRa.DiskImage.Shared.Configuration.Settings
{
    /// <summary>
    /// When an incremental backup is made as a full one instead.
    /// </summary>
    [Serializable]
    public class ExecutionPolicy
    {
        /// <summary>
        /// Make a full backup after every FullEveryNIncrementalCount incremental ones.
        /// </summary>
        public bool FullEveryNIncrementalEnabled { get; set; }
        public int FullEveryNIncrementalCount { get; set; } = 5;
    }
}
