namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Specifies what kind of event was fired by <see cref="IDataContext.DataContextChanged"/>.
    /// </summary>
    public enum DataContextChangeEventType
    {
        /// <summary>The sequence is changing.</summary>
        SequenceChanging,
        /// <summary>The sequence was changed.</summary>
        SequenceChanged,
        ///<summary>The instrument was changed.</summary>
        InstrumentChanged,
        ///<summary>Connecting to instrument started.</summary>
        InstrumentConnectionStarted,
        ///<summary>Connecting to instrument completed.</summary>
        InstrumentConnectionCompleted,
        /// <summary>The tray module of the instrument was changed.</summary>
        InstrumentTrayDescriptionChanged,
        /// <summary>The selection of injections was changed.</summary>
        InjectionSelectionChanged,
        /// <summary>Rack view has been resized.</summary>
        RackViewResized,
        /// <summary>Rack view has been expanded or collapsed.</summary>
        RackViewExpandedOrCollapsed
    }
}
