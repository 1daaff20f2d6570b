using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using IntelliLock.Licensing;
using Valtevia.ClientCommon;

namespace Licensing
{
	internal partial class LicenseKeyProvider
	{
		/// <summary>
		/// Grants a licence only when this machine's hardware ID is valid. The ID and the outcome
		/// of its check are kept in ShareAppData for the rest of the process.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			ShareAppData.HardwareID = HardwareID.GetHardwareID(true, true, true, false, true, false);
			HardwareID.ValidateHardwareID(ShareAppData.HardwareID, out bool hardwareIDValid, out _, out _, out _, out _, out _, out _);
			ShareAppData.LicStatus = hardwareIDValid ? "Valid" : "Invalid";
			if (hardwareIDValid)
				return new HardwareLicense(ShareAppData.HardwareID);
			if (allowExceptions)
				throw new LicenseException(type, instance, "The hardware ID of this machine is not valid for " + type.Name + ".");
			return null;
		}

		/// <summary>
		/// The licence granted to a machine, keyed by its hardware ID.
		/// </summary>
		private sealed class HardwareLicense : License
		{
			private readonly string key;

			public HardwareLicense(string key)
			{
				this.key = key;
			}

			public override string LicenseKey => key;

			public override void Dispose()
			{
			}
		}

		/// <summary>
		/// The WMI call context, passed on to the services interface.
		/// </summary>
		[ComImport]
		[Guid("44aca674-e8fc-11d0-a07c-00c04fb68820")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IContextCollection
		{
		}

		/// <summary>
		/// The result of a semisynchronous WMI call.
		/// </summary>
		[ComImport]
		[Guid("44aca675-e8fc-11d0-a07c-00c04fb68820")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IIndexedValueStore
		{
		}

		/// <summary>
		/// The sink that receives the results of an asynchronous WMI call.
		/// </summary>
		[ComImport]
		[Guid("7c857801-7381-11cf-884d-00aa004b2e24")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface ISecurityHelper
		{
		}

		/// <summary>
		/// A WMI class or instance.
		/// </summary>
		[ComImport]
		[Guid("dc12a681-737f-11cf-884d-00aa004b2e24")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IObjectAccess
		{
		}

		/// <summary>
		/// The enumerator of the classes or instances that a WMI query returns.
		/// </summary>
		[ComImport]
		[Guid("027947e1-d731-11ce-a357-000000000001")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IEnumWbemClassObject
		{
		}
	}
}
