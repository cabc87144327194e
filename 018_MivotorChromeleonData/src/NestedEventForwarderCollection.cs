using System.Collections.ObjectModel;

namespace Mivotor.Chromeleon.Data {
  /// <summary>
  /// Internal collection of <see cref="NestedEventForwarder" /> objects.
  /// </summary>
  internal class NestedEventForwarderCollection : KeyedCollection<string, NestedEventForwarder> {
    #region Constructor

    /// <summary>
    /// Creates a new instance of the collection.
    /// </summary>
    public NestedEventForwarderCollection()
      : base() {
    }

    #endregion // Constructor

    #region Methods
    /// <summary>
    /// Forwarders are keyed by the name of the property they watch, so adding two for one property
    /// throws.
    /// </summary>
    protected override string GetKeyForItem(NestedEventForwarder item) {
      return item.PropertyName;
    }

    #endregion // Methods
  }
}
