/*
 * Code-behind only loads the window's XAML-defined content and adds no behavior.
 */
using System.Windows;

namespace Valtevia.ClientCommon.View
{
	public partial class ProgressDialog : Window
	{
		public ProgressDialog()
		{
			InitializeComponent();
		}
	}
}
