using System;
using System.Text;

namespace Valtevia.Utils
{
	public static class MachineDataUtils
	{
		/// <summary>
		/// The content, in base64, sent in place of machine data that could not be packed.
		/// </summary>
		public static string GetError()
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes("Error: the machine data could not be packed."));
		}
	}
}
