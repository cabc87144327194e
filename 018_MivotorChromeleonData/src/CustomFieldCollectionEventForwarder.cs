/*
 * Relays change notifications from a custom field collection to the owning forwarder as property
 * changes. The constructor hooks the inherited InnerItemEventRaised handler to four events on the
 * collection: CollectionChanged, CustomFieldAdded, CustomFieldRemoved and CustomFieldRenamed. All
 * four kinds of change therefore go through one handler. ReplaceInnerObject moves those four
 * subscriptions to a new collection, and Dispose removes them. The subscribe and unsubscribe lists
 * must stay the same in all three places; an event missing from one list is either left attached
 * or no longer forwarded.
 */
using System;

namespace Mivotor.Chromeleon.Data {
  /// <summary>
  /// Internal helper class responsible for forwarding collection events as property changed events.
  /// </summary>
  internal class CustomFieldCollectionEventForwarder : NestedEventForwarder {
    #region Fields

    /// <summary>
    /// This is the collection whose events are currently subscribed. After construction, only
    /// ReplaceCollection changes it, and it never becomes null.
    /// </summary>
    private ICustomFieldCollection m_FieldCollection;

    #endregion // Fields
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomFieldCollectionEventForwarder"/> class.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    /// <param name="callback">The callback.</param>
    /// <param name="fieldCollection">The field collection.</param>
    public CustomFieldCollectionEventForwarder(string propertyName, ForwardPropertyEventCallback callback, ICustomFieldCollection fieldCollection)
      : base(propertyName, callback) {
      if(fieldCollection == null) {
        throw new ArgumentNullException(@"fieldCollection");
      }
      m_FieldCollection = fieldCollection;
      FieldCollection.CollectionChanged += InnerItemEventRaised;
      this.FieldCollection.CustomFieldAdded += InnerItemEventRaised;
      this.FieldCollection.CustomFieldRemoved += InnerItemEventRaised;
      this.FieldCollection.CustomFieldRenamed += InnerItemEventRaised;
    }

    #endregion // Constructor

    #region Properties

    /// <summary>
    /// An object that is not an ICustomFieldCollection becomes null through the as cast. It is then
    /// rejected with ArgumentNullException, just like a null argument, and the old subscriptions
    /// stay in place.
    /// </summary>
    public override void ReplaceInnerObject(object innerObject) {
      ReplaceCollection(innerObject as ICustomFieldCollection);
    }

    /// <summary>
    /// Gets the field collection.
    /// </summary>
    /// <value>The field collection.</value>
    protected ICustomFieldCollection FieldCollection { get { return m_FieldCollection; } }

    #endregion // Properties

    #region Methods

    #region Dispose pattern
    /// <summary>
    /// Handlers are removed only on an explicit dispose (disposing true) and only once, guarded by
    /// Disposed. On the finalizer path the collection is not touched.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if(!Disposed) {
        if(disposing) {
          FieldCollection.CollectionChanged -= InnerItemEventRaised;
          this.FieldCollection.CustomFieldAdded -= InnerItemEventRaised;
          this.FieldCollection.CustomFieldRemoved -= InnerItemEventRaised;
          this.FieldCollection.CustomFieldRenamed -= InnerItemEventRaised;
        }
        Disposed = true;
      }
      base.Dispose(disposing);
    }
    #endregion // Dispose pattern

    private void ReplaceCollection(ICustomFieldCollection fieldCollection) {
      if(fieldCollection == null) {
        throw new ArgumentNullException(@"fieldCollection");
      }
      // Detach from the old collection before the field is overwritten. After the swap,
      // FieldCollection points at the new collection, and the old handlers could no longer be
      // removed.
      FieldCollection.CollectionChanged -= InnerItemEventRaised;
      this.FieldCollection.CustomFieldAdded -= InnerItemEventRaised;
      this.FieldCollection.CustomFieldRemoved -= InnerItemEventRaised;
      this.FieldCollection.CustomFieldRenamed -= InnerItemEventRaised;
      m_FieldCollection = fieldCollection;
      FieldCollection.CollectionChanged += InnerItemEventRaised;
      this.FieldCollection.CustomFieldAdded += InnerItemEventRaised;
      this.FieldCollection.CustomFieldRemoved += InnerItemEventRaised;
      this.FieldCollection.CustomFieldRenamed += InnerItemEventRaised;
    }

    #endregion // Methods
  }
}
