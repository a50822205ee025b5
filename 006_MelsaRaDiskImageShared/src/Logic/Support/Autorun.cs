/*
 * Turns starting at user logon on or off through a named value under the current user's Run
 * registry key. Reading checks only whether that value exists, and writing either stores a launch
 * command or deletes the value.
 */
using Microsoft.Win32;
using MelsaRa.Shared.Lib.Base.Config;

namespace MelsaRa.DiskImage.Shared.Logic.Support;

public static class Autorun
{
    const string REGISTRY_AUTORUN_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
    const string REGISTRY_AUTORUN_VALUE = "DiskImageNotify";

    public static bool IsEnabled
    {
        get
        {
            RegistryKey? registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(REGISTRY_AUTORUN_KEY, true);

            // Any data in the value counts as enabled, while a missing key or missing value reads
            // as false.
            if (registryKey?.GetValue(REGISTRY_AUTORUN_VALUE) == null)
            {
                return false;
            }

            return true;
        }

        set
        {
            RegistryKey? registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(REGISTRY_AUTORUN_KEY, true);

            if (value && registryKey is not null)
            {
                // since the application can be started for diffent isntance i.e. Reg32 or Reg64 (name of executable)
                // we use the current executable name and start path
                string startPath = Product.ExecutablePath;
                // Stores the quoted executable path followed by /BACKGROUND, e.g. "<path>"
                // /BACKGROUND, so a path with spaces stays one argument.
                string cmd = string.Format("\"{0}\" {1}", startPath, "/BACKGROUND");
                registryKey.SetValue(REGISTRY_AUTORUN_VALUE, cmd);
            }
            else
            {
                // Passing false to DeleteValue means a missing value raises no exception. When the
                // Run key cannot be opened, both enabling and disabling do nothing.
                registryKey?.DeleteValue(REGISTRY_AUTORUN_VALUE, false);
            }
        }
    }
}
