/*
 * Declares COM interop types nested in the license provider: a locator interface, the service
 * interface a connection yields, and a creatable locator class. A caller constructs WbemLocator,
 * calls ConnectServer to get an IServiceHandle, then uses that handle's object, class, instance,
 * query and method calls. Every call returns the raw COM status code as an int instead of
 * throwing, so the caller must check each result before using any out value.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using IntelliLock.Licensing;
using MarkerAttributes;

namespace Licensing
{
	internal partial class LicenseKeyProvider : LicenseProvider
	{
		
		
		/// <summary>
		/// ComImport with an IUnknown-based layout makes the runtime call these members by vtable
		/// slot in declaration order, so members must not be reordered, removed or inserted; any
		/// shift sends every later call to the wrong native method. The p0, p1 names carry no
		/// meaning of their own.
		/// </summary>
		[ComImport]
		[Guid("9556dc99-828c-11cf-a37e-00aa003240c7")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IServiceHandle
		{
			/// <summary>
			/// PreserveSig keeps the status code as the int result: zero or positive means success,
			/// negative means failure, and no exception is raised. On success p3 receives a new
			/// handle for the namespace named by p0 and p4 an optional call-result object.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int OpenNamespace([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, out LicenseKeyProvider.IServiceHandle p3, out LicenseKeyProvider.IIndexedValueStore p4);

			/// <summary>
			/// Takes an object of the same ISecurityHelper type that the Async members accept as
			/// their last argument, so it can identify one of those pending calls.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int CancelAsyncCall([In] LicenseKeyProvider.ISecurityHelper p0);

			/// <summary>
			/// Returns through p1 an ISecurityHelper, the type the Async members take, with p0 as
			/// flags.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int QueryObjectSink([In][MarshalAs(UnmanagedType.I4)] int p0, out LicenseKeyProvider.ISecurityHelper p1);

			/// <summary>
			/// Fetches the single object named by path p0 into p3; p3 is only usable when the
			/// returned code shows success.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int GetObject([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, out LicenseKeyProvider.IObjectAccess p3, out LicenseKeyProvider.IIndexedValueStore p4);

			/// <summary>
			/// Unlike GetObject it has no out parameters; its outcome goes to the ISecurityHelper
			/// given last, the same object type CancelAsyncCall takes.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int GetObjectAsync([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, [In] LicenseKeyProvider.ISecurityHelper p3);

			/// <summary>
			/// Writes the class object p0 with flags p1 and context p2; p3 may receive a
			/// call-result object.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int PutClass([In] LicenseKeyProvider.IObjectAccess p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, out LicenseKeyProvider.IIndexedValueStore p3);

			/// <summary>
			/// Async form of PutClass: same inputs, but the result is delivered through p3 instead
			/// of an out value.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int PutClassAsync([In] LicenseKeyProvider.IObjectAccess p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, [In] LicenseKeyProvider.ISecurityHelper p3);

			/// <summary>
			/// Deletes the class named by the string p0 rather than by an object.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int DeleteClass([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, out LicenseKeyProvider.IIndexedValueStore p3);

			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int DeleteClassAsync([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, [In] LicenseKeyProvider.ISecurityHelper p3);

			/// <summary>
			/// Yields an enumerator in p3 instead of one object, so results are read by stepping
			/// through p3.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int CreateClassEnum([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, out LicenseKeyProvider.IEnumWbemClassObject p3);

			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int CreateClassEnumAsync([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, [In] LicenseKeyProvider.ISecurityHelper p3);

			/// <summary>
			/// Same shape as PutClass but for an instance object.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int PutInstance([In] LicenseKeyProvider.IObjectAccess p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, out LicenseKeyProvider.IIndexedValueStore p3);

			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int PutInstanceAsync([In] LicenseKeyProvider.IObjectAccess p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, [In] LicenseKeyProvider.ISecurityHelper p3);

			/// <summary>
			/// Deletes the instance named by the path string p0.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int DeleteInstance([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, out LicenseKeyProvider.IIndexedValueStore p3);

			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int DeleteInstanceAsync([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, [In] LicenseKeyProvider.ISecurityHelper p3);

			/// <summary>
			/// Like CreateClassEnum, yields an enumerator over instances in p3.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int CreateInstanceEnum([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, out LicenseKeyProvider.IEnumWbemClassObject p3);

			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int CreateInstanceEnumAsync([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.I4)] int p1, [In] LicenseKeyProvider.IContextCollection p2, [In] LicenseKeyProvider.ISecurityHelper p3);

			/// <summary>
			/// Takes two strings before the flags, unlike the single path of the object calls, and
			/// yields its results as an enumerator in p4.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int ExecQuery([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.BStr)] string p1, [In][MarshalAs(UnmanagedType.I4)] int p2, [In] LicenseKeyProvider.IContextCollection p3, out LicenseKeyProvider.IEnumWbemClassObject p4);

			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int ExecQueryAsync([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.BStr)] string p1, [In][MarshalAs(UnmanagedType.I4)] int p2, [In] LicenseKeyProvider.IContextCollection p3, [In] LicenseKeyProvider.ISecurityHelper p4);

			/// <summary>
			/// Same signature as ExecQuery, yielding in p4 an enumerator of notifications instead
			/// of query results.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int ExecNotificationQuery([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.BStr)] string p1, [In][MarshalAs(UnmanagedType.I4)] int p2, [In] LicenseKeyProvider.IContextCollection p3, out LicenseKeyProvider.IEnumWbemClassObject p4);

			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int ExecNotificationQueryAsync([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.BStr)] string p1, [In][MarshalAs(UnmanagedType.I4)] int p2, [In] LicenseKeyProvider.IContextCollection p3, [In] LicenseKeyProvider.ISecurityHelper p4);

			/// <summary>
			/// Runs method p1 on object p0, passing input object p4; on success p5 holds the output
			/// object and p6 an optional call result.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int ExecMethod([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.BStr)] string p1, [In][MarshalAs(UnmanagedType.I4)] int p2, [In] LicenseKeyProvider.IContextCollection p3, [In] LicenseKeyProvider.IObjectAccess p4, out LicenseKeyProvider.IObjectAccess p5, out LicenseKeyProvider.IIndexedValueStore p6);

			/// <summary>
			/// Async form of ExecMethod: no out values; output arrives through p5.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			[return: MarshalAs(UnmanagedType.I4)]
			int ExecMethodAsync([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.BStr)] string p1, [In][MarshalAs(UnmanagedType.I4)] int p2, [In] LicenseKeyProvider.IContextCollection p3, [In] LicenseKeyProvider.IObjectAccess p4, [In] LicenseKeyProvider.ISecurityHelper p5);
		}

		/// <summary>
		/// A single-member interface, so slot order is trivial, but its signature must still match
		/// the native one exactly; WbemLocator implements it so a created locator can be used
		/// through this type.
		/// </summary>
		[ComImport]
		[Guid("dc12a687-737f-11cf-884d-00aa004b2e24")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IServerLocator
		{
			/// <summary>
			/// On success p7 holds the service handle used for every later call; the WbemLocator
			/// signature below gives the meaning of p0 to p6.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int ConnectServer([In][MarshalAs(UnmanagedType.BStr)] string p0, [In][MarshalAs(UnmanagedType.BStr)] string p1, [In][MarshalAs(UnmanagedType.BStr)] string p2, [In][MarshalAs(UnmanagedType.BStr)] string p3, [In][MarshalAs(UnmanagedType.I4)] int p4, [In][MarshalAs(UnmanagedType.BStr)] string p5, [In][MarshalAs(UnmanagedType.Interface)] LicenseKeyProvider.IContextCollection p6, [MarshalAs(UnmanagedType.Interface)] out LicenseKeyProvider.IServiceHandle p7);
		}
		
		
		/// <summary>
		/// ComImport on a class makes new WbemLocator() create the COM object whose class ID is the
		/// Guid above; a COMException is thrown if that class is not registered. The class has no
		/// managed body.
		/// </summary>
		[ComImport]
		[Guid("4590f811-1d3a-11d0-891f-00aa004b2e24")]
		internal class WbemLocator : LicenseKeyProvider.IServerLocator
		{
			/// <summary>
			/// A ComImport class must declare its members extern with InternalCall and no body; the
			/// runtime routes the call to the COM object's ConnectServer, and the parameter names
			/// here document IServerLocator's p0 to p7.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			public virtual extern int ConnectServer([MarshalAs(UnmanagedType.BStr)] string networkResource, [MarshalAs(UnmanagedType.BStr)] string userName, [MarshalAs(UnmanagedType.BStr)] string userPassword, [MarshalAs(UnmanagedType.BStr)] string locale, [MarshalAs(UnmanagedType.I4)] int wbemConnectOption, [MarshalAs(UnmanagedType.BStr)] string authority, [MarshalAs(UnmanagedType.Interface)] LicenseKeyProvider.IContextCollection ctx, [MarshalAs(UnmanagedType.Interface)] out LicenseKeyProvider.IServiceHandle wbemServices);
		}
	}
}
