using System;
using System.Windows;
using Valtevia.Utils.Model;

namespace Valtevia.ClientCommon
{
	/// <summary>
	/// The module of the program using the library that runs a view; that program implements it.
	/// </summary>
	public interface IValteviaModul
	{
		void SetCommandResult(IValteviaCommand command, string message, ResultStatus status, DateTime time, string code);

		/// <summary>
		/// Calls onResultClosed once the result has been shown and closed.
		/// </summary>
		void SetCommandResult(IValteviaCommand command, string message, ResultStatus status, DateTime time, string code, Action onResultClosed);
	}

	/// <summary>
	/// The command that runs a view; the program using the library implements it.
	/// </summary>
	public interface IValteviaCommand
	{
		void EmitActionCommand(Window view, ValteviaCommands command);

		string GetTextFieldValue(string name);
	}
}
