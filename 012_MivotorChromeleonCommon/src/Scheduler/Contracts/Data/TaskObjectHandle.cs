/*
 * The base class for scheduler object handles. Subclasses supply their ObjectHandleType and their
 * own Clone, and the base keeps ExtensionData. The copy constructor accepts any
 * ICmExtensibleDataObject and takes only its ExtensionData.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
  using System;

  using Mivotor.Common.Serialization;

  /// <summary>
  /// Description of TaskObjectHandle.
  /// </summary>
  [CmDataContract]
  public abstract class TaskObjectHandle : ICmExtensibleDataObject, ICloneable
  {
    #region Constructors

    protected TaskObjectHandle()
    {
    }

    /// <summary>
    /// The source can be any ICmExtensibleDataObject, not only a handle; a null source throws
    /// NullReferenceException.
    /// </summary>
    protected TaskObjectHandle(ICmExtensibleDataObject other)
      : this()
    {
      this.ExtensionData = other.ExtensionData;
    }

    #endregion Constructors

    #region Public Methods

    public abstract ObjectHandleType Type { get; }

    public abstract object Clone();

    #endregion Public Methods

    #region Public Properties

    public CmExtensionDataObject ExtensionData { get; set; }

    #endregion Public Properties

    #region Interface Implementations

    /// <summary>
    /// Produces a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>A new object that is a copy of this instance.</returns>
    object ICloneable.Clone()
    {
      // Sends calls made through ICloneable to the abstract Clone, so those callers get the
      // subclass's copy.
      return this.Clone();
    }

    #endregion Interface Implementations
  }
}
