/*
 * Holds a frame's saveable state: whether it is modified and which message and warning go with it.
 * Each constructor gives one of three forms: a plain modified flag, one item-independent error, or
 * validation errors per data item. State, NotificationBarMessage and ToolTipMessage check the
 * item-independent error first, then the severest validation error, and otherwise fall back to
 * Modified or an empty string.
 */
using System.Linq;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions {
	internal class SaveableState : ISaveableState {
		private readonly bool m_Modified;
		private readonly bool m_SuppressNotificationBarMessage;

		#region Singleton
		/// <summary>
		/// Shared unmodified instance; it can be shared because every value is set only in a
		/// constructor.
		/// </summary>
		private static readonly SaveableState s_Empty = new SaveableState(false);
		internal static SaveableState Empty {
			get {
				return s_Empty;
			}
		}
		#endregion

		#region Constructors
		public SaveableState(bool modified) {
			m_Modified = modified;
		}

		/// <summary>
		/// An item-independent error always counts as modified; suppression hides only the
		/// notification bar text, not the tooltip.
		/// </summary>
		public SaveableState(SaveableErrorInfo errorInfo, bool suppressNotificationBarMessage) {
			m_Modified = true;
			m_SuppressNotificationBarMessage = suppressNotificationBarMessage;
			ItemIndependentErrorInfo = errorInfo;
		}

		/// <summary>
		/// With per-item results the notification message is never suppressed, because that flag
		/// keeps its default false.
		/// </summary>
		internal SaveableState(Dictionary<Data.IDataItem, IList<FrameValidationError>> validationResults) {
			m_Modified = true;
			ValidationResults = validationResults;
		}
		#endregion

		public ModificationState State {
			get {
				// An unmodified state reports None even if error data were present.
				if (!m_Modified) {
					return ModificationState.None;
				} else if (ItemIndependentErrorInfo != null) {
					// Example: error info with the Warning option gives Modified | HasWarning, and
					// any other option gives just Modified.
					if (ItemIndependentErrorInfo.ButtonDisplayOptions == ButtonDisplayOptions.Warning) {
						return ModificationState.Modified | ModificationState.HasWarning;
					} else {
						return ModificationState.Modified;
					}
				} else if (ValidationResults != null) {
					FrameValidationError severest = GetSeverestValidationResult();
					// A dictionary with no errors has no severest result, so the state is plain
					// Modified.
					if (severest != null && severest.ButtonDisplayOption == ButtonDisplayOptions.Warning) {
						return ModificationState.Modified | ModificationState.HasWarning;
					} else {
						return ModificationState.Modified;
					}
				} else {
					return ModificationState.Modified;
				}
			}
		}

		/// <summary>
		/// The text to be displayed in the frame's notification bar
		/// </summary>
		public string NotificationBarMessage {
			get {
				// Suppression is checked first, so it hides even an item-independent message.
				if (m_SuppressNotificationBarMessage) {
					return string.Empty;
				}
				if (ItemIndependentErrorInfo != null) {
					return ItemIndependentErrorInfo.NotificationBarMessage;
				}
				if (ValidationResults != null) {
					FrameValidationError severest = GetSeverestValidationResult();
					if (severest != null) {
						return severest.NotificationBarMessage;
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Text to be displayed in a tooltip when the user mouses over the button
		/// </summary>
		public string ToolTipMessage {
			get {
				if (ItemIndependentErrorInfo != null) {
					return ItemIndependentErrorInfo.ToolTipMessage;
				}
				if (ValidationResults != null) {
					FrameValidationError severest = GetSeverestValidationResult();
					if (severest != null) {
						return severest.StandardMessage;
					}
				}
				return string.Empty;
			}
		}

		public SaveableErrorInfo ItemIndependentErrorInfo { get; private set; }

		public Dictionary<Data.IDataItem, IList<FrameValidationError>> ValidationResults { get; private set; }

		public FrameValidationError GetSeverestValidationResult() {
			if (ValidationResults == null) {
				return null;
			}
			// Errors of all items are flattened into one sequence before the severest is picked.
			return FrameValidationError.DetermineSeverestValidationResult(ValidationResults.Values.SelectMany(r => r));
		}

		public FrameValidationError GetSeverestValidationResult(Data.IDataItem item) {
			if (ValidationResults == null) {
				return null;
			}
			IList<FrameValidationError> results;
			// An item with no entry leaves results null, so null is returned rather than an
			// exception thrown.
			ValidationResults.TryGetValue(item, out results);
			if (results != null) {
				return FrameValidationError.DetermineSeverestValidationResult(results);
			}
			return null;
		}
	}
}
