// Stand-in for the imaging engine: the status passed to the progress callbacks.
namespace MelsaRa.DiskImage.EAL.Lib;

public class DiskImageEALStatus
{
    /// <summary>Several naming generations; "go on" names share 0, "stop" names share 1.</summary>
    public enum ResultEnum
    {
        Success = 0, Continue = 0, Processed = 0, Ok = 0, OK = 0, SUCCEEDED = 0,
        Cancel = 1, Cancelled = 1,
        TerminateCallback = 2,
    }

    /// <summary>Percent, bytes/s or bytes, as the callback defines.</summary>
    public ulong Status { get; set; }

    public ulong LargeValue { get; set; }

    public string Variable { get; set; } = string.Empty;

    public bool IsGlobalStatus { get; set; }
}
