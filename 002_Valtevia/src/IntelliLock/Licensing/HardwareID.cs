/*
 * Offers a static builder of a hardware identifier from chosen components and a static checker of
 * such an identifier, but both give fixed results: the builder returns null and the checker
 * reports every flag as false.
 */
using System.Management;
using System.Net.NetworkInformation;
using System.Security;
using System.Security.Permissions;
using IntelliLock;

namespace IntelliLock.Licensing
{
	internal class HardwareID
	{
		public static string GetHardwareID(bool UseProcessorID, bool UseHardDriveID, bool UseMotherboardID, bool UseWindowsProductKey, bool UseMACAddress, bool Use8DitIdetifier)
		{
			return null;
		}

		public static void ValidateHardwareID(string HardwareID, out bool HardwareIDValid, out bool ProcessorIDOK,
			out bool HardDriveIDOK, out bool MotherboardIDOK, out bool WindowsProductKeyOK, out bool MACAddressOK, out bool EightDigitIdentifierOK)
		{
			// C# requires all seven out flags to be set before return; each gets false whatever
			// string is passed, null included.
			HardwareIDValid = false;
			ProcessorIDOK = false;
			HardDriveIDOK = false;
			MotherboardIDOK = false;
			WindowsProductKeyOK = false;
			MACAddressOK = false;
			EightDigitIdentifierOK = false;
		}
	}
}
