/*
 * Base WinForms control for sequence views. Change commands are handed to SequenceEditorCommands
 * with this control as the target. Each ISequenceViewHost member is an explicit implementation
 * that forwards to a protected virtual hook. Each IMultiMessageBarController member forwards to
 * MessageBarController. The hooks default to not closing, messages allowed, no selection, a no-op
 * refresh and no status, so subclasses override only what they need.
 */
using System;
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Utilities;
using System.ComponentModel;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.SequenceEditorControl {
	/// <summary>
	/// Unified base class for sequence view controls.
	/// </summary>
	public partial class SequenceEditorBaseView : UserControl, IChangeCommandTarget, ISequenceViewHost, IMultiMessageBarController {
		#region Protected members

		/// <summary>
		/// The message bar controller.
		/// </summary>
		protected virtual MultiMessageBarController MessageBarController { get; set; }

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a sequence editor control.
		/// </summary>
		public SequenceEditorBaseView() {
			InitializeComponent();
		}

		#endregion

		#region Protected methods

		/// Raises the status changed event.
		/// 
		/// <param name="args">status changed event arguments</param>
		protected void RaiseStatusChanged(StatusChangedEventArgs args) {
			// Passes the current StatusChanged delegate, with this control as the sender, to the
			// helper that invokes it.
			Mivotor.EventsHelper.EventsHelper.Fire(StatusChanged, this, args);
		}

		#endregion

		#region Public methods

		/// <inheritdoc/>
		public void Execute(IChangeCommand command) {
			if (command == null)
				throw new System.ArgumentNullException("command");

			// The command runs against this control, so SequenceEditorCommands can reach the view
			// through it.
			SequenceEditorCommands.ExecuteCommand(this, command);
		}

		/// <inheritdoc/>
		public MayExecuteResult MayExecute(IChangeCommand command) {
			SequenceEditorCommands.CommandId commandId;

			// A command is accepted only when it is non-null and EnumHelper.TryParse maps its
			// CommandId string to a SequenceEditorCommands.CommandId member. The control's current
			// state is not checked.
			return command != null && EnumHelper.TryParse(command.CommandId, out commandId)
				? MayExecuteResult.Ok
				: MayExecuteResult.TargetCannotExecute;
		}

		/// <inheritdoc/>
		public virtual object QueryStatus(string statusId, object parameter) {
			// The base view returns null for every status id and parameter.
			return null;
		}

		#endregion

		#region Events

		/// <inheritdoc/>
		public event EventHandler<StatusChangedEventArgs> StatusChanged;

		#endregion

		#region ISequenceViewHost implementation

		[DefaultValue(false)]
		protected virtual bool IsClosing { get { return false; } }

		/// <summary>
		/// Callers going through the interface reach the protected override. The member stays off
		/// the class's public surface.
		/// </summary>
		bool ISequenceViewHost.IsClosing { get { return IsClosing; } }

		[DefaultValue(true)]
		protected virtual bool AllowMessages { get { return true; } }

		bool ISequenceViewHost.AllowMessages { get { return AllowMessages; } }

		/// <summary>
		/// The setter discards the value, so assigning through the interface does nothing until a
		/// subclass overrides this property.
		/// </summary>
		protected virtual ISequence SelectedSequence { get { return null; } set { } }

		ISequence ISequenceViewHost.SelectedSequence {
			get { return SelectedSequence; }
			set { SelectedSequence = value; }
		}

		protected virtual void RefreshView() {
		}

		void ISequenceViewHost.RefreshView() {
			RefreshView();
		}

		#endregion

		#region IMultiMessageBarController implementation

		Guid IMultiMessageBarController.AddMessage(string message, MessageImportance importance) {
			// The base class never assigns MessageBarController. A subclass must supply one before
			// any message bar call, or these forwarders dereference null.
			return MessageBarController.AddMessage(message, importance);
		}

		Guid IMultiMessageBarController.AddMessage(string message) {
			return MessageBarController.AddMessage(message);
		}

		bool IMultiMessageBarController.ClearMessage(Guid messageId) {
			return MessageBarController.ClearMessage(messageId);
		}

		bool IMultiMessageBarController.ContainsMessage(Guid messageId) {
			return MessageBarController.ContainsMessage(messageId);
		}

		bool IMultiMessageBarController.ContainsMessage(string message) {
			return MessageBarController.ContainsMessage(message);
		}

		NotificationItem IMultiMessageBarController.GetMessage(Guid messageId) {
			return MessageBarController.GetMessage(messageId);
		}

		event EventHandler<NotificationLinkClickedEventArgs> IMultiMessageBarController.NotificationLinkClicked {
			// Handlers attach to the controller present at subscription time. Swapping
			// MessageBarController later leaves them on the old instance.
			add { MessageBarController.NotificationLinkClicked += value; }
			remove { MessageBarController.NotificationLinkClicked -= value; }
		}

		event EventHandler<UserResponseEventArgs> IMultiMessageBarController.UserResponded {
			add { MessageBarController.UserResponded += value; }
			remove { MessageBarController.UserResponded -= value; }
		}

		#endregion
	}
}
