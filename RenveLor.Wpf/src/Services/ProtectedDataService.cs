/*
 * Encrypts and decrypts strings with Windows DPAPI in the current-user scope, returning Base64
 * text. The user string is hashed with SHA-256 and used as extra entropy, so decryption needs both
 * the same Windows account and the same user string.
 */
using RenveLor.Core.Services;
using System;
using System.Security.Cryptography;
using System.Text;

namespace RenveLor.Wpf.Services
{
	/// <summary>
	/// 保護されたデータサービス
	/// </summary>
	internal class ProtectedDataService : IProtectedDataService
	{
		/// <summary>
		/// 文字列を暗号化する
		/// </summary>
		/// <param name="type"></param>
		/// <param name="data"></param>
		/// <param name="user"></param>
		/// <returns></returns>
		public string GetEncryptedString(ProtectedDataType type, string data, string user)
		{
			// Text is encoded as UTF-8, then protected; the cipher bytes are returned as Base64.
			return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(data), getHashData(user), DataProtectionScope.CurrentUser));
		}

		/// <summary>
		/// 暗号化されているかもしれない文字列を複合化する
		/// </summary>
		/// <param name="type"></param>
		/// <param name="data"></param>
		/// <param name="user"></param>
		/// <returns></returns>
		public string GetDecryptedString(ProtectedDataType type, string data, string user)
		{
			try
			{
				// Input that is not Base64, was made for another user string or account, or is
				// plain text fails here.
				var decrypted = ProtectedData.Unprotect(Convert.FromBase64String(data), getHashData(user), DataProtectionScope.CurrentUser);
				return Encoding.UTF8.GetString(decrypted);
			}
			catch
			{
				// Every failure yields an empty string rather than an exception.
				return "";
			}
		}

		private byte[] getHashData(string value)
		{
			// Null or empty user strings give no entropy, so the data is protected by the account
			// alone.
			if (string.IsNullOrEmpty(value))
				return null;
			var sha = SHA256.Create();
			var data = Encoding.UTF8.GetBytes(value);
			return sha.ComputeHash(data);
		}
	}
}
