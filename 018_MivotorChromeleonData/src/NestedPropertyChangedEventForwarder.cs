/*
 * Relays PropertyChanged notifications of an inner object to the owner under a fixed property
 * name. It follows the same subscribe, replace and dispose cycle as the other forwarders. The two
 * derived classes each watch a StringValue holding a method name. After the base handling, they
 * call Callback a second time with the name of the matching method property and null for the other
 * two arguments. A change of the name is therefore also reported as a change of the method it
 * refers to.
 */
using System;
using System.ComponentModel;

using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data {
  /// <summary>
  /// Internal helper class watching <see cref="INotifyPropertyChanged.PropertyChanged" /> events.
  /// </summary>
  internal class NestedPropertyChangedEventForwarder : NestedEventForwarder {
    /// <summary>
    /// This field is never null, because both the constructor and ReplaceNotifier reject null
    /// before assigning.
    /// </summary>
    private INotifyPropertyChanged m_InnerNotifier;

    public NestedPropertyChangedEventForwarder(string propertyName, ForwardPropertyEventCallback callback, INotifyPropertyChanged innerNotifier)
      : base(propertyName, callback) {

      if(innerNotifier == null) {
        throw new ArgumentNullException(@"innerNotifier");
      }
      m_InnerNotifier = innerNotifier;
      InnerNotifier.PropertyChanged += InnerItemEventRaised;
    }

    /// <summary>
    /// An object that does not implement INotifyPropertyChanged casts to null and throws, and the
    /// old subscription stays unchanged.
    /// </summary>
    public override void ReplaceInnerObject(object innerObject) {
      ReplaceNotifier(innerObject as INotifyPropertyChanged);
    }

    protected INotifyPropertyChanged InnerNotifier { get { return m_InnerNotifier; } }

    #region Dispose pattern
    /// <summary>
    /// The handler is detached only on an explicit dispose, and the Disposed guard keeps a second
    /// call from detaching again.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if(!Disposed) {
        if(disposing) {
          InnerNotifier.PropertyChanged -= InnerItemEventRaised;
        }
        Disposed = true;
      }
      base.Dispose(disposing);
    }
    #endregion // Dispose pattern

    private void ReplaceNotifier(INotifyPropertyChanged innerNotifier) {
      if(innerNotifier == null) {
        throw new ArgumentNullException(@"innerNotifier");
      }
      // The old handler is removed first, so the replaced notifier no longer reaches this
      // forwarder.
      InnerNotifier.PropertyChanged -= InnerItemEventRaised;
      m_InnerNotifier = innerNotifier;
      InnerNotifier.PropertyChanged += InnerItemEventRaised;
    }
  }

  /// <summary>
  /// Internal helper class watching internal notification events in this class.
  /// </summary>
  internal class SampleInstrumentMethodNameChangedEventForwarder : NestedPropertyChangedEventForwarder {
    public SampleInstrumentMethodNameChangedEventForwarder(ForwardPropertyEventCallback callback, StringValue instrumentMethodName)
      : base(@"InstrumentMethodName", callback, instrumentMethodName) {
    }

    /// <summary>
    /// After the base handling of the name change, InstrumentMethod is reported as changed as well.
    /// </summary>
    protected override void InnerItemEventRaised(object sender, EventArgs e) {
      base.InnerItemEventRaised(sender, e);
      Callback(@"InstrumentMethod", null, null);
    }
  }

  /// <summary>
  /// Internal helper class watching internal notification events in this class.
  /// </summary>
  internal class SampleProcessingMethodNameChangedEventForwarder : NestedPropertyChangedEventForwarder {
    public SampleProcessingMethodNameChangedEventForwarder(ForwardPropertyEventCallback callback, StringValue processingMethodName)
      : base(@"ProcessingMethodName", callback, processingMethodName) {
    }

    /// <summary>
    /// After the base handling of the name change, ProcessingMethod is reported as changed as well.
    /// </summary>
    protected override void InnerItemEventRaised(object sender, EventArgs e) {
      base.InnerItemEventRaised(sender, e);
      Callback(@"ProcessingMethod", null, null);
    }
  }
}
