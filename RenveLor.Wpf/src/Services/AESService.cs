/*
 * Encrypts and decrypts files, byte arrays and text with AES in CBC mode with PKCS7 padding. It
 * uses one key and one IV, which the constructor parses from dash-separated hex strings. The core
 * encrypt and decrypt methods first check the loaded flag, and on failure they return false or
 * null instead of throwing, so callers must test the result. Text is converted through UTF-8, and
 * the text-to-text pair carries the ciphertext as uppercase hex with no separators.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RenveLor.Wpf.Services
{
	class AESService : RenveLor.Core.Services.IAESService
	{
		const int KEY_SIZE = 256;//Bit
		const int BLOCK_SIZE = 128;//Bit
		/// <summary>
		/// Files are passed through the crypto stream in chunks of this many bytes, so memory use
		/// stays the same whatever the file size.
		/// </summary>
		const int PROCESS_BYTE = 1024;//Byte

		private static AESService instance;
		/// <summary>
		/// Built on first access and reused after that, although the public constructor still
		/// allows separate instances.
		/// </summary>
		public static AESService Instance => instance ?? (instance = new AESService());

		/// <summary>
		/// Each dash-separated pair becomes one byte, so this string yields 32 bytes for the
		/// 256-bit key and the IV string yields 16 bytes, matching the 128-bit block.
		/// </summary>
		readonly string keyString = "00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00";
		readonly string ivString = "00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00";

		/// <summary>
		/// Keyの読込,IVの確認ができたときのみtrue
		/// </summary>
		private bool isDataLoaded = false;
		/// <summary>
		/// AESを管理するクラス
		/// </summary>
		System.Security.Cryptography.Aes aes;

		public AESService()
		{
			aes = System.Security.Cryptography.Aes.Create();
			aes.KeySize = KEY_SIZE;
			aes.Mode = System.Security.Cryptography.CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			// Runs after the cipher settings so that the parsed key and IV replace any that the
			// provider would otherwise generate.
			loadKeyAndIV();
		}

		/// <summary>
		/// Installs the key and IV, and sets the flag, only when both strings parse to arrays;
		/// otherwise every operation refuses to run.
		/// </summary>
		public void loadKeyAndIV()
		{
			var key = createBinaryFromString(keyString);
			var iv = createBinaryFromString(ivString);
			isDataLoaded = (key != null) && (iv != null);
			if(isDataLoaded)
			{
				aes.Key = key;
				aes.IV = iv;
			}
		}

		/// <summary>
		/// Null or empty input gives null, which loadKeyAndIV treats as not loaded; "0A-FF" gives
		/// {0x0A, 0xFF}.
		/// </summary>
		private byte[] createBinaryFromString(string data)
		{
			if(string.IsNullOrEmpty(data)) { return null; }
			return data.Split('-').Select(b => Convert.ToByte(b, 16)).ToArray();
		}

		public bool EncryptFileWithAES(string sourceFile, string destFile)
		{
			if(!isDataLoaded) { return false; }
			try
			{
				// The usings are disposed in reverse order, so the input closes first and then the
				// CryptoStream writes the final padded block before the output file closes.
				using(var encryptor = aes.CreateEncryptor())
				using(var outFs = new FileStream(destFile, FileMode.Create, FileAccess.Write))
				using(var cryptoStream = new CryptoStream(outFs, encryptor, CryptoStreamMode.Write))
				using(var inFs = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))

				{
					byte[] buffer = new byte[PROCESS_BYTE];
					int count;
					while((count = inFs.Read(buffer, 0, buffer.Length)) > 0)
					{
						cryptoStream.Write(buffer, 0, count);
					}
					return true;
				}
			}
			catch(Exception e)
			{
				// Any I/O or cryptographic error reports false; the destination file may already
				// have been created or partly written.
				return false;
			}
		}

		public bool DecryptFileWithAES(string sourceFile, string destFile)
		{
			if(!isDataLoaded) { return false; }
			try
			{
				using(var encryptor = aes.CreateDecryptor())
				using(var inFs = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
				using(var cryptoStream = new CryptoStream(inFs, encryptor, CryptoStreamMode.Read))
				using(var outFs = new FileStream(destFile, FileMode.Create, FileAccess.Write))
				{
					byte[] buffer = new byte[PROCESS_BYTE];
					int count;
					// Reading through the decrypting stream removes the PKCS7 padding at the end;
					// a wrong key or damaged data shows up as an exception, which becomes false.
					while((count = cryptoStream.Read(buffer, 0, buffer.Length)) > 0)
					{
						outFs.Write(buffer, 0, count);
					}
					return true;
				}
			}

			catch(Exception e)
			{
				return false;
			}
		}

		public byte[] EncryptTextWithAES(string sourceText)
		{
			return EncryptByteWithAES(Encoding.UTF8.GetBytes(sourceText));
		}
		public byte[] EncryptByteWithAES(byte[] source)
		{
			if(!isDataLoaded) { return null; }
			try
			{
				using(var encryptor = aes.CreateEncryptor())
				{
					// Encrypts and pads the whole array in one call, so 5 input bytes give 16
					// output bytes and 16 input bytes give 32.
					return encryptor.TransformFinalBlock(source, 0, source.Length);
				}
			}
			catch(Exception e)
			{
				return null;
			}
		}

		public string DecryptToTextWithAES(byte[] source)
		{
			var data = DecryptToByteWithAES(source);
			// A failure and null or empty input both come back as an empty string, which looks the
			// same as a decrypted empty text.
			if(data == null) { return ""; }
			return Encoding.UTF8.GetString(data);
		}

		public byte[] DecryptToByteWithAES(byte[] source)
		{
			if(!isDataLoaded || (source == null) || (source.Length == 0)) { return null; }

			try
			{
				using(var decryptor = aes.CreateDecryptor())
				{
					return decryptor.TransformFinalBlock(source, 0, source.Length);
				}
			}
			catch(Exception e)
			{
				return null;
			}
		}

		public string EncryptTextToTextWithAES(string sourceText)
		{

			// BitConverter produces "0A-FF"; removing the dashes leaves "0AFF", the form that
			// DectyptTextToTextWithAES parses.
			return BitConverter.ToString(EncryptTextWithAES(sourceText)).Replace("-", "");
		}

		public string DectyptTextToTextWithAES(string sourceText)
		{
			// Every two characters become one byte, so "0AFF" gives {0x0A, 0xFF}; an odd trailing
			// character is ignored.
			int size = sourceText.Length / 2;
			byte[] data = new byte[size];
			int index = 0;
			for(int i = 0; i < size; ++i)
			{
				data[i] = Convert.ToByte(sourceText.Substring(index, 2), 16);
				index += 2;
			}
			return DecryptToTextWithAES(data);
		}



	}
}
