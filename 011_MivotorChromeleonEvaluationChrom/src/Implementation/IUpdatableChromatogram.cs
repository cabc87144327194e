/*
 * A chromatogram that exposes its model and state, brackets work between BeginScope and EndScope
 * for a state, and updates its model.
 */
using System.ComponentModel;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation
{
  interface IUpdatableChromatogram : IChromatogram, IDataItem, INotifyPropertyChanged
  {
    ChromatogramModel Model { get; }

    void BeginScope(ChromatogramState state);
    void EndScope(ChromatogramState state);
    ChromatogramState State { get; }

    void UpdateModel();
    void UpdateThisModelOnly();
  }
}
