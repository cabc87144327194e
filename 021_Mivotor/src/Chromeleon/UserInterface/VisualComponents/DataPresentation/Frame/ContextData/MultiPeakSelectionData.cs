using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
  /// <summary>
  /// Encapsulates the information that describes the set of selected peaks. The information is stored
  /// as an immutable value type so that the peak selection state can be easily rolled back upon user
  /// request or automatic exit of this state.
  /// </summary>
  public class MultiPeakSelectionData : ICloneable
  {
    /// <summary>
    /// The content identifier for clipboard operations, context menu operations, and event publishing
    /// </summary>
    public const string DATA_ID = "MultiPeakSelectionData";

    public IEnumerable<OverlayHint<PeakSelection>> PeakSelectionList { get { return m_PeakSelectionList; } }

    private List<OverlayHint<PeakSelection>> m_PeakSelectionList = new List<OverlayHint<PeakSelection>>();

    /// <summary>
    /// Initializes a new instance of the MultiPeakSelectionData class as empty
    /// </summary>
    public MultiPeakSelectionData()
    {
    }

    /// <summary>
    /// Initializes a new instance of the MultiPeakSelectionData class with initial selections
    /// </summary>
    public MultiPeakSelectionData(IEnumerable<PeakSelection> peakSelectionItems)
    {
      if (peakSelectionItems == null)
        return;

      foreach (var peakSelection in peakSelectionItems)
        m_PeakSelectionList.Add(new OverlayHint<PeakSelection>(peakSelection));
    }

    public MultiPeakSelectionData(IEnumerable<IPeak> peaks)
    {
      if (peaks == null)
        return;

      foreach (IPeak peak in peaks)
        m_PeakSelectionList.Add(new OverlayHint<PeakSelection>(new PeakSelection(peak)));
    }

    public MultiPeakSelectionData(IEnumerable<IPeakIdentification> peakIdentifications)
    {
      if (peakIdentifications == null)
        return;

      foreach (IPeakIdentification peakIdentification in peakIdentifications)
        m_PeakSelectionList.Add(new OverlayHint<PeakSelection>(new PeakSelection(peakIdentification)));
    }

    /// <summary>
    /// Initializes a new instance of the MultiPeakSelectionData class with initial selections
    /// </summary>
    public MultiPeakSelectionData(IEnumerable<OverlayHint<PeakSelection>> peakSelectionItems)
    {
      // The given hints are copied shallowly; each hint keeps its own permanent or temporary flag.
      if (peakSelectionItems != null)
        m_PeakSelectionList = new List<OverlayHint<PeakSelection>>(peakSelectionItems);
    }

    /// <summary>
    /// Initializes a new instance of the MultiPeakSelectionData class as a deep copy of one given
    /// </summary>
    private MultiPeakSelectionData(MultiPeakSelectionData multiPeakSelectionData)
    {
      // Copies each PeakSelection so that the clone shares no selection objects with the source.
      var copy = new List<OverlayHint<PeakSelection>>();

      foreach (var selection in multiPeakSelectionData.m_PeakSelectionList)
        copy.Add(new OverlayHint<PeakSelection>(new PeakSelection(selection.OverlayItem), selection.IsPermanent));

      m_PeakSelectionList = copy;
    }

    /// <summary>
    /// Returns <b>true</b> if any of the selections contained here match the specified peak selection; <b>false</b> otherwise
    /// </summary>
    public bool ContainsSelection(PeakSelection peakSelection)
    {
      if (peakSelection == null)
        return false;

      foreach (var selection in PeakSelectionList)
      {
        if (selection.OverlayItem.IsSimilarTo(peakSelection))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Matches only hints with the same permanence, so a peak can be held both temporarily and
    /// permanently as two separate entries.
    /// </summary>
    internal bool ContainsSelection(OverlayHint<PeakSelection> peakSelection)
    {
      if (peakSelection == null)
        return false;

      foreach (var selection in PeakSelectionList)
      {
        if (selection.IsPermanent == peakSelection.IsPermanent && selection.OverlayItem.IsSimilarTo(peakSelection.OverlayItem))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Returns <b>true</b> if the collection contains a temporary selection similar to the one given, <b>false</b> otherwise.
    /// </summary>
    public bool ContainsTemporarySelection(PeakSelection peakSelection)
    {
      if (peakSelection == null)
        return false;

      // A hint built without the flag is temporary.
      return ContainsSelection(new OverlayHint<PeakSelection>(peakSelection));
    }

    /// <summary>
    /// Returns <b>true</b> if the collection contains a permanent selection similar to the one given, <b>false</b> otherwise.
    /// </summary>
    public bool ContainsPermanentSelection(PeakSelection peakSelection)
    {
      if (peakSelection == null)
        return false;

      return ContainsSelection(new OverlayHint<PeakSelection>(peakSelection, true));
    }

    /// <summary>
    /// Returns <b>true</b> if the collection contains any temporary selections
    /// </summary>
    public bool ContainsAnyTemporarySelection()
    {
      foreach (var selection in PeakSelectionList)
      {
        if (selection.IsTemporary)
          return true;
      }
      
      return false;
    }

    /// <summary>
    /// Returns <b>true</b> if the collection contains any permanent selections
    /// </summary>
    public bool ContainsAnyPermanentSelection()
    {
      foreach (var selection in PeakSelectionList)
      {
        if (selection.IsPermanent)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Returns a clone of this object, with the specified peak selection removed
    /// </summary>
    internal MultiPeakSelectionData RemovePeakSelection(OverlayHint<PeakSelection> peakSelection)
    {
      if (peakSelection == null)
        return this;

      var copy = new List<OverlayHint<PeakSelection>>();

      // Keeps every entry except similar ones with the same permanence, so removing a temporary
      // selection leaves its permanent twin in place.
      foreach (var selection in PeakSelectionList)
      {
        if (selection.IsPermanent != peakSelection.IsPermanent || !selection.OverlayItem.IsSimilarTo(peakSelection.OverlayItem))
          copy.Add(selection);
      }

      return new MultiPeakSelectionData(copy);
    }

    /// <summary>
    /// Returns a clone of this object, with the specified peak selection added if it is not already included
    /// </summary>
    internal MultiPeakSelectionData AddPeakSelection(OverlayHint<PeakSelection> peakSelection)
    {
      if (peakSelection == null)
        return this;

      // Returning this unchanged lets callers detect a no-op by comparing references.
      if (ContainsSelection(peakSelection))
        return this;

      var copy = new List<OverlayHint<PeakSelection>>(m_PeakSelectionList);
      copy.Add(peakSelection);

      return new MultiPeakSelectionData(copy);
    }

    /// <summary>
    /// Returns a clone of this object, with all non-permanent selections replaced by the specified peak selections
    /// </summary>
    public MultiPeakSelectionData ReplacePeakSelections(IEnumerable<PeakSelection> peakSelections)
    {
      if (peakSelections == null)
        return this;

      // Permanent selections survive; all temporary ones are dropped before the new items are
      // added as temporary. Duplicates among the new items are not filtered.
      var copy = new List<OverlayHint<PeakSelection>>();

      foreach (OverlayHint<PeakSelection> selection in PeakSelectionList)
      {
        if (selection.IsPermanent)
          copy.Add(selection);
      }

      foreach (PeakSelection peakSelection in peakSelections)
        copy.Add(new OverlayHint<PeakSelection>(peakSelection));

      return new MultiPeakSelectionData(copy);
    }

    /// <summary>
    /// Returns a clone of this object, with all non-permanent selections removed.
    /// </summary>
    public MultiPeakSelectionData RemoveAllPeakSelections()
    {
      bool haveTemporarySelection = false;

      foreach (var selection in PeakSelectionList)
      {
        if (selection.IsTemporary)
        {
          haveTemporarySelection = true;
          break;
        }
      }

      // Returns the same instance when there is nothing to remove.
      if (!haveTemporarySelection)
        return this;

      var copy = new List<OverlayHint<PeakSelection>>();

      foreach (var selection in PeakSelectionList)
      {
        if (selection.IsPermanent)
          copy.Add(selection);
      }

      return new MultiPeakSelectionData(copy);
    }

    /// <summary>
    /// Returns a clone of this object, with with permanent selections toggled, as follows: if each of the peaks in
    /// the given collection is already permanently selected, together any other permanent selections, then they are
    /// removed from the permanent set; otherwise, each of the peaks not already permanently selected are added to
    /// the permanent set, together with all other permanent selections already present
    /// </summary>
    public MultiPeakSelectionData TogglePermanentPeakSelections(IEnumerable<PeakSelection> selectedItems)
    {
      if (selectedItems == null)
        return this;

      var copy = new List<OverlayHint<PeakSelection>>();

      // The first item decides the direction for the whole batch. If it is not yet permanent,
      // every item is added as permanent; otherwise the permanent copies are dropped. Later items
      // are also kept as temporary selections, but the first one is not.
      bool add = true;

      bool first = true;
      foreach (PeakSelection peakSelection in selectedItems)
      {
        if (first)
        {
          add = !ContainsSelection(new OverlayHint<PeakSelection>(peakSelection, true));
          first = false;
        }
        else
        {
          copy.Add(new OverlayHint<PeakSelection>(peakSelection));
        }

        if (add)
          copy.Add(new OverlayHint<PeakSelection>(peakSelection, true));
      }

      // Existing permanent entries similar to any given item are left out, because they were
      // either re-added above or are being toggled off. selectedItems is enumerated once per
      // permanent entry, so it should be re-enumerable.
      foreach (var selection in PeakSelectionList)
      {
        if (selection.IsPermanent)
        {
          var found = false;
          foreach (PeakSelection peakSelection in selectedItems)
          {
            if (peakSelection.IsSimilarTo(selection.OverlayItem))
            {
              found = true;
              break;
            }
          }
          if (!found)
            copy.Add(selection);
        }
      }

      return new MultiPeakSelectionData(copy);
    }

    /// <summary>
    /// Returns a clone of this object, with the specified peak selection added if it is not already included,
    /// or removed if it is included
    /// </summary>
    public MultiPeakSelectionData ToggleSelection(PeakSelection peakSelection)
    {
      var toggleSelection = new OverlayHint<PeakSelection>(peakSelection);
      if (ContainsSelection(toggleSelection))
        return RemovePeakSelection(toggleSelection);
      return AddPeakSelection(toggleSelection);
    }

    public MultiPeakSelectionData TogglePermanentSelection(PeakSelection peakSelection)
    {
      var toggleSelection = new OverlayHint<PeakSelection>(peakSelection, true);
      if (ContainsSelection(toggleSelection))
        return RemovePeakSelection(toggleSelection);
      return AddPeakSelection(toggleSelection);
    }

    /// <summary>
    /// Returns true if any selection of this type is the peak specified.
    /// </summary>
    public bool IsPeakSelected(IPeak peak)
    {
      if (peak == null)
        throw new ArgumentNullException("peak");

      var chromatogram = peak.Chromatogram;

      if (chromatogram == null)
        throw new ArgumentException("peak has no associated chromatogram");

      foreach (var selection in PeakSelectionList)
      {
        var p = selection.OverlayItem.FindCurrentPeakIn(chromatogram, null);
        if (peak == p)
          return true;
      }

      return false;
    }

    public bool IsComponentSelected(IComponent component)
    {
      if (component == null)
        throw new ArgumentNullException("component");

      foreach (var selection in PeakSelectionList)
      {
        // Selections without a valid relative component id are ignored.
        if (selection.OverlayItem.IsRelativeComponentIdValid && selection.OverlayItem.RelativeComponentId == component.RelativeId)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Returns the peaks currently found in the chromatogram, without duplicates. Selections that
    /// no longer resolve to a peak are skipped.
    /// </summary>
    public IList<IPeak> GetSelectedPeaks(IChromatogram chromatogram)
    {
      if (chromatogram == null)
        throw new ArgumentNullException("chromatogram");

      var listSelectedPeaks = new List<IPeak>();
      foreach (var selection in PeakSelectionList)
      {
        var selectedPeak = selection.OverlayItem.FindCurrentPeakIn(chromatogram, null);
        if (selectedPeak != null && !listSelectedPeaks.Contains(selectedPeak))
          listSelectedPeaks.Add(selectedPeak);
      }

      return listSelectedPeaks;
    }

    /// <summary>
    /// Only identifications that are components are returned, once each.
    /// </summary>
    public IList<IComponent> FindComponentsIn(IInjection injection)
    {
      if (injection == null)
        throw new ArgumentNullException("injection");

      var listComponents = new List<IComponent>();
      foreach (var overlayHint in PeakSelectionList)
      {
        var peakIdentification = overlayHint.OverlayItem.FindPeakIdentification(injection);
        var component = peakIdentification as IComponent;
        if (component != null && !listComponents.Contains(component))
          listComponents.Add(component);
      }

      return listComponents;
    }

    /// <summary>
    /// One selection per similarity group, keeping the first one seen in list order, whether it is
    /// permanent or temporary.
    /// </summary>
    public IEnumerable<PeakSelection> GetDistinctPeakSelections()
    {
      IList<PeakSelection> distinctSelections = new List<PeakSelection>();
      foreach (var selection in PeakSelectionList)
      {
        var overlayHint = selection;
        if (!distinctSelections.Any(p => p.IsSimilarTo(overlayHint.OverlayItem)))
        {
          distinctSelections.Add(selection.OverlayItem);
        }
      }
      return distinctSelections;
    }

    /// <summary>
    /// Returns a deep copy of this instance
    /// </summary>
    public object Clone()
    {
      return new MultiPeakSelectionData(this);
    }
  }
}
