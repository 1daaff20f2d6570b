using System.Diagnostics;

namespace Valtevia.Utils
{
	public enum LogType
	{
		Operation
	}

	/// <summary>
	/// Writes the process's errors to its trace listeners, under their log type.
	/// </summary>
	public static class Logger
	{
		public static void AddError(string message, LogType type)
		{
			Trace.WriteLine(message, "Error (" + type + ")");
		}
	}
}
