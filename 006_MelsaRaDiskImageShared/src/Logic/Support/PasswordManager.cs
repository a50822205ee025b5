using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace MelsaRa.DiskImage.Shared.Logic.Support;

public class PasswordManager
{
	/// <summary>
	/// Encrypts the password with the entropy.
	/// </summary>
	/// <param name="password">The password.</param>
	/// <param name="entropy">The entropy.</param>
	/// <returns></returns>
	public static byte[] EncryptPassword(SecureString password, SecureString entropy)
	{
		var passwordPlain = SecureStringEx.ConvertToString(password);
		var entropyPlain = SecureStringEx.ConvertToString(entropy);

		// A missing password or entropy yields null instead of an exception.
		if (passwordPlain == null || entropyPlain == null)
		{
			return null;
		}

		try
		{
			var passwordBytes = Encoding.UTF8.GetBytes(passwordPlain);
			var entropyBytes = Encoding.UTF8.GetBytes(entropyPlain);

			// LocalMachine scope lets any account on this machine decrypt, provided it supplies
			// the same entropy. The blob cannot be decrypted on another machine.
			return ProtectedData.Protect(passwordBytes, entropyBytes, DataProtectionScope.LocalMachine);
		}
		finally
		{
			// Clearing these locals only drops the references; the plaintext strings remain in
			// memory until collected.
			passwordPlain = null;
			entropyPlain = null;
		}
	}

	/// <summary>
	/// Decrypts the password with the entropy.
	/// </summary>
	/// <param name="encryptedPassword">The encrypted password.</param>
	/// <param name="entropy">The entropy.</param>
	/// <returns></returns>
	public static SecureString DecryptPassword(byte[] encryptedPassword, SecureString entropy)
	{
		// An empty blob is treated like a missing one and yields null.
		if (encryptedPassword == null || entropy == null || encryptedPassword.Length == 0)
		{
			return null;
		}

		var entropyPlain = SecureStringEx.ConvertToString(entropy);
		if (entropyPlain == null)
		{
			return null;
		}

		try
		{
			var entropyBytes = Encoding.UTF8.GetBytes(entropyPlain);
			// Throws CryptographicException if the entropy differs from the one used to encrypt,
			// or the blob comes from another machine.
			var decryptedBytes = ProtectedData.Unprotect(encryptedPassword, entropyBytes, DataProtectionScope.LocalMachine);

			var secureString = new SecureString();
			var decryptedPassword = Encoding.UTF8.GetString(decryptedBytes);
			foreach (var c in decryptedPassword)
			{
				secureString.AppendChar(c);
			}
			// Read-only so callers cannot alter the returned password.
			secureString.MakeReadOnly();
			return secureString;
		}
		finally
		{
			entropyPlain = null;
		}
	}

	/// <summary>
	/// Serializes the byte array to Base64.
	/// </summary>
	/// <param name="byteArray">The byte array.</param>
	/// <returns></returns>
	public static string SerializeByteArrayToBase64(byte[] byteArray)
	{
		return byteArray == null ? null : Convert.ToBase64String(byteArray);
	}

	/// <summary>
	/// Deserializes from Base64 to byte array.
	/// </summary>
	/// <param name="base64String">The base64 string.</param>
	/// <returns></returns>
	public static byte[] DeserializeBase64ToByteArray(string base64String)
	{
		// Throws FormatException on text that is not valid Base64.
		return base64String == null ? null : Convert.FromBase64String(base64String);
	}
}
