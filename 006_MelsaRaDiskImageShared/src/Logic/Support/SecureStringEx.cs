/*
 * Converts between plain strings and read-only SecureString instances, and compares two
 * SecureStrings by their plain text.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace MelsaRa.DiskImage.Shared.Logic.Support;

public class SecureStringEx
{
	public static SecureString ConvertFromString(string input)
	{
		if (input == null)
		{
			return null;
		}
		var secureString = new SecureString();
		foreach (var c in input)
		{
			secureString.AppendChar(c);
		}
		secureString.MakeReadOnly();
		return secureString;
	}

	public static string ConvertToString(SecureString secureString)
	{
		if (secureString == null)
		{
			return null;
		}

		var intPtr = IntPtr.Zero;
		try
		{
			// The contents are copied into an unmanaged Unicode buffer and read into a managed
			// string; the finally block then zeroes and frees the buffer.
			intPtr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
			return Marshal.PtrToStringUni(intPtr);
		}
		finally
		{
			Marshal.ZeroFreeGlobalAllocUnicode(intPtr);
		}
	}

	public static bool Equals(SecureString s1, SecureString s2)
	{
		var s1Plain = ConvertToString(s1);
		var s2Plain = ConvertToString(s2);

		try
		{
			// Ordinal comparison; two null inputs both convert to null and so count as equal.
			return String.Equals(s1Plain, s2Plain, StringComparison.Ordinal);
		}
		finally
		{
			s1Plain = null;
			s2Plain = null;
		}
	}
}
