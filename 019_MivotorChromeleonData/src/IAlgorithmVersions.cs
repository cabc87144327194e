/*
 * Maps each DetectionAlgorithmMode to a Version through the indexer; implementers also report
 * property changes through INotifyPropertyChanged.
 */
using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
  public interface IAlgorithmVersions : INotifyPropertyChanged
  {
    Version this[DetectionAlgorithmMode mode] { get; set; }

    void UpgradeToLatest(DetectionAlgorithmMode mode);
    bool IsLatest(DetectionAlgorithmMode mode);

    void ApplyLatestVersion();
    void ApplyInitialVersion();
  }
}
