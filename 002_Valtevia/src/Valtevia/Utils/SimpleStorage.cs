using System.Collections.Generic;

namespace Valtevia.Utils
{
	/// <summary>
	/// The text values of the process, each under its key.
	/// </summary>
	public static class SimpleStorage
	{
		private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		/// <summary>
		/// Returns null for a key that holds no value.
		/// </summary>
		public static string EditGet(string key)
		{
			values.TryGetValue(key, out string value);
			return value;
		}

		public static void EditSetOrAdd(string key, string value)
		{
			values[key] = value;
		}
	}
}
