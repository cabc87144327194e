using System;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation
{
  /// <summary>
  /// Tracks which change events are still owed for a chromatogram and raises them once the
  /// publisher is ready. If delaying is active, the events are deferred instead.
  /// </summary>
  internal class ChromatogramEvents
  {
    readonly IChromatogramEventsPublisher m_Publisher;

    bool m_PendingPeakListChangedEvent;
    bool m_PendingPrimaryResultsChangedEvent;
    bool m_PendingComponentAssignmentsChangedEvent;

    public ChromatogramEvents(IChromatogramEventsPublisher publisher)
    {
      if (publisher == null)
        throw new ArgumentNullException("publisher");

      m_Publisher = publisher;
    }

    public bool IsPeakListChangedPending { get { return m_PendingPeakListChangedEvent; } }
    public bool IsPrimaryResultsChangedPending { get { return m_PendingPrimaryResultsChangedEvent; } }
    public bool IsComponentAssignmentsChangedPending { get { return m_PendingComponentAssignmentsChangedEvent; } }

    public IChromatogramEventsPublisher Publisher { get { return m_Publisher; } }

    public ChromatogramModel Model { get { return Publisher.Model; } }

    public ChromatogramState State { get { return Publisher.State; } }

    /// <summary>
    /// A locked primary result also locks the peak list, because clearing peaks would invalidate
    /// those locked results.
    /// </summary>
    public bool IsPeakListLocked { get { return Publisher.IsPeakListLocked | Publisher.ArePrimaryResultsLocked; } }

    public bool ArePrimaryResultsLocked { get { return Publisher.ArePrimaryResultsLocked; } }

    public void SetAllEventsPending(bool value)
    {
      m_PendingPeakListChangedEvent = value;
      m_PendingPrimaryResultsChangedEvent = value;
      m_PendingComponentAssignmentsChangedEvent = value;
    }

    public void InvalidateBlankRunSubtraction(bool raiseEvents)
    {
      // Don't do this for the chromatograms of a PlateReaderSequence, because we don't support blank subtraction for PlateReaderSequences.
      // For chromatograms of a PlateReaderSequence 'UsesImportedResults' is true -> skip
      var model = Model;
      // Frozen or imported results must keep their current signal and peaks, so nothing is
      // invalidated and no events are raised.
      if (model.HasFrozenResults || model.UsesImportedResults)
        return;

      model.InvalidateSignalReader();
      model.BlankRunInjectionTimeIsValid = false;

      if (raiseEvents)
        InvalidatePeakList();
    }

    public void InvalidateDelayTime(bool raiseEvents)
    {
      // Don't do this for the chromatograms of a PlateReaderSequence, because we don't support delay time for PlateReaderSequences.
      // For chromatograms of a PlateReaderSequence 'UsesImportedResults' is true -> skip
      var model = Model;
      if (model.HasFrozenResults || model.UsesImportedResults)
        return;

      model.InvalidateSignalReader();
      model.DelayTimeIsValid = false;

      if (raiseEvents)
        InvalidatePeakList();
    }

    /// <summary>
    /// Invalidates the peak list and sets the pending changed events.
    /// </summary>
    public void InvalidatePeakList()
    {
      // 'Update' wird im Konstruktor von ChromatogramModel gerufen
      // bei diesem Methodenaufruf ist das m_Model aber noch nicht initialisiert
      // 'Update' aber am Anfang im Konstruktor gerufen wird
      // dann schmiert das hier noch ab...
      if (State == ChromatogramState.Initializing)
        return;

      if (!IsPeakListLocked)
      {
        var model = Model;
        if (model.PeakListIsValid)
        {
          model.ClearPeaksAndBaselines();
          model.PeakListIsValid = false;
        }
      }

      // The event is marked pending even when the peak list is locked and left untouched.
      // Listeners are still told that a change was requested.
      m_PendingPeakListChangedEvent = true;

      // Invalidation cascades in the order peaks, then primary results, then component
      // assignments. Each stage marks its own event as pending.
      InvalidatePrimaryResultsCore();

      RaisePendingChangedEvents();
    }

    void InvalidatePrimaryResultsCore()
    {
      // 'Update' wird im Konstruktor von ChromatogramModel gerufen
      // bei diesem Methodenaufruf ist das m_Model aber noch nicht initialisiert
      // 'Update' aber am Anfang im Konstruktor gerufen wird
      // dann schmiert das hier noch ab...
      if (State == ChromatogramState.Initializing)
        return;

      if (!ArePrimaryResultsLocked)
      {
        var model = Model;

        if (model.PrimaryResultsAreValid)
          model.InvalidatePrimaryResults();
      }

      m_PendingPrimaryResultsChangedEvent = true;

      InvalidateComponentAssignmentsCore();
    }

    public void InvalidatePrimaryResults()
    {
      InvalidatePrimaryResultsCore();
      RaisePendingChangedEvents();
    }

    void InvalidateComponentAssignmentsCore()
    {
      // 'Update' wird im Konstruktor von ChromatogramModel gerufen
      // bei diesem Methodenaufruf ist das m_Model aber noch nicht initialisiert
      // 'Update' aber am Anfang im Konstruktor gerufen wird
      // dann schmiert das hier noch ab...
      if (State == ChromatogramState.Initializing)
        return;

      var model = Model;

      if (model.ComponentAssignmentsAreValid)
        model.InvalidateComponentAssignments();

      m_PendingComponentAssignmentsChangedEvent = true;
    }

    public void InvalidateComponentAssignments()
    {
      InvalidateComponentAssignmentsCore();
      RaisePendingChangedEvents();
    }

    private void RaiseEventIfTrue(ref bool guard, EventHandler handler)
    {
      if (guard)
      {
        // The flag is cleared before the handler runs, so a handler that triggers another
        // invalidation sets a fresh pending flag instead of losing it.
        guard = false;

        if (handler != null)
          handler(m_Publisher, EventArgs.Empty);
      }
    }

    public void RaisePendingChangedEvents()
    {
      // Events are raised only in the default state. In any other state the flags stay set until a
      // later call.
      if (State != default(ChromatogramState))
        return;

      // ResultsProcessingVersion-Prop des assoziierten Chroms wird nur im 1. DataChannel raised
      bool alsoNotifyOtherChromatograms = m_PendingComponentAssignmentsChangedEvent;

      if (DelayedChromatogramEvents.IsDelaying)
        DelayedChromatogramEvents.Register(this);
      else
        RaisePendingChangedEventsImmediately();

      if (alsoNotifyOtherChromatograms)
        Publisher.NotifyOtherChromatogramsAboutChange();
    }

    public void RaisePendingChangedEventsImmediately()
    {
      RaiseEventIfTrue(ref m_PendingPeakListChangedEvent, m_Publisher.PeakListChanged);
      RaiseEventIfTrue(ref m_PendingPrimaryResultsChangedEvent, m_Publisher.PrimaryResultsChanged);
      RaiseEventIfTrue(ref m_PendingComponentAssignmentsChangedEvent, m_Publisher.ComponentAssignmentsChanged);
    }
  }
}
