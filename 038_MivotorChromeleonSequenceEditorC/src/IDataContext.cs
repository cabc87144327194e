using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Data which holds the context of the Sequence Editor, including the ISequence, IInjectionList, and IInstrument,
    /// and provides events which give notice if any of those entities changes
    /// </summary>    
    internal interface IDataContext
    {
        /// <summary>
        /// Gets the currently opened sequence
        /// </summary>
        ISequence Sequence { get; }

        /// <summary>
        /// Gets the instrument belonging to the sequence, may be null if not connected
        /// </summary>
        IInstrument Instrument { get; }

        /// <summary>
        /// Gets the grid on which this data is being controlled
        /// </summary>        
        SequenceEditorGridGroupingControl GroupingGrid { get; }

        /// <summary>
        /// Gets the injection list belonging to the instrument's tray module, may be null if not connected
        /// </summary>
        IInjectionList InjectionList { get; }

        /// <summary>
        /// Gets the injecion that is currently running, may be null
        /// </summary>
        IInjection RunningInjection { get; }

        /// <summary>
        /// Gets or sets the detector channel that is currently selected
        /// </summary>
        string SelectedChannel { get; set; }

        /// <summary>
        /// Gets the model used to draw chromatogram plots in the grid cells. Unlike Instrument and
        /// InjectionList, no null case is declared for it here, so callers should not assume it is
        /// set before a sequence is loaded; check the implementing class before dereferencing it
        /// early. It sits beside SelectedChannel, so any plot it drives should follow that channel
        /// when the selection changes, which callers learn of through DataContextChanged.
        /// </summary>
        ChromatogramPlotCellModel ChromatogramPlotModel { get; }

        /// <summary>
        /// Gets the selected injections of this data context
        /// </summary>
        IEnumerable<IInjection> GetSelectedInjections();

        /// <summary>
        /// Invoked if there has been a change in the sequence or instrument associated with this object
        /// </summary>
        event EventHandler<DataEventArgs<DataContextChangeEventType>> DataContextChanged;

        /// <summary>
        /// Invoked when the injection list is changed
        /// </summary>
        event EventHandler<ListChangedEventArgs> InjectionListChanged;
    }
}
