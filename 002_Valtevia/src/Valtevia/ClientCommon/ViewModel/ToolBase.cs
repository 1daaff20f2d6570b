using System.ComponentModel;
using Valtevia.Utils;
using Valtevia.Utils.Model;
using Valtevia.Utils.Model.Lic;

namespace Valtevia.ClientCommon.ViewModel
{
	/// <summary>
	/// The base of the view models: property change notification, and the module and the command
	/// that the program using the library hands in.
	/// </summary>
	public abstract class ToolBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public IValteviaModul CurrentIValteviaModul { get; set; }

		/// <summary>
		/// Null while no command runs the view.
		/// </summary>
		public IValteviaCommand CurrentCommand { get; set; }

		protected void OnPropertyRaised(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Ends the command by recording its result in the operation data.
		/// </summary>
		protected void CompleteCommand(bool success, ValteviaCommands command, SaveCommandResults saveResults)
		{
			StaticResources.OperationData.SetCommandResult(command + (success ? " completed" : " ended without a result"), success ? ResultStatus.Success : ResultStatus.Info);
		}

		protected RegistrationMode GetRegistrationMode()
		{
			return StaticResources.GetUserSelectedRegistrationMode();
		}

		protected string GetSimpleTextValue(string key)
		{
			return SimpleStorage.EditGet(key);
		}
	}
}
