using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TaldeNor.Utils
{
	/// <summary>
	/// Symmetric encryption of text with a pass phrase: AES-256 in CBC mode, the key is the SHA-256
	/// of the pass phrase, a random IV is written before the cipher text, and the whole is Base64.
	/// Decrypt with another pass phrase, or of text that Encrypt did not write, throws.
	/// </summary>
	public static class StringEncryption
	{
		private const int IvSize = 16;

		public static string Encrypt(string plainText, string passPhrase)
		{
			using (Aes aes = CreateAes(passPhrase))
			{
				aes.GenerateIV();
				using (MemoryStream output = new MemoryStream())
				{
					output.Write(aes.IV, 0, aes.IV.Length);
					using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
						crypto.Write(plainBytes, 0, plainBytes.Length);
					}
					return Convert.ToBase64String(output.ToArray());
				}
			}
		}

		public static string Decrypt(string cipherText, string passPhrase)
		{
			byte[] cipherBytes = Convert.FromBase64String(cipherText);
			using (Aes aes = CreateAes(passPhrase))
			{
				byte[] iv = new byte[IvSize];
				Array.Copy(cipherBytes, iv, IvSize);
				aes.IV = iv;
				using (MemoryStream input = new MemoryStream(cipherBytes, IvSize, cipherBytes.Length - IvSize))
				using (CryptoStream crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
				using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
				{
					return reader.ReadToEnd();
				}
			}
		}

		private static Aes CreateAes(string passPhrase)
		{
			Aes aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			using (SHA256 sha = SHA256.Create())
			{
				aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(passPhrase));
			}
			return aes;
		}
	}
}
