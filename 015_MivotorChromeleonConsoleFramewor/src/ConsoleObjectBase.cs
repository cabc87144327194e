using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.ConsoleFramework {

	/// <summary>
	///   Base class to simplify the process of implementing <see cref="IConsoleObject" />
	/// </summary>
	public abstract class ConsoleObjectBase : IConsoleObject {

		/// <summary>
		///   Automatically defaults to the console environment instance provided within the constructor
		/// </summary>
		protected IConsoleEnvironment ConsoleEnvironment { get; private set; }

		/// <summary>
		///   Control representing the object within Chromeleon
		/// </summary>
		protected abstract Control Control { get; }

		/// <summary>
		///   Identifies the class in order to refer back to it using
		///   <see cref="IConsoleEnvironment.FindObject" />
		/// </summary>
		protected abstract ConsoleObjectId ObjectId { get; }

		/// <summary>
		///   Features supported by the class
		/// </summary>
		protected abstract ConsoleFeatures SupportedFeatures { get; }

		/// <summary>
		/// Invoked to determine if a child form can be closed
		/// </summary>
		/// <param name="reason">CloseReason for closure request</param>
		/// <returns>True if it is allowed to close; false otherwise</returns>
		protected virtual bool CanClose(CloseReason reason) {
			// Permitting closure by default means an override only has to veto the reasons it
			// cares about; returning false for a reason such as a Windows shutdown can keep the
			// console from closing.
			return true;
		}

		/// <summary>
		///   Copy child items to the global clipboard
		/// </summary>
		protected virtual void Copy(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked to create a new eWorkflow
		/// </summary>
		protected virtual void CreateEworkflow(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked to create a new folder under the current node
		/// </summary>
		protected virtual void CreateFolder(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked to create a new injection query under the current node/folder
		/// </summary>
		protected virtual void CreateInjectionQuery(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked to create a new spectral library under the current node/folder
		/// </summary>
		protected virtual void CreateSpectralLibrary(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked to create a new view settings under the current node folder
		/// </summary>
		protected virtual void CreateViewSettings(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Cut child items to the global clipboard
		/// </summary>
		protected virtual void Cut(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked when the Delete button is clicked from the toolbar to perform
		///   the "Delete" operation the Clipboard selection
		/// </summary>
		protected virtual void Delete(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked to initiate an import operation
		/// </summary>
		protected virtual void ImportFrom(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Open in Studio
		/// </summary>
		protected virtual void OpenStudio(object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Override in derived classes to implement <see cref="IConsoleObject.InvokeFeature" />
		/// </summary>
		protected virtual void InvokeFeature(ConsoleFeatures feature, params object[] arguments) {
			// check if only 1 feature has been specified
			if (!feature.IsSingleValueFeature())
				throw new ArgumentOutOfRangeException("feature");

			// invoke feature
			switch (feature) {
				// The guard above only lets through a value with exactly one flag set, so every
				// case here matches a single feature and combined flags never reach the switch.
				case ConsoleFeatures.Copy:
					Copy(arguments);
					break;
				case ConsoleFeatures.CreateFolder:
					CreateFolder(arguments);
					break;
				case ConsoleFeatures.CreateInjectionQuery:
					CreateInjectionQuery(arguments);
					break;
				case ConsoleFeatures.CreateSpectralLibrary:
					CreateSpectralLibrary(arguments);
					break;
				case ConsoleFeatures.CreateViewSettings:
					CreateViewSettings(arguments);
					break;
				case ConsoleFeatures.CreateEworkflow:
					CreateEworkflow(arguments);
					break;
				case ConsoleFeatures.Cut:
					Cut(arguments);
					break;
				case ConsoleFeatures.Delete:
					Delete(arguments);
					break;
				case ConsoleFeatures.ImportFrom:
					ImportFrom(arguments);
					break;
				case ConsoleFeatures.Paste:
					Paste(arguments);
					break;
				case ConsoleFeatures.Refresh:
					Refresh(arguments);
					break;
				case ConsoleFeatures.Rename:
					Rename(arguments);
					break;
				case ConsoleFeatures.SaveAs:
					SaveAs(arguments);
					break;
				case ConsoleFeatures.SendTo:
					SendTo(arguments);
					break;
				case ConsoleFeatures.Undo:
					Undo(arguments);
					break;
				case ConsoleFeatures.Redo:
					Redo(arguments);
					break;
				case ConsoleFeatures.SelectItem:
					SelectItem(arguments);
					break;
				case ConsoleFeatures.SelectPreviousPane:
					SelectPreviousPane(arguments);
					break;
				case ConsoleFeatures.SelectNextPane:
					SelectNextPane(arguments);
					break;
				case ConsoleFeatures.SelectFirstPane:
					SelectFirstPane(arguments);
					break;
				case ConsoleFeatures.SelectLastPane:
					SelectLastPane(arguments);
					break;
				case ConsoleFeatures.ShowProperties:
					ShowProperties(arguments);
					break;
				case ConsoleFeatures.StartSequence:
					StartSequence(arguments);
					break;
				case ConsoleFeatures.ImportExternalData:
					ImportExternalData(arguments);
					break;
                // A feature added to ConsoleFeatures needs a case of its own here, or invoking it
                // falls through to the default and throws, even when SupportedFeatures advertises
                // it.
                case ConsoleFeatures.OpenStudio:
                    OpenStudio(arguments);
                    break;
                // An unhandled single feature throws instead of doing nothing, so a mismatch
                // between the enum and this dispatch shows up at once rather than as a silent
                // no-op.
                default:
					throw new InvalidOperationException(feature.ToString());
			}
		}

		/// <summary>
		///   Invoked to initiate an import external data operation
		/// </summary>
		protected virtual void ImportExternalData(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked when the Properties button is clicked from the toolbar to display
		///   the properties dialog for the selection
		/// </summary>
		protected virtual void ShowProperties(object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked to select the last pane
		/// </summary>
		protected virtual void SelectLastPane(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked to select the first pane
		/// </summary>
		protected virtual void SelectFirstPane(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked to select the next pane
		/// </summary>
		protected virtual void SelectNextPane(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked to select the previous pane
		/// </summary>
		protected virtual void SelectPreviousPane(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked when the Paste button is clicked from the toolbar to perform
		///   the "Paste" operation using the Clipboard selection
		/// </summary>
		protected virtual void Paste(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Redo previous action
		/// </summary>
		protected virtual void Redo(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Refresh Item
		/// </summary>
		protected virtual void Refresh(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Rename the selected items
		/// </summary>
		protected virtual void Rename(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Save current item as a new one
		/// </summary>
		protected virtual void SaveAs(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked when the user selects one item in the object
		/// </summary>
		protected virtual void SelectItem(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked to send the currently selected item to a selected target
		/// </summary>
		protected virtual void SendTo(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Undo previous action
		/// </summary>
		protected virtual void Undo(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Invoked when the Sequence Wizard button is clicked or the Start button
		/// </summary>
		protected virtual void StartSequence(params object[] arguments) {
			// nothing to do
		}

		/// <summary>
		///   Override in derived classes to implement <see cref="IConsoleObject.QueryStatus" />
		/// </summary>
		protected virtual object QueryStatus(ConsoleObjectStatus status) {
			// default implementation
			return null;
		}

		#region IConsoleObject members

		/// <summary>
		/// The interface members are implemented explicitly and forward to protected members, so
		/// derived classes override the protected versions and callers can reach them only through
		/// IConsoleObject.
		/// </summary>
		Control IConsoleObject.Control {
			get { return Control; }
		}

		ConsoleObjectId IConsoleObject.ObjectId {
			get { return ObjectId; }
		}

		ConsoleFeatures IConsoleObject.SupportedFeatures {
			get { return SupportedFeatures; }
		}

		/// <summary>
		/// Routing through the protected virtual keeps the single-flag check and the dispatch in
		/// one place; an override that skips the base call also skips that check.
		/// </summary>
		void IConsoleObject.InvokeFeature(ConsoleFeatures feature, params object[] arguments) {
			InvokeFeature(feature, arguments);
		}

		bool IConsoleObject.CanClose(CloseReason reason) {
			return CanClose(reason);
		}

		object IConsoleObject.QueryStatus(ConsoleObjectStatus status) {
			return QueryStatus(status);
		}

		#endregion IConsoleObject members

		/// <summary>
		///   Class constructor.
		/// </summary>
		/// <param name="consoleEnvironment">
		///   Instance of <see cref="IConsoleEnvironment" /> used to interact with
		///   the Chromeleon console.
		/// </param>
		protected ConsoleObjectBase(IConsoleEnvironment consoleEnvironment) {
			// The environment is required because ConsoleEnvironment has a private setter and
			// cannot be assigned after construction, so a null here would stay null for the
			// object's lifetime.
			if (consoleEnvironment == null)
				throw new ArgumentNullException("consoleEnvironment");

			ConsoleEnvironment = consoleEnvironment;
		}
	}
}
