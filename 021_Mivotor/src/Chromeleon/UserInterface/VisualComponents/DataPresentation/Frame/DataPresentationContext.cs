/*
 * Keeps the data objects shared by a data presentation frame: peak, channel, fraction, sample and
 * sample list data, plus a table of other data objects keyed by id. Each typed setter ignores an
 * assignment of the object it already holds; otherwise it stores the new object and raises the
 * matching change event. Peak and fraction data also get a back reference to this context. When
 * other data is requested and its object is absent, subscribers to the missing data event can
 * supply it, and a supplied object is stored in the table and announced as changed. Events and
 * properties are reached only through the explicitly implemented interface.
 */
using System;
using System.Collections;

using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame {
  internal class DataPresentationContext : IDataPresentationContext {
    /// <summary>
    /// Replacing this table swaps the store read and written by GetOtherContextData, GetOtherData
    /// and SetOtherData.
    /// </summary>
    protected internal Hashtable ContextObjectList { get { return m_ContextObjectList; } set { m_ContextObjectList = value; } }

    /// <summary>
    /// Returns the stored entry for id, or a new, unstored entry when there is none or the stored
    /// value is not an OtherContextData. Callers decide whether to store it. Hashtable rejects a
    /// null key, so id must not be null.
    /// </summary>
    protected OtherContextData GetOtherContextData(String id) {
      OtherContextData otherData = null;
      if (ContextObjectList.ContainsKey(id)) {
        otherData = ContextObjectList[id] as OtherContextData;
      }
      if (otherData == null) {
        otherData = new OtherContextData(id);
      }
      return otherData;
    }

    private ChannelDataInformation m_ChannelDataInformationOfCurrentInjection;
    private FractionCollectionInformation m_FractionCollectionInformationOfCurrentInjection;
    private Hashtable m_ContextObjectList = new Hashtable();
    private PeakContextData m_PeakData = new PeakContextData();
    private ChannelContextData m_ChannelContextDataData = new ChannelContextData();
    private FractionContextData m_FractionContextDataData = new FractionContextData();
    private SampleContextData m_SampleContextDataData = new SampleContextData();
    private SampleListContextData m_SampleListData = new SampleListContextData();
    /// <summary>
    /// Only the default peak and fraction objects get the back reference; the channel, sample and
    /// sample list defaults do not.
    /// </summary>
    public DataPresentationContext() {
      m_PeakData.DataPresentationContext = this;
      m_FractionContextDataData.DataPresentationContext = this;
    }
    /// <summary>
    /// The event fields are private; subscribers add and remove handlers through the interface
    /// accessors further down.
    /// </summary>
    private event EventHandler<OtherContextData.EventArgs> m_OnMissingDataObject;
    private event EventHandler<PeakContextData.EventArgs> m_OnPeakChanged;
    private event EventHandler<ChannelContextData.EventArgs> m_OnChannelChanged;
    private event EventHandler<FractionContextData.EventArgs> m_OnFractionChanged;
    private event EventHandler<SampleContextData.EventArgs> m_OnSampleChanged;
    private event EventHandler<SampleListContextData.EventArgs> m_OnSampleListChanged;
    private event EventHandler<OtherContextData.EventArgs> m_OnOtherDataObjectChanged;

    protected virtual void OnMissingDataObject(OtherContextData.EventArgs e) {
      // Copying the delegate to a local first means a handler removed between the null check and
      // the call cannot leave a null to invoke.
      EventHandler<OtherContextData.EventArgs> onMissingDataObject = m_OnMissingDataObject;
      if (onMissingDataObject == null) { return; }
      onMissingDataObject(this, e);
    }
    protected virtual void OnPeakChanged(PeakContextData.EventArgs e) {
      EventHandler<PeakContextData.EventArgs> onPeakChanged = m_OnPeakChanged;
      if (onPeakChanged == null) { return; }
      onPeakChanged(this, e);
    }
    protected virtual void OnChannelChanged(ChannelContextData.EventArgs e) {
      EventHandler<ChannelContextData.EventArgs> onChannelChanged = m_OnChannelChanged;
      if (onChannelChanged == null) { return; }
      onChannelChanged(this, e);
    }
    protected virtual void OnFractionChanged(FractionContextData.EventArgs e) {
      EventHandler<FractionContextData.EventArgs> onFractionChanged = m_OnFractionChanged;
      if (onFractionChanged == null) { return; }
      onFractionChanged(this, e);
    }
    protected virtual void OnSampleChanged(SampleContextData.EventArgs e) {
      EventHandler<SampleContextData.EventArgs> onSampleChanged = m_OnSampleChanged;
      if (onSampleChanged == null) { return; }
      onSampleChanged(this, e);
    }
    protected virtual void OnSampleListChanged(SampleListContextData.EventArgs e) {
      EventHandler<SampleListContextData.EventArgs> onSampleListChanged = m_OnSampleListChanged;
      if (onSampleListChanged == null) { return; }
      onSampleListChanged(this, e);
    }
    protected virtual void OnOtherDataObjectChanged(OtherContextData.EventArgs e) {
      EventHandler<OtherContextData.EventArgs> onOtherDataObjectChanged = m_OnOtherDataObjectChanged;
      if (onOtherDataObjectChanged == null) { return; }
      onOtherDataObjectChanged(this, e);
    }

    /// <summary>
    /// These explicit accessors forward to the private fields, so subscribing needs a reference
    /// typed as IDataPresentationContext.
    /// </summary>
    event EventHandler<OtherContextData.EventArgs> IDataPresentationContext.OnMissingDataObject {
      add { m_OnMissingDataObject += value; }
      remove { m_OnMissingDataObject -= value; }
    }
    event EventHandler<PeakContextData.EventArgs> IDataPresentationContext.OnPeakChanged {
      add { m_OnPeakChanged += value; }
      remove { m_OnPeakChanged -= value; }
    }
    event EventHandler<ChannelContextData.EventArgs> IDataPresentationContext.OnChannelChanged {
      add { m_OnChannelChanged += value; }
      remove { m_OnChannelChanged -= value; }
    }
    event EventHandler<FractionContextData.EventArgs> IDataPresentationContext.OnFractionChanged {
      add { m_OnFractionChanged += value; }
      remove { m_OnFractionChanged -= value; }
    }
    event EventHandler<SampleContextData.EventArgs> IDataPresentationContext.OnSampleChanged {
      add { m_OnSampleChanged += value; }
      remove { m_OnSampleChanged -= value; }
    }
    event EventHandler<SampleListContextData.EventArgs> IDataPresentationContext.OnSampleListChanged {
      add { m_OnSampleListChanged += value; }
      remove { m_OnSampleListChanged -= value; }
    }
    event EventHandler<OtherContextData.EventArgs> IDataPresentationContext.OnOtherDataObjectChanged {
      add { m_OnOtherDataObjectChanged += value; }
      remove { m_OnOtherDataObjectChanged -= value; }
    }
    /// <summary>
    /// The reference check makes assigning the current object silent. A new object gets its back
    /// reference before the change event is raised; null is stored as it is.
    /// </summary>
    PeakContextData IDataPresentationContext.PeakContextData {
      get { return m_PeakData; }
      set {
        if (ReferenceEquals(m_PeakData, value)) { return; }
        m_PeakData = value;
        if (m_PeakData != null) { m_PeakData.DataPresentationContext = this; }
        OnPeakChanged(new PeakContextData.EventArgs(m_PeakData));
      }
    }
    /// <summary>
    /// Unlike the peak and fraction setters, this one sets no back reference on the new object.
    /// </summary>
    ChannelContextData IDataPresentationContext.ChannelContextData {
      get { return m_ChannelContextDataData; }
      set {
        if (ReferenceEquals(m_ChannelContextDataData, value)) { return; }
        m_ChannelContextDataData = value;
        OnChannelChanged(new ChannelContextData.EventArgs(m_ChannelContextDataData));
      }
    }
    /// <summary>
    /// The back reference is set with no null check, so value must not be null.
    /// </summary>
    FractionContextData IDataPresentationContext.FractionContextData {
      get { return m_FractionContextDataData; }
      set {
        if (ReferenceEquals(m_FractionContextDataData, value)) { return; }
        m_FractionContextDataData = value;
        m_FractionContextDataData.DataPresentationContext = this;
        OnFractionChanged(new FractionContextData.EventArgs(m_FractionContextDataData));
      }
    }
    SampleContextData IDataPresentationContext.SampleContextData {
      get { return m_SampleContextDataData; }
      set {
        if (ReferenceEquals(m_SampleContextDataData, value)) { return; }
        m_SampleContextDataData = value;
        OnSampleChanged(new SampleContextData.EventArgs(m_SampleContextDataData));
      }
    }
    SampleListContextData IDataPresentationContext.SampleListContextData {
      get { return m_SampleListData; }
      set {
        if (ReferenceEquals(m_SampleListData, value)) { return; }
        m_SampleListData = value;
        OnSampleListChanged(new SampleListContextData.EventArgs(m_SampleListData));
      }
    }
    /// <summary>
    /// For example, with "x" absent, a new entry with a null DataObject is built and the missing
    /// data event fires. If a handler fills in the DataObject of the event data, that data is
    /// stored under its Id and the changed event fires. The method returns the entry it looked up,
    /// not eventArgs.Data.
    /// </summary>
    OtherContextData IDataPresentationContext.GetOtherData(String id) {
      OtherContextData otherData = GetOtherContextData(id);
      if (otherData.DataObject == null) {
        var eventArgs = new OtherContextData.EventArgs(otherData);
        OnMissingDataObject(eventArgs);
        // If no handler supplies an object, nothing is stored, so the next call for the same id
        // raises the missing data event again.
        if (eventArgs.Data.DataObject != null) {
          ContextObjectList[eventArgs.Data.Id] = eventArgs.Data;
          OnOtherDataObjectChanged(eventArgs);
        }
      }
      return otherData;
    }
    /// <summary>
    /// The incoming DataObject is copied into the existing entry instead of replacing it, so
    /// earlier holders of that entry see the new object. data must not be null.
    /// </summary>
    void IDataPresentationContext.SetOtherData(OtherContextData data) {
      OtherContextData otherData = GetOtherContextData(data.Id);
      // The reference check also covers an absent id with a null DataObject: both sides are null,
      // so nothing is stored and no event fires.
      if (ReferenceEquals(otherData.DataObject, data.DataObject)) { return; }
      otherData.DataObject = data.DataObject;
      ContextObjectList[otherData.Id] = otherData;
      var eventArgs = new OtherContextData.EventArgs(otherData);
      OnOtherDataObjectChanged(eventArgs);
    }
    /// <summary>
    /// There is no reference check here, so both events fire even when nothing changed. Both fields
    /// are set before either event, so handlers of either event already see both new values. The
    /// sample list event is raised before the sample event.
    /// </summary>
    void IDataPresentationContext.SetSampleAndSampleList(SampleContextData sample, SampleListContextData sampleList) {
      m_SampleContextDataData = sample;
      m_SampleListData = sampleList;
      OnSampleListChanged(new SampleListContextData.EventArgs(m_SampleListData));
      OnSampleChanged(new SampleContextData.EventArgs(m_SampleContextDataData));
    }
    /// <summary>
    /// This and the fraction collection information below are plain stored values; setting them
    /// raises no event.
    /// </summary>
    ChannelDataInformation IDataPresentationContext.ChannelDataInformationOfCurrentInjection {
      get { return m_ChannelDataInformationOfCurrentInjection; }
      set { m_ChannelDataInformationOfCurrentInjection = value; }
    }
    FractionCollectionInformation IDataPresentationContext.FractionCollectionInformationOfCurrentInjection {
      get { return m_FractionCollectionInformationOfCurrentInjection; }
      set { m_FractionCollectionInformationOfCurrentInjection = value; }
    }
  }
}
