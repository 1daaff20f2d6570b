/*
 * Holds fixed texts shown to the user; the three NoKey messages differ only in the registration
 * kind they name, and SendRequestSuccess gives the same notice without promising a key.
 */
namespace Valtevia.Utils
{
	/// <summary>
	/// The messages that the service shows the user.
	/// </summary>
	public static class ValteviaServiceMessages
	{
		public const string Registration_Save_Success = "The registration form has been saved.";

		public const string DemoRequestNoKey = "Your demo registration request has been sent. The activation key will follow.";

		public const string LimitedRequestNoKey = "Your limited registration request has been sent. The activation key will follow.";

		public const string FullRequestNoKey = "Your full registration request has been sent. The activation key will follow.";

		public const string SendRequestSuccess = "Your registration request has been sent.";
	}
}
