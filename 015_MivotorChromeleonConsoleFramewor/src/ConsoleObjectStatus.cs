using System.Windows.Forms;

namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>
    /// Defines the statuses that can be retrieved from a given console.
    /// </summary>
    public enum ConsoleObjectStatus
    {
        /// <summary>
        /// The list of all available injections, currently defined by the user.
        /// </summary>
        SelectedInjectionUris,

        /// <summary>
        /// The list of all available items, currently selected by the user.
        /// </summary>
        SelectedItemUris,

        /// <summary>
        /// Identifies the list as the data items which are selected in the active pane on the right side of the Data View in Chromeleon.
        /// </summary>
        ActivePane,

        /// <summary>
        /// The data item selected in the current data tree.
        /// </summary>
        SelectedDataVault,

        /// <summary>
        /// Identifies the data item which is currently open in the item's associated Chromeleon studio (e.g., ScriptEd for streams).
        /// </summary>
        ActiveDataItem,

        /// <summary>
        /// The URIs of the items the object lists (written from 005's caller: the items handed to an add-in command).
        /// </summary>
        List,

        /// <summary>
        /// The URIs of the instruments that carry out the console's work (written from 034's caller: the eWorkflow
        /// console answers with its current instrument).
        /// </summary>
        QueryImplementorUris,
    }
}
