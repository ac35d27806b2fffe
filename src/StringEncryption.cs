/*
 * Encrypts a string to Base64 text and decrypts it back with DES, using the provider's default
 * mode and padding and a static key and IV that both methods share. Encrypt turns the text into
 * UTF-8 bytes, writes them through an encryptor stream into memory and Base64-encodes the buffer,
 * and Decrypt runs these steps in reverse.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Telvozo.MyFamilyTree
{
	public static class StringEncryption
	{
		private static readonly byte[] Key = new byte[]
		{ 
			1, 2, 3, 4, 5, 
			6, 7, 8 
		};
		
		private static readonly byte[] Iv = new byte[]
		{ 
			8, 7, 6, 5, 4, 
			3, 2, 1 
		};
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Decrypt(string data)
		{
			byte[] encoded = Convert.FromBase64String(data);
			
			using (var provider = new DESCryptoServiceProvider())
			using (var memoryStream = new MemoryStream())
			using (var cryptoStream = new CryptoStream(memoryStream, provider.CreateDecryptor(Key, Iv), CryptoStreamMode.Write))
			{
				cryptoStream.Write(encoded, 0, encoded.Length);
				// FlushFinalBlock processes the final padded block before the buffer is read, and
				// without it the end of the output would be missing.
				cryptoStream.FlushFinalBlock();
				
				return Encoding.UTF8.GetString(memoryStream.ToArray());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Encrypt(string data)
		{
			byte[] encoded = Encoding.UTF8.GetBytes(data);

			using (var provider = new DESCryptoServiceProvider())
			using (var memoryStream = new MemoryStream())
			using (var cryptoStream = new CryptoStream(memoryStream, provider.CreateEncryptor(Key, Iv), CryptoStreamMode.Write))
			{
				cryptoStream.Write(encoded, 0, encoded.Length);
				cryptoStream.FlushFinalBlock();

				return Convert.ToBase64String(memoryStream.ToArray());
			}
		}
	}
}
