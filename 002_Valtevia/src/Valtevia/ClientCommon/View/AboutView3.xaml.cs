/*
 * Shows a window whose system menu is removed by clearing one style bit once a native handle
 * exists, which also hides the caption's close, minimize and maximize buttons.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Valtevia.ClientCommon.View
{
	public partial class AboutView3 : Window
	{
		public AboutView3()
		{
			InitializeComponent();
			// The native handle only exists from SourceInitialized on, so the style change is
			// deferred until then.
			SourceInitialized += (sender, e) =>
			{
				IntPtr handle = new WindowInteropHelper(this).Handle;
				SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_SYSMENU);
			};
		}

		[DllImport("user32.dll", SetLastError = true)]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		private const int GWL_STYLE = -16;

		/// <summary>
		/// 0x80000, the system-menu style bit that the constructor masks out.
		/// </summary>
		private const int WS_SYSMENU = 524288;
	}
}
