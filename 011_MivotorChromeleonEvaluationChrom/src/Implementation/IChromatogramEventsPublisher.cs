/*
 * Exposes a chromatogram's model, state, lock flags and change handlers, so model code can raise
 * peak-list, primary-result and assignment events and notify other chromatograms.
 */
using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation
{
  // nasty auxiliary interface to make the ChromatogramModel classes
  // more (unit-)testable.
  interface IChromatogramEventsPublisher
  {
    ChromatogramModel Model {get;}
    ChromatogramState State { get; }
    bool IsPeakListLocked { get; }
    bool ArePrimaryResultsLocked { get; }

    EventHandler PeakListChanged { get; }
    EventHandler PrimaryResultsChanged { get; }
    EventHandler ComponentAssignmentsChanged { get; }

    void NotifyOtherChromatogramsAboutChange();
  }
}
