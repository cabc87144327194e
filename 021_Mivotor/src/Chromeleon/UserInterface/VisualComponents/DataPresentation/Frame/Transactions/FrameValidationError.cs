using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    /// <summary>
    /// A validation error of a modified data item that keeps it from being saved: its messages for the
    /// notification bar, the save button's tool tip and the save dialog (a template whose {0} takes the
    /// hyperlink to the error), and where the error lies (the item and the page within it).
    /// </summary>
    public class FrameValidationError
    {
        /// <summary>An error found while the items were validated on request (the frame drops these before each validation).</summary>
        public FrameValidationError(IDataItem item, string standardMessage, string notificationBarMessage,
            ButtonDisplayOptions buttonDisplayOption, string saveDialogMessageTemplate, string hyperlinkLabel, string relativeUriToPage)
            : this(ValidationMode.EventBased, item, standardMessage, notificationBarMessage, buttonDisplayOption,
                saveDialogMessageTemplate, hyperlinkLabel, relativeUriToPage)
        {
        }

        internal FrameValidationError(ValidationMode mode, IDataItem item, string standardMessage, string notificationBarMessage,
            ButtonDisplayOptions buttonDisplayOption, string saveDialogMessageTemplate, string hyperlinkLabel, string relativeUriToPage)
        {
            Mode = mode;
            Item = item;
            StandardMessage = standardMessage;
            NotificationBarMessage = notificationBarMessage;
            ButtonDisplayOption = buttonDisplayOption;
            SaveDialogMessageTemplate = saveDialogMessageTemplate;
            HyperlinkLabel = hyperlinkLabel;
            RelativeUriToPage = relativeUriToPage;
        }

        internal ValidationMode Mode { get; private set; }

        /// <summary>The item the error lies in.</summary>
        public IDataItem Item { get; private set; }

        /// <summary>The message of the error (the save button's tool tip, the exception a save gives).</summary>
        public string StandardMessage { get; private set; }

        public string NotificationBarMessage { get; private set; }

        /// <summary>Whether the save button shows a warning for the error.</summary>
        public ButtonDisplayOptions ButtonDisplayOption { get; private set; }

        /// <summary>The save dialog's text of the error; its {0} takes the hyperlink (empty when there is none).</summary>
        public string SaveDialogMessageTemplate { get; private set; }

        /// <summary>The text of the hyperlink to the error (none when null or empty).</summary>
        public string HyperlinkLabel { get; private set; }

        /// <summary>The anchor of the error's page within the item (appended to the item's URI after '#').</summary>
        public string RelativeUriToPage { get; private set; }

        /// <summary>
        /// The severest of the errors: the first that shows a warning, else the first (null when there are none).
        /// </summary>
        public static FrameValidationError DetermineSeverestValidationResult(IEnumerable<FrameValidationError> errors)
        {
            FrameValidationError severest = null;
            foreach (FrameValidationError error in errors)
            {
                if (error == null)
                    continue;
                if (severest == null || error.ButtonDisplayOption > severest.ButtonDisplayOption)
                    severest = error;
            }
            return severest;
        }

        public override string ToString()
        {
            return StandardMessage ?? string.Empty;
        }
    }

    /// <summary>
    /// A request to validate modified items: handlers add the errors they find to the context's
    /// <see cref="FrameTransactionContext.ValidationErrors"/> of each item.
    /// </summary>
    public class FrameValidationEventArgs : EventArgs
    {
        public FrameValidationEventArgs(FrameTransactionContext transactionContext, IEnumerable<IDataItem> dataItems)
        {
            TransactionContext = transactionContext;
            DataItems = dataItems;
        }

        public FrameTransactionContext TransactionContext { get; private set; }

        /// <summary>The items to validate.</summary>
        public IEnumerable<IDataItem> DataItems { get; private set; }
    }
}
