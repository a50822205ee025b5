// Stand-in for the imaging engine's support library: plain text of a SecureString.
using System.Runtime.InteropServices;
using System.Security;

namespace MelsaRa.DiskImage.EAL.Lib.Support;

public static class SecureStringExtensions
{
    public static string? ConvertToString(this SecureString? secureString)
    {
        if (secureString == null)
        {
            return null;
        }
        IntPtr text = Marshal.SecureStringToGlobalAllocUnicode(secureString);
        try
        {
            return Marshal.PtrToStringUni(text);
        }
        finally
        {
            Marshal.ZeroFreeGlobalAllocUnicode(text);
        }
    }
}
