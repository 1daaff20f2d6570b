using System.Windows;

namespace Valtevia.ClientCommon.View
{
	// Token: 0x0200000F RID: 15
	public partial class ProgressDialog : Window
	{
		public ProgressDialog()
		{
			// Loads the XAML layout; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
