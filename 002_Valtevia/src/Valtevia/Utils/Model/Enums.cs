/*
 * Enumerations of modes, property types and commands; ToolBase records Success or Info as a
 * command's ResultStatus.
 */
namespace Valtevia.Utils.Model
{
	public enum UserMode
	{
		Developer,
		Admin,
		Manager
	}

	public enum PropertyType
	{
		HardwareID
	}

	public enum ResultStatus
	{
		Info,
		Success
	}

	public enum ValteviaCommands
	{
		Close
	}

	public enum SaveCommandResults
	{
		SaveResultOnRequest
	}
}
