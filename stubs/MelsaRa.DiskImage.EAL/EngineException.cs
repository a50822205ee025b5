// Stand-in for the imaging engine: an engine failure with the codes the product reads afterwards.
namespace MelsaRa.DiskImage.EAL.Lib;

internal class EngineException(DiskImageEAL.EngineErrors error, string message, DiskImageEAL.NtStatusErrors ntStatus = DiskImageEAL.NtStatusErrors.InvalidCode)
    : Exception(message)
{
    public DiskImageEAL.EngineErrors Error { get; } = error;

    public DiskImageEAL.NtStatusErrors NtStatus { get; } = ntStatus;
}
