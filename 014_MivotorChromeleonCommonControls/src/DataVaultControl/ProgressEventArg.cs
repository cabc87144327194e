using System;

namespace Mivotor.Chromeleon.CommonControls.DataVaultControl
{
    /// <summary>
    /// A step of the data vault list's loading: the message to show, and at the end the item to select again.
    /// </summary>
    internal class ProgressEventArg : EventArgs
    {
        public ProgressEventArg(string progressMessage)
            : this(progressMessage, null)
        {
        }

        public ProgressEventArg(string progressMessage, DataVaultUiWrapper selectedItem)
        {
            ProgressMessage = progressMessage;
            SelectedItem = selectedItem;
        }

        public string ProgressMessage { get; private set; }

        public DataVaultUiWrapper SelectedItem { get; private set; }
    }
}
