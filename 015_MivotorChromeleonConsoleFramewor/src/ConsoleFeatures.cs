using System;

namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>
    /// Defines the available console features.
    /// </summary>
    [Flags]
    public enum ConsoleFeatures
    {
        /// <summary>
        /// Zero means no feature; since this is a flags enum, a test such as (SupportedFeatures
        /// &amp; feature) == feature is always true for None and proves nothing about support.
        /// Values are single bits so several can be combined, e.g. Cut | Copy | Paste = 0x80 |
        /// 0x100 | 0x200 = 0x380. Bit 0x2000000 is not assigned, so OpenStudio sits at 0x4000000; a
        /// new member must take an unused single bit, and setting any existing value changes what
        /// stored or combined masks mean.
        /// </summary>
        None = 0,
        /// <summary>
        /// Create a new sub-folder in Instrument or Data view.
        /// </summary>
        CreateFolder = 1,
        /// <summary>
        /// Create a new injection query in Data view.
        /// </summary>
        CreateInjectionQuery = 2,
        /// <summary>
        /// Create a new spectral library in Data view.
        /// </summary>
        CreateSpectralLibrary = 4,
        /// <summary>
        /// Create a new eWorkflow.
        /// </summary>
        CreateEworkflow = 8,
        /// <summary>
        /// Export data in Data view.
        /// </summary>
        SendTo=0x10,
        /// <summary>
        /// Import data in Data view.
        /// </summary>
        ImportFrom=0x20,
        /// <summary>
        /// Export phases or methods in Instrument view.
        /// </summary>
        SaveAs=0x40,
        /// <summary>
        /// Execute the "Cut" edit command on the current selection.
        /// </summary>
        Cut=0x80,
        /// <summary>
        /// Execute the "Copy" edit command on the current selection.
        /// </summary>
        Copy=0x100,
        /// <summary>
        /// Execute the "Paste" edit command on the current selection.
        /// </summary>
        Paste=0x200,
        /// <summary>
        /// Execute the "Rename" edit command on the current selection.
        /// </summary>
        Rename=0x400,
        /// <summary>
        /// Execute the "Delete" edit command on the current selection.
        /// </summary>
        Delete=0x800,
        /// <summary>
        /// Refresh the current information.
        /// </summary>
        Refresh=0x1000,
        /// <summary>
        /// Execute the "Undo" edit command.
        /// </summary>
        Undo=0x2000,
        /// <summary>
        /// Execute the "Redo" edit command.
        /// </summary>
        Redo=0x4000,
        /// <summary>
        /// Expand or collapse the current node in Navigation Pane.
        /// </summary>
        SelectItem=0x8000,
        /// <summary>
        /// Create a new view setting in Data View.
        /// </summary>
        CreateViewSettings=0x10000,
        /// <summary>
        /// Navigate to next column in Data View.
        /// </summary>
        SelectNextPane=0x20000,
        /// <summary>
        /// Navigate to previous column in Data View.
        /// </summary>
        SelectPreviousPane=0x40000,
        /// <summary>
        /// Navigate to first column in Data View.
        /// </summary>
        SelectFirstPane=0x80000,
        /// <summary>
        /// Navigate to last column in Data View.
        /// </summary>
        SelectLastPane=0x100000,
        /// <summary>
        /// Show the properties of the current selection.
        /// </summary>
        ShowProperties=0x200000,
        /// <summary>
        /// Create a new electronic report in Data view.
        /// </summary>
        CreateElectronicReport=0x400000,
        /// <summary>
        /// The ability to start a sequence from the respective view.
        /// </summary>
        StartSequence = 0x800000,
        /// <summary>
        ///  Import external data in to Data View
        /// </summary>
        ImportExternalData = 0x1000000,
        /// <summary>
        /// Intent to open Studio/DocumentHandler in Mainframe.
        /// </summary>
        OpenStudio = 0x4000000,
        /// <summary>
        /// Shows a preview of the selected object (written from 005's caller: F6 in the console).
        /// </summary>
        Preview = 0x8000000,
        /// <summary>
        /// Switch the content (tab) an object's panel shows: the other version's name of SelectItem, which the
        /// instrument view's console object takes as the tab to show.
        /// </summary>
        SwitchPanelContent = SelectItem,
    }
}
