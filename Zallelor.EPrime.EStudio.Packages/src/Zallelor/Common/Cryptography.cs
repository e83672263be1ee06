using System;
using System.Security.Cryptography;
using System.Text;

namespace Zallelor.Common
{
	/// <summary>
	/// Reversible encryption of text (AES with a fixed key and a random IV), written as Base64 so
	/// the result is plain text that never starts like XML.
	/// </summary>
	public static class Cryptography
	{
		private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Zallelor.Common.Cryptography"));

		public static string EncryptString(string text)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = Key;
				byte[] plain = Encoding.UTF8.GetBytes(text);
				byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
				byte[] result = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(result, 0);
				cipher.CopyTo(result, aes.IV.Length);
				return Convert.ToBase64String(result);
			}
		}

		/// <summary>
		/// Text that is not the output of EncryptString gives an empty string.
		/// </summary>
		public static string DecryptString(string text)
		{
			try
			{
				byte[] data = Convert.FromBase64String(text);
				using (Aes aes = Aes.Create())
				{
					byte[] iv = new byte[aes.BlockSize / 8];
					Array.Copy(data, iv, iv.Length);
					byte[] plain = aes.CreateDecryptor(Key, iv).TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
					return Encoding.UTF8.GetString(plain);
				}
			}
			catch (Exception)
			{
				return "";
			}
		}
	}
}
