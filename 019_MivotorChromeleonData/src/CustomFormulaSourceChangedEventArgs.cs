using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Provides information about the event <see cref="SystemOptionsHolder.AvailableCustomFormulaSourcesChanged"/>.
    /// </summary>
    public class CustomFormulaSourceChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The ID used in the event when a data source is updated
        /// </summary>
        public const string UpdateId = "update";
        /// <summary>
        /// The ID used in the event when a data source is removed
        /// </summary>
        public const string RemoveId = "remove";
        /// <summary>
        /// The ID used in the event when a data source is added
        /// </summary>
        public const string AddId = "add";



        /// <summary>
        /// Gets or sets the action Id.
        /// <see cref="UpdateId"/> if the formula source is updated,
        /// <see cref="RemoveId"/> if the formula source is removed,
        /// and <see cref="AddId"/> if the formula source is added.
        /// </summary>
        public String Action { get; set; }

        /// <summary>
        /// Creates a new <see cref="CustomFormulaSourceChangedEventArgs"/> instance.
        /// </summary>
        /// <param name="action">Id describing the action.</param>
        public CustomFormulaSourceChangedEventArgs(String action)
        {
            // The action is not validated against the three constants and stays settable, so
            // handlers must cope with other values, null included.
            Action = action;
        }
    }
}
