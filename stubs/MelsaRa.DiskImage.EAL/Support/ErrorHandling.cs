// Stand-in for the imaging engine: results of the engine's network functions (Win32 codes).
namespace MelsaRa.DiskImage.EAL.Lib.Support;

public static class ErrorHandling
{
    public enum ExitCodes
    {
        ERROR_SUCCESS = 0,
        ERROR_ACCESS_DENIED = 5,
        ERROR_BAD_NET_NAME = 67,
        ERROR_NOT_SUPPORTED = 50,
        ERROR_INVALID_PASSWORD = 86,
        ERROR_BAD_USERNAME = 2202,
    }

    public static bool IsSuccess(int result) => result == (int)ExitCodes.ERROR_SUCCESS;
}
