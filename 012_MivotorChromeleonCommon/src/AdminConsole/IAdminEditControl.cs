using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.Common.AdminConsole
{
	/// <summary>
	/// An interface to any root-level plugin class.
	/// </summary>
	public interface IAdminEditControl
	{
		/// <summary>
		/// The edit control showing plugin data and accepting modifications.
		/// </summary>
		Control EditControl { get; }

		/// <summary>
		/// This method is called when focusing this plugin.
		/// </summary>
		void OnActivate();

		/// <summary>
		/// This method is called when defocusing this plugin.
		/// </summary>
		/// <returns><b>True</b> if the item may be hidden.</returns>
		bool OnDeactivate();

		/// <summary>
		/// Notifies the edit control that a key was released.
		/// </summary>
		/// <param name="keyEventArgs">The key event arguments.</param>
		void OnKeyUp(KeyEventArgs keyEventArgs);

		/// <summary>
		/// Notifies the edit control that a key was pressed.
		/// </summary>
		/// <param name="keyPressEventArgs">The key press event arguments.</param>
		void OnKeyPress(KeyPressEventArgs keyPressEventArgs);

		/// <summary>
		/// Notifies the edit control that a key was pressed.
		/// </summary>
		/// <param name="keyEventArgs">The key press event arguments.</param>
		void OnKeyDown(KeyEventArgs keyEventArgs);

		#region Modifications

		/// <summary>
		/// Returns true if there are unsaved modifications of edited data.
		/// </summary>
		bool Modified { get; }

		/// <summary>
		/// Raised when the modified flag is changed.
		/// </summary>
		event EventHandler ModifiedChanged;

		/// <summary>
		/// Save modifications of the currently selected edit view.
		/// </summary>
		SaveModificationsResult SaveModifications();

		/// <summary>
		/// Revert changes of the currently selected edit view.
		/// </summary>
		SaveModificationsResult RevertModifications();

		/// <summary>
		/// Queries the plugin for unsaved modifications and the user to clear them.
		/// </summary>
		SaveModificationsResult AskAndSaveModifications();

		#endregion
	}

	/// <summary>
	/// Result of saving or reverting modifications.
	/// </summary>
	/// <see cref="IAdminEditControl.SaveModifications"/>
	public enum SaveModificationsResult
	{
		/// <summary>
		/// No modification had to be performed, because the plugin had been unchanged when it was called.
		/// </summary>
		NothingToSave,

		/// <summary>
		/// The modifications were saved.
		/// </summary>
		Saved,

		/// <summary>
		/// The modifications were reverted.
		/// </summary>
		Reverted,

		/// <summary>
		/// The operation has been canceled by user request.
		/// </summary>
		Canceled,

		/// <summary>
		/// The operation has been aborted.
		/// </summary>
		Aborted
	}
}
