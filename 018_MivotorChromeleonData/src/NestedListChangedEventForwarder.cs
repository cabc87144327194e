/*
 * Relays ListChanged events of an IBindingList to the owning forwarder. ForwardEvent filters them:
 * ItemChanged passes only when ForwardItemChangedEvents is true, and the three property-descriptor
 * kinds pass only when ForwardPropertyDescriptorEvents is true. Every other kind returns true, as
 * do arguments that are not ListChangedEventArgs. The short constructor sets both flags to true.
 * The list is subscribed in the constructor, swapped by ReplaceInnerObject and unsubscribed on
 * Dispose.
 */
using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data {
  /// <summary>
  /// Internal helper class watching <see cref="IBindingList.ListChanged" /> events.
  /// </summary>
  internal class NestedListChangedEventForwarder : NestedEventForwarder {
    private IBindingList m_InnerList;
    /// <summary>
    /// Both flags are fixed at construction; the public properties only read them.
    /// </summary>
    private bool m_ForwardItemChangedEvents;
    private bool m_ForwardPropertyDescriptorEvents;

    public NestedListChangedEventForwarder(string propertyName, ForwardPropertyEventCallback callback, IBindingList innerList)
      : this(propertyName, callback, innerList, true, true) {
    }

    public NestedListChangedEventForwarder(string propertyName, ForwardPropertyEventCallback callback, IBindingList innerList, 
                                           bool forwardItemChangedEvents, bool forwardPropertyDescriptorEvents)
      : base(propertyName, callback) {

      if(innerList == null) {
        throw new ArgumentNullException(@"innerList");
      }
      m_ForwardItemChangedEvents = forwardItemChangedEvents;
      m_ForwardPropertyDescriptorEvents = forwardPropertyDescriptorEvents;
      m_InnerList = innerList;
      InnerList.ListChanged += InnerItemEventRaised;
    }

    /// <summary>
    /// An object that is not an IBindingList casts to null and throws ArgumentNullException, and
    /// the current list stays subscribed.
    /// </summary>
    public override void ReplaceInnerObject(object innerObject) {
      ReplaceList(innerObject as IBindingList);
    }

    /// <summary>
    /// Example: ItemChanged returns ForwardItemChangedEvents, while ItemAdded or Reset finds no
    /// case in the switch and returns true.
    /// </summary>
    protected override bool ForwardEvent(object sender, EventArgs e) {
      ListChangedEventArgs listChangedArgs = e as ListChangedEventArgs;
      if(listChangedArgs != null) {
        switch(listChangedArgs.ListChangedType) {
          case ListChangedType.ItemChanged:
            return ForwardItemChangedEvents;
          case ListChangedType.PropertyDescriptorAdded:
          case ListChangedType.PropertyDescriptorDeleted:
          case ListChangedType.PropertyDescriptorChanged:
            return ForwardPropertyDescriptorEvents;
        }
      }
      return true;
    }

    protected IBindingList InnerList { get { return m_InnerList; } }

    public bool ForwardItemChangedEvents { get { return m_ForwardItemChangedEvents; } }

    public bool ForwardPropertyDescriptorEvents { get { return m_ForwardPropertyDescriptorEvents; } }

    #region Dispose pattern
    /// <summary>
    /// The list is unsubscribed only when disposing is true, and only on the first call while
    /// Disposed is still false.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if(!Disposed) {
        if(disposing) {
          InnerList.ListChanged -= InnerItemEventRaised;
        }
        Disposed = true;
      }
      base.Dispose(disposing);
    }
    #endregion // Dispose pattern

    private void ReplaceList(IBindingList innerList) {
      if(innerList == null) {
        throw new ArgumentNullException(@"innerList");
      }
      // Unsubscribe from the old list before the field is overwritten; otherwise the old list
      // would keep raising into this forwarder.
      InnerList.ListChanged -= InnerItemEventRaised;
      m_InnerList = innerList;
      InnerList.ListChanged += InnerItemEventRaised;
    }
  }
}
