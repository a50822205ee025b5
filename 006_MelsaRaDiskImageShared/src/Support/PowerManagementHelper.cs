namespace MelsaRa.DiskImage.Shared.Support
{
    /// <summary>
    /// Keeps the computer awake while an operation runs; Dispose allows sleep again.
    /// </summary>
    public class PowerManagementHelper : IDisposable
    {
        private const uint ES_CONTINUOUS = 0x80000000, ES_SYSTEM_REQUIRED = 0x00000001;
        private bool _Preventing;

        public void PreventSleep()
        {
            if (OperatingSystem.IsWindows())
                _Preventing = NativeMethods.SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED) != 0;
        }

        public void Dispose()
        {
            if (_Preventing)
                NativeMethods.SetThreadExecutionState(ES_CONTINUOUS);
            _Preventing = false;
        }
    }
}
