/*
 * Stands in for the main environment on behalf of one presentation object. It keeps its own
 * DataPresentationContextProxy, which holds that object, the main environment and a connection
 * flag, and it passes every other member straight to the main environment. Notify handlers are
 * attached to the main environment's event directly, so they receive notifications from all
 * objects. Errors reported without a sender are attributed to the proxy's object.
 */
using System;
using System.Collections.Generic;
using log4net;
using Frame = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
  internal class DataPresentationEnvironmentProxy:IDataPresentationEnvironment
  {
    private static ILog s_Log = LogManager.GetLogger(typeof(DataPresentationEnvironmentProxy));
    private DataPresentationContextProxy m_Context;
    /// <summary>
    /// Stored on the context proxy rather than here, so this property and Context always agree on
    /// the object.
    /// </summary>
    public IDataPresentationObject DataPresentationObject 
    { 
      set
      {
        m_Context.DataPresentationObject = value;
      }
      get
      {
        return m_Context.DataPresentationObject;
      }
    }
    /// <summary>
    /// Read from the context proxy on every access; each forwarding member below depends on it.
    /// </summary>
    public IDataPresentationEnvironment MainEnvironment
    {
      get { return m_Context.MainEnvironment; }
    }
    public bool IsConnected
    {
      get
      {
        return m_Context.IsConnected;
      }
      // Assigning the current value does nothing; a real change is stored on the context proxy and
      // logged with the object as connected or disconnected.
      set
      {
        if (m_Context.IsConnected == value)
        {
          return;
        }
        m_Context.IsConnected = value;
        if (IsConnected)
        {
          FireCollectedEvents();
          s_Log.DebugFormat("PROXY: Connected {0}", this.DataPresentationObject);
        }
        else
        {
          CleanEventCollection();
          s_Log.DebugFormat("PROXY: Disconnected {0}", this.DataPresentationObject);

        }
      }
    }
    private void CleanEventCollection()
    {
    }
    private void FireCollectedEvents()
    {
    }
   
    /// <summary>
    /// Only the context proxy receives mainEnvironment; MainEnvironment reads it back from there.
    /// </summary>
    public DataPresentationEnvironmentProxy(DataPresentation.Frame.IDataPresentationEnvironment mainEnvironment)
    {
      m_Context = new DataPresentationContextProxy(mainEnvironment);
    }
    
    /// <summary>
    /// Forwarded unchanged, so the main environment's check against registering the same object
    /// twice applies.
    /// </summary>
    public void Hello(DataPresentation.Frame.IDataPresentationObject dataPresentationObject)
    {
      MainEnvironment.Hello(dataPresentationObject);
    }

    public IDataPresentationContext Context
    {
      get { return m_Context; }
    }

    /// <summary>
    /// Handlers go straight onto the main environment's Notify, so removal has to reach the same
    /// main environment to detach them.
    /// </summary>
    public event EventHandler<FrameNotification.EventArgs> Notify
    {
      add { MainEnvironment.Notify += value; }
      remove { MainEnvironment.Notify -= value; }
    }

    public IEnumerable<IDataPresentationCategory> Categories
    {
      get { return MainEnvironment.Categories; }
    }

    public IDataPresentationCategory ActiveCategory
    {
      get { return MainEnvironment.ActiveCategory; }
      set { MainEnvironment.ActiveCategory = value; }
    }

    public ILinkSourceContainer ActiveLinkSourceContainer
    {
      get { return MainEnvironment.ActiveLinkSourceContainer; }
    }

    public IEnumerable<Frame.IDataPresentationObject> Objects
    {
      get { return MainEnvironment.Objects; }
    }

    public IDataPresentationObject ActiveObject
    {
      get
      {
        return MainEnvironment.ActiveObject;
      }
      set
      {
        MainEnvironment.ActiveObject = value;
      }
    }

    /// <summary>
    /// A null sender is replaced by this proxy's object, so HandleError(null, ex, false) reaches
    /// the main environment as an error from DataPresentationObject; the null-error check happens
    /// there.
    /// </summary>
    public void HandleError(DataPresentation.Frame.IDataPresentationObject sender, Exception error, bool critical)
    {
      if (sender == null)
      {
        sender = this.DataPresentationObject;
      }
      MainEnvironment.HandleError(sender, error, critical);
    }

    public IDataPresentationViewPane MainViewPane
    {
      get { return MainEnvironment.MainViewPane; }
    }

    /// <summary>
    /// Exposes only a getter, so frame controls can be assigned only on the main environment.
    /// </summary>
    public IDataPresentationFrameControls FrameControls
    {
      get { return MainEnvironment.FrameControls; }
    }

    public IDataPresentationPropertyWindow PropertyWindow
    {
      get { return MainEnvironment.PropertyWindow; }
    }

    public void SendNotification(FrameNotification notification)
    {
      MainEnvironment.SendNotification(notification);
    }
    public IDataPresentationVisualizationData VisualizationData
    {
      get { return MainEnvironment.VisualizationData; }
    }
    public DataPresentation.Frame.Transactions.IDataPresentationDataItems DataItems
    {
      get
      {
        return MainEnvironment.DataItems;
      }
    }
    public IMultiUndoRedo UndoRedo
    {
      get { return MainEnvironment.UndoRedo; }
    }
    /// <summary>
    /// Comes from the main environment, so every proxy over the same main environment sees the same
    /// environment state.
    /// </summary>
    public IDataPresentationEnvironmentState State
    {
      get { return MainEnvironment.State; }
    }

    public IThirdPartyExtensions ThirdParty
    {
        get { return MainEnvironment.ThirdParty; }
    }
  }
}
