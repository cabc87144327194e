/*
 * Describes the chromatogram surface that invalidation logic works against. It has methods that
 * discard the peak list, delay time, blank-run subtraction, component assignments and primary
 * results. It also gives the signal, injection and channel context, error reporting, and a current
 * and a Next dependency hash for each result stage.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation
{
  /// <summary>
  /// Encapsulates the minimum interface ChromatogramCore relies upon.
  /// This is given by the threading interface and does not depend on
  /// the actually chromatogram being used.
  /// </summary>
  interface IChromatogramInvalidationTarget
  {
    void InvalidatePeakList();
    /// <summary>
    /// Only these two invalidations take a raiseEvents flag; the others have no parameters.
    /// </summary>
    void InvalidateDelayTime(bool raiseEvents);
    void InvalidateBlankRunSubtraction(bool raiseEvents);
    void InvalidateComponentAssignments();
    void InvalidatePrimaryResults();
    void BindingToInjectionDisposed();
    void SetError(Exception ex);

    DetectionParametersLocation DetectionSettings { get; }
    bool UsesImportedResults { get; }
    bool HasFrozenResults { get; }
    bool Manipulated { get; }

    ISignal BlankRunSignal { get; }
    ISignal Signal { get; }
    IInjection Injection { get; }
    IChannel Channel { get; }

    DependencyHashProvider TryGetDependencyHashProvider();

    double CurrentDelayTime { get; }
    /// <summary>
    /// Every stage has both a current and a Next hash, and each of them is settable by the caller.
    /// </summary>
    DependencyHash NextPeakListDependencyHash { get; set; }
    DependencyHash PeakListDependencyHash { get; set; }
    DependencyHash NextPrimaryResultsDependencyHash { get; set; }
    DependencyHash PrimaryResultsDependencyHash { get; set; }
    DependencyHash NextComponentMatchDependencyHash { get; set; }
    DependencyHash ComponentMatchDependencyHash { get; set; }
    DependencyHash BlankRunSubtractionDependencyHash { get; set; }
    DependencyHash NextBlankRunSubtractionDependencyHash { get; set; }
    DependencyHash DelayTimeDependencyHash { get; set; }
    DependencyHash NextDelayTimeDependencyHash { get; set; }

    DependencyHash PeakManipulationsHash { get; }
    DependencyHash ManualAssignmentsHash { get; }


    void InitDependencyHashes();
  }
}
