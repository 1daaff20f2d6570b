using Valtevia.Utils.Model;
using Valtevia.Utils.Model.Lic;

namespace Valtevia.Utils
{
	/// <summary>
	/// The state that the program using the library sets for the whole process.
	/// </summary>
	public static class StaticResources
	{
		/// <summary>
		/// Null while no configuration is active.
		/// </summary>
		public static ValteviaConfig ActiveValteviaConfig { get; set; }

		public static UserMode UserMode { get; set; }

		public static bool IsOfflineMode { get; set; }

		public static OperationData OperationData { get; set; } = new OperationData();

		public static ActivationKey UserActivationKey { get; set; }

		public static RegistrationMode UserSelectedRegistrationMode { get; set; }

		public static RegistrationMode GetUserSelectedRegistrationMode()
		{
			return UserSelectedRegistrationMode;
		}
	}
}
