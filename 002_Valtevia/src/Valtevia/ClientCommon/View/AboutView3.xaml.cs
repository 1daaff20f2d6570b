using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Valtevia.ClientCommon.View
{
	// Token: 0x0200000B RID: 11
	public partial class AboutView3 : Window
	{
		/// <summary>
		/// GWL_STYLE selects the window style word; WS_SYSMENU (0x80000) is its bit for the
		/// title-bar system menu and close button.
		/// </summary>
		public AboutView3()
		{
			InitializeComponent();
			SourceInitialized += (sender, e) =>
			{
				IntPtr handle = new WindowInteropHelper(this).Handle;
				SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_SYSMENU);
			};
		}

		// Token: 0x06000040 RID: 64 RVA: 0x00002B64 File Offset: 0x00000D64
		[DllImport("user32.dll", SetLastError = true)]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		// Token: 0x06000041 RID: 65 RVA: 0x00002B7C File Offset: 0x00000D7C
		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		// Token: 0x0400005E RID: 94
		private const int GWL_STYLE = -16;

		// Token: 0x0400005F RID: 95
		private const int WS_SYSMENU = 524288;
	}
}
