/*
 * Registers a window for USB device-interface notifications through user32 and later releases that
 * registration. One static handle links the two calls, and the window procedure compares
 * WM_DEVICECHANGE events with the public DBT_ constants.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace MelsaRa.BuildPE.Core;

/// <summary>
/// Asks Windows to send WM_DEVICECHANGE to a window when USB devices come or go.
/// </summary>
public static class UsbNotification
{
    public const int WM_DEVICECHANGE = 0x0219;
    public const int DBT_DEVICEARRIVAL = 0x8000;
    public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
    private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
    private static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new("A5DCBF10-6530-11D2-901F-00C04FB951ED");

    private static IntPtr notificationHandle;

    /// <summary>
    /// The sequential layout makes the marshalled struct match the native broadcast header. Name is
    /// the first character of a variable-length name, left empty in a filter.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct DevBroadcastDeviceInterface
    {
        public int Size;
        public int DeviceType;
        public int Reserved;
        public Guid ClassGuid;
        public short Name;
    }

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

    [DllImport("user32.dll")]
    private static extern bool UnregisterDeviceNotification(IntPtr handle);

    public static void RegisterUsbDeviceNotification(IntPtr windowHandle)
    {
        var filter = new DevBroadcastDeviceInterface
        {
            DeviceType = DBT_DEVTYP_DEVICEINTERFACE,
            ClassGuid = GUID_DEVINTERFACE_USB_DEVICE,
        };
        // Size must hold the marshalled byte size, so it is set after construction.
        filter.Size = Marshal.SizeOf(filter);
        IntPtr buffer = Marshal.AllocHGlobal(filter.Size);
        try
        {
            Marshal.StructureToPtr(filter, buffer, false);
            // Flags 0 means the recipient is a window handle. A second registration overwrites the
            // stored handle, so only the latest one can be unregistered.
            notificationHandle = RegisterDeviceNotification(windowHandle, buffer, 0);
            if (notificationHandle == IntPtr.Zero)
            {
                // The parameterless Win32Exception reads the last error, which SetLastError
                // preserves.
                throw new Win32Exception();
            }
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }

    public static void UnregisterUsbDeviceNotification()
    {
        if (notificationHandle != IntPtr.Zero)
        {
            UnregisterDeviceNotification(notificationHandle);
            // Resetting the handle makes repeated calls do nothing; the unregister result is not
            // checked.
            notificationHandle = IntPtr.Zero;
        }
    }
}
