namespace MelsaRa.DiskImage.Shared.Logic.Scheduling
{
    /// <summary>
    /// The Task Scheduler refused the task because the user lacks the logon right it needs.
    /// </summary>
    public class TaskSchedulerLogonException : Exception
    {
        public TaskSchedulerLogonException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
