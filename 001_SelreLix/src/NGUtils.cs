using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace SelreLix
{
	/// <summary>
	/// Paths of the add-in, encryption of stored passwords and COM release.
	/// </summary>
	public static class NGUtils
	{
		private static readonly byte[] salt = Encoding.UTF8.GetBytes("GarbeBex Inbox stored password");
		private static byte[] key;

		/// <summary>The user's app-data folder of the add-in, ending with a separator; created if missing.</summary>
		public static string GetUserAppDataPath()
		{
			string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GarbeBex"), "Inbox");
			Directory.CreateDirectory(path);
			return path + Path.DirectorySeparatorChar;
		}

		/// <summary>The folder of SelreLix.dll, ending with a separator.</summary>
		public static string GetAssemblyDir()
		{
			return Path.GetDirectoryName(typeof(NGUtils).Assembly.Location) + Path.DirectorySeparatorChar;
		}

		/// <summary>The folder the news-page stylesheets (.xslt) ship in, ending with a separator.</summary>
		public static string GetRenderStylesheetDir()
		{
			return GetAssemblyDir() + "Stylesheets" + Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// AES with a key derived from the user's name: a value can be read back by the same user
		/// only. The random IV is stored in front of the cipher text; the whole is Base64.
		/// </summary>
		public static string EncryptString(string text)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = Key;
				aes.GenerateIV();
				byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
				byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
				byte[] result = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(result, 0);
				cipher.CopyTo(result, aes.IV.Length);
				return Convert.ToBase64String(result);
			}
		}

		/// <summary>Throws (FormatException, CryptographicException) on a value it did not make.</summary>
		public static string DecryptString(string encrypted)
		{
			byte[] data = Convert.FromBase64String(encrypted);
			using (Aes aes = Aes.Create())
			{
				aes.Key = Key;
				byte[] iv = new byte[aes.BlockSize / 8];
				if (data.Length < iv.Length + iv.Length)
					throw new CryptographicException("Not an encrypted value");
				Array.Copy(data, iv, iv.Length);
				aes.IV = iv;
				byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
				return Encoding.UTF8.GetString(plain);
			}
		}

		private static byte[] Key
		{
			get
			{
				if (key == null)
				{
					using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes("SelreLix:" + Environment.UserName, salt, 1000))
						key = kdf.GetBytes(32);
				}
				return key;
			}
		}

		/// <summary>Releases a real COM object; a managed object (or null) is left alone.</summary>
		public static void ReleaseComObject(object obj)
		{
			if (obj != null && Marshal.IsComObject(obj))
				Marshal.ReleaseComObject(obj);
		}
	}
}
