using System;
using System.Collections.Generic;

namespace Valtevia.Utils.Model.Lic
{
	public enum RegistrationMode
	{
		DemoRegistration,
		LimitedRegistration,
		FullRegistration
	}

	/// <summary>
	/// A request for an activation key, with the files sent along with it.
	/// </summary>
	public class ActivationRequest
	{
		public string Notes { get; set; }

		public bool IsRequired { get; set; }

		public DateTime RegisterTime { get; set; }

		public RegistrationMode RequestMode { get; set; }

		public List<GenericFileInfo> RequestFiles { get; set; }

		public string HardwareID { get; set; }

		public string Comments { get; set; }

		public string ActKeyId { get; set; }
	}

	/// <summary>
	/// A file sent as text; IsBase64String tells that the text is the file's content in base64.
	/// </summary>
	public class GenericFileInfo
	{
		public bool IsBase64String { get; set; }

		public string FileName { get; set; }

		public string StringContent { get; set; }
	}

	/// <summary>
	/// The duration in days and the expiry date of the registration asked for.
	/// </summary>
	public class RegistrationData
	{
		public int Duration { get; set; }

		public DateTime RequestExpireDate { get; set; }
	}

	public class ActivationKey
	{
		public string Id { get; set; }
	}
}
