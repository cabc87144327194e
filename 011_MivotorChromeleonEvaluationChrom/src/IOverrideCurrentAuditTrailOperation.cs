using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
  /// <summary>
  /// Provides an optional interface callback to let an actual chromatogram type
  /// override the deduction of the most-appropriate audit-trail operation on
  /// an existing chromatogram.
  /// </summary>
  /// <remarks>
  /// Like described in the details this interface is not part of the major chromatogram lifetime. Rather
  /// will the core classes check the current audit-trail operation at some more or less unsusual situations
  /// at which to ensure a consistent audit-trail history.
  /// </remarks>
  public interface IOverrideCurrentAuditTrailOperation
  {
    /// <summary>
    /// Retrieves the appropriate audit-trail operation that should be written to
    /// the item. If your chromatogram can track audit-trail events on its own,
    /// the implementation of this method should return ItemOperation.Undefined.
    /// However, core will still retrieve the info whether one of these external
    /// operations are currently in progress. Just then you can rely on the fact
    /// that core is untouched and writes no audit-trail records at all.
    /// </summary>
    /// <param name="item">Data item to write the audit-trail entry</param>
    /// <param name="defaultOperation">Default operation that would be written by the core classes</param>
    /// <returns>Audit-trail operation for external operations or ItemOperation.Undefined.</returns>
    ItemOperation GetCurrentAuditTrailOperation(IDataItem item, ItemOperation defaultOperation);
  }

  /// <summary>
  /// Provides an optional interface to return a framework serializable object
  /// which represents the previos version of the object. 
  /// </summary>
  public interface ICustomizablePreviousVersion
  {
    /// <summary>
    /// Gets the previos version of the object
    /// </summary>
    /// <returns>The previous version of the object</returns>
    ICmFormattedSerializable GetPreviousVersion();
  }
}
