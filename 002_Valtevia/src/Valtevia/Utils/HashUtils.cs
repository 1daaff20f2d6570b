using System.Security.Cryptography;
using System.Text;

namespace Valtevia.Utils
{
	public static class HashUtils
	{
		/// <summary>
		/// The SHA-256 hash of the text in the given encoding, as lowercase hexadecimal.
		/// </summary>
		public static string GetSHA256Hash(string text, Encoding encoding)
		{
			using (SHA256 sha256 = SHA256.Create())
			{
				StringBuilder hash = new StringBuilder();
				foreach (byte b in sha256.ComputeHash(encoding.GetBytes(text)))
					hash.Append(b.ToString("x2"));
				return hash.ToString();
			}
		}
	}
}
