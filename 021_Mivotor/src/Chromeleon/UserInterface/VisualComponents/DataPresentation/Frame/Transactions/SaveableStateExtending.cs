using System;
using System.Linq;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    /// <summary>
    /// Defines the save modes available for data presentation
    /// </summary>
    public enum SaveItemsMode
    {
        /// <summary>
        /// User requested to save selected items in the data presentation.
        /// </summary>
        SelectedItems,
        /// <summary>
        /// Flow control requested to save items in the data presentation.
        /// </summary>
        CommonSave,

        /// <summary>
        /// The swith from data presentation was requested or the data presentation was closing
        /// </summary>
        Closing,
    }

    /// <summary>
    /// Defines the result of the save item request.
    /// It implies the modification state only for items requested to be saved.
    /// </summary>
    public enum SaveItemsResult
    {
        /// <summary>
        /// Specifies that all modified items requested to be saved were saved successfully.
        /// If <c>SaveItemsMode == SaveItemsMode.SelectedOnly</c>: 
        /// The selected items were successfully saved, but others (which were not requested to be saved) may be still modified.
        /// </summary>
        Saved,

        /// <summary>
        /// Specifies that all modified items requested to be saved were reverted successfully.
        /// If <c>SaveItemsMode == SaveItemsMode.SelectedOnly</c>: 
        /// The selected items were successfully reverted, but others (which were not requested to be reverted) may be still modified.
        /// </summary>
        Reverted,

        /// <summary>
        /// Specifies that the saving operation was cancelled by user action.
        /// </summary>
        UserCancelled,

        /// <summary>
        /// Specifies that the saving operation was aborted unexpected.
        /// In this case the last operation has been not successfull.
        /// But a save may be successfull on an item which is older in the handled sequence.
        /// </summary>
        Aborted
    }

    /// <summary>
    /// Defines a group of selected method related icons.
    /// </summary>
    public enum ButtonDisplayOptions
    {
        /// <summary>
        /// Indicates, that no buttons will be shown on the non-modal dialog.
        /// </summary>
        NoDisplay,

        /// <summary>
        /// The dialog shows warning message with exclamation mark.
        /// </summary>
        Warning
    }

    #region Extension Functions

    /// <summary>
    /// This interface describes the functions a SaveableState object returns when queried for information.
    /// </summary>
    public interface ISaveableState
    {
        /// <summary>
        /// Returns the state
        /// </summary>
        ModificationState State { get; }

        /// <summary>
        /// Gets the notification string to be displayed in the notification bar.
        /// </summary>
        string NotificationBarMessage { get; }

        /// <summary>
        /// Gets the complete tool tip message.
        /// </summary>
        string ToolTipMessage { get; }

        /// <summary>
        /// Error information that is not tied to any single data item, unlike the per-item
        /// validation results.
        /// </summary>
        SaveableErrorInfo ItemIndependentErrorInfo { get; }

        /// <summary>
        /// Returns the <see cref="FrameValidationError">validation result</see> that is the first serious one. 
        /// </summary>
        /// <returns>
        /// Returns a validation result that has the maximum severity. If no validation results exist, null is returned.
        /// </returns>
        FrameValidationError GetSeverestValidationResult();

        /// <summary>
        /// Returns the <see cref="FrameValidationError">validation result</see> that is the first serious one for the specified item. 
        /// </summary>
        /// <param name="item">Specifies the item.</param>
        /// <returns>
        /// Returns a validation result that has the maximum severity. If no validation results exist, <code>null</code> returned.
        /// </returns>
        FrameValidationError GetSeverestValidationResult(IDataItem item);
    }
    #endregion

}
