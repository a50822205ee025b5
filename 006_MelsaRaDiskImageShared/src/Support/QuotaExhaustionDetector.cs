namespace MelsaRa.DiskImage.Shared.Support
{
    /// <summary>
    /// Tells exceptions that mean Windows ran out of handles or quota (e.g. too many windows or GDI objects).
    /// </summary>
    public static class QuotaExhaustionDetector
    {
        public enum WindowsHResults
        {
            CLIPBRD_E_CANT_OPEN = unchecked((int)0x800401D0),
            ERROR_NOT_ENOUGH_QUOTA = unchecked((int)0x80070718),
            ERROR_NO_SYSTEM_RESOURCES = unchecked((int)0x800705AA),
            ERROR_COMMITMENT_LIMIT = unchecked((int)0x800705AF),
        }

        public static bool IsQuotaExhaustion(Exception? exception)
        {
            for (var e = exception; e != null; e = e.InnerException)
            {
                if (e.HResult is (int)WindowsHResults.ERROR_NOT_ENOUGH_QUOTA or (int)WindowsHResults.ERROR_NO_SYSTEM_RESOURCES or (int)WindowsHResults.ERROR_COMMITMENT_LIMIT
                    || e is System.ComponentModel.Win32Exception { NativeErrorCode: 1816 or 1450 or 1455 })
                    return true;
            }
            return false;
        }
    }
}
