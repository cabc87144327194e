using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions {
	/// <summary>
	/// Event args indicating that the validation state has been updated
	/// </summary>
	public class SaveableStateUpdatedEventArgs : EventArgs {
		private readonly FrameTransactionContext m_Sender;
		/// <summary>
		/// Holds the context rather than a snapshot of its state.
		/// </summary>
		internal SaveableStateUpdatedEventArgs(FrameTransactionContext sender) {
			m_Sender = sender;
		}

		/// <summary>
		/// The updated saveable state
		/// </summary>
		public ISaveableState NewState {
			get {
				return m_Sender.SaveableState;
			}
		}
	}
}
