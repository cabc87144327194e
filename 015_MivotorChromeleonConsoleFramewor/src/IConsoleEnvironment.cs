using System;
using System.ComponentModel;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Controls;


namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>
    /// The Console environment represents the internal state of the framework,
    /// </summary>
    public interface IConsoleEnvironment : INotifyPropertyChanged
    {
        /// <summary>
        /// The selected Console category.
        /// </summary>
        ConsoleCategory SelectedCategory { get; set; }

        /// <summary>
        /// The Console object selected by the user.
        /// </summary>
        IConsoleObject SelectedObject { get; set; }

        /// <summary>
        /// The currently selected data item.
        /// </summary>
        IDataItem SelectedDataItem { get; set; }

        /// <summary>
        /// The currently selected eWorkflow
        /// </summary>
        IProcedure SelectedEworkflow { get; set; }

        /// <summary>
        /// The caption string of the currently selected eWorkflow in the data tree
        /// </summary>
        string SelectedEworkflowCaptionString { get; set; }

        /// <summary>
        /// The currently selected instrument.
        /// </summary>
        IInstrument SelectedInstrument { get; set; }

        /// <summary>
        /// Text to be used for the Console's status bar.
        /// </summary>
        string StatusText { get; set; }

        /// <summary>
        /// Raised after a new data item as been selected in the console.
        /// </summary>
        event EventHandler SelectedDataItemChanged;

        /// <summary>
        /// Raised after a new eWorkflow has been selected in the console.
        /// </summary>
        event EventHandler SelectedEworkflowChanged;

        /// <summary>
        /// Raised after a new instrument as been selected in the console.
        /// </summary>
        event EventHandler SelectedInstrumentChanged;

        /// <summary>
        /// Returns a specific console object.
        /// </summary>
        /// <param name="objectId">The id of the requested object.</param>
        IConsoleObject GetConsoleObject (ConsoleObjectId objectId);

        /// <summary>
        /// Navigate to a specified built-in Console location.
        /// </summary>
        /// <param name="url">The target URL.</param>
        void NavigateToItem (Uri url);

        /// <summary>
        /// Paired with NavigationPaneNowCollapsed so the collapsed state before a change can be
        /// compared with the current one; both are settable by any holder of the environment.
        /// </summary>
        bool NavigationPaneWasCollapsed { get; set; }

        ///<summary>
        /// Queries if navigation pane has been collapsed.
        ///</summary>
        ///<returns>true if the navigation pane is collapsed, false otherwise.</returns>
        bool NavigationPaneNowCollapsed { get; set; }

        ///<summary>
        /// Queries if application is currently closing.
        ///</summary>
        ///<returns>true if application is currently closing, false otherwise.</returns>
        bool IsApplicationExiting { get; }

        /// <summary>
        /// Queries if console is currently loading
        /// </summary>
        bool IsConsoleLoading { get; }

        /// <summary>
        /// Collection of URI's that were selected by the user in the order they were selected
        /// </summary>
        IEnumerable<Uri> NavigationHistory { get; }

        /// <summary>
        /// The MessageBarController for the current Console instance.
        /// </summary>
        IMultiMessageBarController MessageBarController { get; }

        /// <summary>
        /// Interactively create and setup new sequence.
        /// </summary>
        /// <param name="parentFolder">Folder in which to create the new sequence.</param>
        /// <param name="sequence">Newly created sequence.</param>
        /// <returns>True if sequence was successfully saved, false if cancelled by user.</returns>
        bool TryCreateSequence(IFolder parentFolder, out ISequence sequence);

        /// <summary>
        /// Check the vault status and show the warning message box
        /// </summary>
        /// <param name="dataVault"> current data vault </param>
        void CheckVaultStatus(IDataSource dataVault);
    }
}
