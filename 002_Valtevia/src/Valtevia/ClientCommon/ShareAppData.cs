/*
 * Holds process-wide static settings and license state for the client. Every field and property is
 * public and mutable, so any code can read or replace it at any time.
 */
using System.Collections.Generic;
using Valtevia.Utils.Model;

namespace Valtevia.ClientCommon
{
	public static class ShareAppData
	{
		public static string FTP_HOST = "<ftp-host>";

		public static string FTP_USER_NAME = "<ftp-user-name>";

		public static string FTP_PASSWORD = "<ftp-password>";

		public static string FTP_LIC_DOWNLOAD_PATH = "<license-download-path>";

		public static int DAYS_LIMIT = 5;

		public static string LicFileExtension = "<license-file-extension>";

		/// <summary>
		/// One list instance is created at type initialization and shared by every reader, since
		/// the field is static.
		/// </summary>
		public static List<Field> ClientDataFields = new List<Field>();

		public static byte[] CurrentLic { get; set; }

		public static string HardwareID { get; set; }

		public static string ProductName { get; set; }

		public static string ProductVersion { get; set; }

		public static string LicFilePath { get; set; }

		public static string LicStatus { get; set; }
	}
}
