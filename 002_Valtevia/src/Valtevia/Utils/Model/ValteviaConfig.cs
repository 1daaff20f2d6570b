using System.Collections.Generic;
using Valtevia.Utils.Model.Lic;

namespace Valtevia.Utils.Model
{
	/// <summary>
	/// The active configuration: its properties, each found by its alias.
	/// </summary>
	public class ValteviaConfig
	{
		public List<ConfigProperty> Properties { get; set; } = new List<ConfigProperty>();
	}

	public class ConfigProperty
	{
		public string Alias { get; set; }

		public string Value { get; set; }
	}

	/// <summary>
	/// The data of the current operation, and the result of its last command.
	/// </summary>
	public class OperationData
	{
		public RegistrationData RegistrationData { get; set; } = new RegistrationData();

		public string CommandResultMessage { get; private set; }

		public ResultStatus CommandResultStatus { get; private set; }

		public void SetCommandResult(string message, ResultStatus status)
		{
			CommandResultMessage = message;
			CommandResultStatus = status;
		}
	}
}
