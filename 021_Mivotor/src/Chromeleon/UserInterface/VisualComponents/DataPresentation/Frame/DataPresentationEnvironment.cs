/*
 * Acts as the central hub of a data presentation. It keeps the registered presentation objects,
 * the lazily loaded categories, the active category and active object, a shared context and a
 * multi-stack undo/redo, and it reports changes as FrameNotifications through Notify. Objects
 * register through Hello. Switching ActiveCategory clears the active object, moves undo/redo to
 * the new category's stack and can restore the previous object afterwards. Focus changes are
 * recorded as undo commands, and this class is also the command target that replays them, guarded
 * by m_InUndoRedoing so a replay records nothing new. A status event from the context helper keeps
 * the DataDisposed handler attached to one injection at a time.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.EventsHelper;
using log4net;
using System.Diagnostics.CodeAnalysis;
using System.Collections;

using Frame=Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using SerializationDataDistributor=Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization.SerializationDataDistributor;
using IDataPresentationDataItems=Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.IDataPresentationDataItems;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
  /// <summary>
  /// Implements the environment and its state interface on the same instance, so State returns this
  /// object. It is also the IChangeCommandTarget for the focus-change commands it records itself.
  /// </summary>
  public class DataPresentationEnvironment: IDataPresentationEnvironment, IDataPresentationEnvironmentState, IDisposable, IChangeCommandTarget
  {
    private   static readonly ILog s_Log = LogManager.GetLogger(typeof(DataPresentationEnvironment));
    /// <summary>
    /// Command id stamped on every focus-change command; MayExecute and Execute match on it to
    /// recognise their own commands.
    /// </summary>
    private const string UndoRedoCommandFocusChange = "DataPresentationEnvironment.ChangeActiveObject";

    /// <summary>
    /// Built in the constructor over Context; its StatusChanged event decides which injection is
    /// observed.
    /// </summary>
    private DataPresentationContextHelper m_ContextHelper;

    private event EventHandler<FrameNotification.EventArgs> m_Notify;
    private Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow.IDataPresentationViewPane m_MainViewPane;
    private Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow.IDataPresentationPropertyWindow m_PropertyWindow;
    private  Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow.IDataPresentationFrameControls m_DataPresentationFrameControls;
    private IDataPresentationCategory m_ActiveCategory;
    private IDataPresentationObject m_ActiveObject;
    
    public DataPresentationContextHelper ContextHelper { get { return m_ContextHelper; } }
    /// <summary>
    /// Created on first access with this environment as owner and reused afterwards;
    /// VisualizationData hands out the same instance.
    /// </summary>
    internal SerializationDataDistributor SerializationDataDistributor
    {
      get
      {
        if (m_SerializationDataDistributor == null)
        {
          m_SerializationDataDistributor = new SerializationDataDistributor(this);
        }
        return m_SerializationDataDistributor;
      }
    }
    private SerializationDataDistributor m_SerializationDataDistributor;
    
    private DataPresentationContext m_Context = new DataPresentationContext();
    /// <summary>
    /// True only while Execute replays a focus change, so the ActiveObject setter records no new
    /// command during the replay.
    /// </summary>
    private bool m_InUndoRedoing;
    private List<IDataPresentationObject> m_ObjectList;
    private DataPresentationCategoryList m_CategoryList;
    private Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.IDataPresentationDataItems m_DataPresentationDataItems;
    /// <summary>
    /// Holds one undo stack per category; the ActiveCategory setter selects the stack by the
    /// category's ObjectTypeID.
    /// </summary>
    private MultiUndoRedo m_UndoRedo = new MultiUndoRedo();
    private EnvironmentState m_EnvironmentState;
    private event EventHandler<EnvironmentStateEventArgs> m_EnvironmentStateChanged;
    private ThirdPartyExtensions m_ThirdPartyExtensions;

    /// <summary>
    /// Created empty on first access; after Dispose nulls the field, the next access starts a fresh
    /// empty list.
    /// </summary>
    internal List<IDataPresentationObject> ObjectList
    {
      get
      {
        if (m_ObjectList == null)
          m_ObjectList = new List<IDataPresentationObject>();      
        return m_ObjectList;
      }
    }

    /// <summary>
    /// The setter moves the DataDisposed subscription from the old injection to the new one, so at
    /// most one injection is observed; assigning the instance already held does nothing.
    /// </summary>
    private IInjection ObservedInjection
    {
      get { return m_ObservedInjection; }
      set
      {
        if (m_ObservedInjection != value)
        {
          if (m_ObservedInjection != null)
          {
            m_ObservedInjection.DataDisposed -= ObservedInjection_DataDisposed;
          }
          m_ObservedInjection = value;
          if (m_ObservedInjection != null)
          {
            m_ObservedInjection.DataDisposed += ObservedInjection_DataDisposed;
          }
        }
      }
    }

    public DataPresentationEnvironment(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow.IDataPresentationViewPane mainViewPane)
      : this(mainViewPane, null)
    {
    }
    /// <summary>
    /// A null mainViewPane throws, while a null item source is replaced by
    /// DummyDataPresentationDataItems, which the one-argument constructor always gets. m_Context is
    /// set by its field initializer before this body runs, so the helper can be built over Context
    /// here.
    /// </summary>
    public DataPresentationEnvironment(Frame.MainWindow.IDataPresentationViewPane mainViewPane,
                                       IDataPresentationDataItems dataPresentationDataItems)
    {
      if (mainViewPane == null)
      {
        throw new ArgumentNullException("mainViewPane");
      }
      if (dataPresentationDataItems == null)
      {
        dataPresentationDataItems = new DummyDataPresentationDataItems();
      }

      m_MainViewPane = mainViewPane;
      m_DataPresentationDataItems = dataPresentationDataItems;
      m_ContextHelper = new DataPresentationContextHelper(Context);

      ContextHelper.StatusChanged += ContextHelper_StatusChanged;
    }
    /// <summary>
    /// Registers an object once: calling again with an object already in the list returns without a
    /// second NewObjectLoaded notification.
    /// </summary>
    public
       virtual void Hello(IDataPresentationObject dataPresentationObject)
    {
      if(ObjectList.Contains(dataPresentationObject))
        return;
      ObjectList.Add(dataPresentationObject);
      FrameNotification notification = new FrameNotification(FrameNotification.NotificationType.NewObjectLoaded, dataPresentationObject);
      FrameNotification.EventArgs e = new FrameNotification.EventArgs(notification);
      OnNotify(e);
    }
    public virtual IDataPresentationContext Context 
    { 
      get 
      {
        return m_Context;
      }
    }

    /// <summary>
    /// Invokes Notify handlers synchronously in the caller's call; with no subscribers the
    /// notification is simply dropped.
    /// </summary>
    public virtual void OnNotify(FrameNotification.EventArgs e)
    {
      if (m_Notify == null)
      {
        return;
      }
      m_Notify(this, e);
    }
    public event EventHandler<FrameNotification.EventArgs> Notify
    {
      add
      {
        m_Notify += value;
      }
      remove
      {
        m_Notify -= value;
      }
    }
    public void SendNotification(FrameNotification notification)
    {
      OnNotify(new FrameNotification.EventArgs(notification));
    }
    /// <summary>
    /// The category list is loaded from configuration with this environment on the first read;
    /// later reads return the same list without reloading.
    /// </summary>
    public virtual IEnumerable<IDataPresentationCategory> Categories
    {
      get
      {
        if (m_CategoryList == null)
        {
          m_CategoryList = new DataPresentationCategoryList();
          m_CategoryList.LoadConfigFile(this);
        }
        return m_CategoryList;
      }
    }
    public virtual IDataPresentationCategory ActiveCategory
    {
      get
      {
        return m_ActiveCategory;
      }
      // Order matters: listeners see ActiveCategoryChanging first. Then the active object is
      // cleared, which records a focus change and raises its own notifications, and the old
      // category is deactivated before the undo stack is switched and the new category activated.
      set
      {
        if (m_ActiveCategory == value)
        {
          return;
        }
        OnNotify(new FrameNotification.EventArgs(new FrameNotification(FrameNotification.NotificationType.ActiveCategoryChanging, null, value)));

        // Remembered so the same object can be made active again after the switch.
        IDataPresentationObject dataPresentationObject = ActiveObject;
        ActiveObject = null;
        if (m_ActiveCategory != null)
          m_ActiveCategory.Deactivate();

        m_ActiveCategory = value;

        if (m_ActiveCategory != null)
        {
          // Undo/redo now targets the stack for this category's ObjectTypeID; with a null category
          // the previous stack stays selected.
          m_UndoRedo.ActivateStack(ActiveCategory.ObjectTypeID);
          m_ActiveCategory.Activate();
        }
        OnNotify(new FrameNotification.EventArgs(new FrameNotification(FrameNotification.NotificationType.ActiveCategoryChanged, null, m_ActiveCategory)));

        // Restores the remembered object only if no handler of ActiveCategoryChanged set another
        // active object and the object is visible. A hidden object, for example, stays inactive
        // after the switch.
        if (ActiveObject == null && dataPresentationObject != null && dataPresentationObject.HiddenState == HiddenState.Visible)
        {
          ActiveObject = dataPresentationObject;
          ActiveObject.Window.Focus();
        }
      }
    }

    public virtual ILinkSourceContainer ActiveLinkSourceContainer
    {
      get
      {
        return ActiveCategory as ILinkSourceContainer;
      }
    }
    public virtual IEnumerable<IDataPresentationObject> Objects
    {
      get
      {
        return ObjectList;
      }
    }
    public virtual IDataPresentationObject ActiveObject
    {
      get
      {
        return m_ActiveObject;
      }
      // Switching from A to B raises ActiveObjectChanging with A, then records a focus-change
      // command built from B and A unless replaying, then raises ActiveObjectChanged with null and
      // ActiveObjectChanged with B. Going from A to null stops after the null notification; going
      // from null to B raises only the B notification.
      set
      {
        if (m_ActiveObject == value)
        {
          return;
        }
        OnNotify(new FrameNotification.EventArgs(new FrameNotification(FrameNotification.NotificationType.ActiveObjectChanging, m_ActiveObject))); 
        // Skipped while Execute replays a focus change, so the replay does not push another
        // command onto the stack.
        if (!m_InUndoRedoing)
        {
          string desc = "Focus Change";
          var command = new ChangeCommand<IDataPresentationObject>(ChangeCommandType.PropertyChange, UndoRedoCommandFocusChange, UndoRedoCommandFocusChange, desc, desc,value, m_ActiveObject);
          UndoRedo.AddCommand(command, this);
        }

        if (m_ActiveObject != null)
        {
          m_ActiveObject = null;
          var notification = new FrameNotification(FrameNotification.NotificationType.ActiveObjectChanged, null);
          OnNotify(new FrameNotification.EventArgs(notification));
        }
        if(value != null)
        {
          m_ActiveObject = value;
          var notification = new FrameNotification(FrameNotification.NotificationType.ActiveObjectChanged, value);
          OnNotify(new FrameNotification.EventArgs(notification));
        }
      }
    }

    /// <summary>
    /// A null error returns before logging or notifying. Any other error is logged, critical ones
    /// are also passed to ChromeleonExceptionHandler, and all of them end in an Error notification
    /// naming the sender.
    /// </summary>
    public virtual void HandleError(IDataPresentationObject sender, Exception error, bool critical)
    {
      if (error == null)
      {
        return;
      }
      s_Log.Error($"exception occurred, critical={critical} ", error);
      if (critical)
      {
        Mivotor.Common.Controls.ChromeleonExceptionHandler.ReportError(error);
      }
      var notification = new FrameNotification(FrameNotification.NotificationType.Error, sender);
      // store the actual exception in the tag if needed
      notification.Tag = error;
      OnNotify(new FrameNotification.EventArgs(notification));
    }
    public virtual Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow.IDataPresentationViewPane MainViewPane
    {
      get
      {
        return m_MainViewPane;
      }
    }
    /// <summary>
    /// Never returns null: when nothing is set, or null was assigned, callers get the shared
    /// NoFrameControls placeholder.
    /// </summary>
    public virtual Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow.IDataPresentationFrameControls FrameControls
    {
      get
      {
        if (m_DataPresentationFrameControls == null)
        {
          return Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow.NoDataPresentationFrameControls.NoFrameControls;
        }
        return m_DataPresentationFrameControls;
      }
      set
      {
        m_DataPresentationFrameControls = value;
      }
    }

    /// <summary>
    /// Same placeholder rule as FrameControls: an unset property window yields NoPropertyWindow
    /// instead of null.
    /// </summary>
    public virtual Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow.IDataPresentationPropertyWindow PropertyWindow
    {
      get
      {
        if (m_PropertyWindow == null)
        {
          return Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow.NoDataPresentationPropertyWindow.NoPropertyWindow;
        }
        return m_PropertyWindow;
      }
      set
      {
        m_PropertyWindow = value;
      }
    }
    
    // CR 7882: Allow plug-ins to store their own data in the serialization data.
    public Frame.Serialization.IDataPresentationVisualizationData VisualizationData
    { 
      get 
      {
        return SerializationDataDistributor;
      }
    }
    public Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.IDataPresentationDataItems DataItems
    {
      get
      {
        return m_DataPresentationDataItems;
      }
    }
    public IMultiUndoRedo UndoRedo
    {
      get { return m_UndoRedo; }
    }
    /// <summary>
    /// Returns this instance through its state interface, so EnvironmentState read here and read
    /// through State are the same value.
    /// </summary>
    public virtual IDataPresentationEnvironmentState State
    {
      get { return (IDataPresentationEnvironmentState)this; }
    }

    // CR 37025: Allow third-party controls to be embedded in the data presentation and to store their own data in 
    // the serialization data.
    public IThirdPartyExtensions ThirdParty
    {
      get
      {
        if (m_ThirdPartyExtensions == null)
          m_ThirdPartyExtensions = new ThirdPartyExtensions(this);
        return m_ThirdPartyExtensions;
      }
    }

    /// <summary>
    /// Returns the current environment state.
    /// </summary>
    public virtual EnvironmentState EnvironmentState
    {
      get 
      {
        return m_EnvironmentState;
      }
      // Fires EnvironmentStateChanged only on a real change, passing the new state first and the
      // old state second.
      set
      {
        if (m_EnvironmentState == value)
        {
          return;
        }
        EnvironmentState oldState = m_EnvironmentState;
        m_EnvironmentState = value;
        if (m_EnvironmentStateChanged != null)
        {
          EnvironmentStateEventArgs args = new EnvironmentStateEventArgs(value, oldState);
          m_EnvironmentStateChanged(this, args);
        }
      }
    }

    /// <summary>
    /// Notifies clients that the state of the environment changed.
    /// </summary>
    public virtual event EventHandler<EnvironmentStateEventArgs> EnvironmentStateChanged
    {
      add
      {
        m_EnvironmentStateChanged += value;
      }
      remove
      {
        m_EnvironmentStateChanged -= value;
      }
    }   

    /// <summary>
    /// Only this environment's focus-change commands may run; any other command is reported as
    /// Hide.
    /// </summary>
    MayExecuteResult IChangeCommandTarget.MayExecute(IChangeCommand command)
    {
      if (command.CommandId == UndoRedoCommandFocusChange)
      {
        return MayExecuteResult.OK;
      }
      return MayExecuteResult.Hide;
    }
    /// <summary>
    /// Ignores foreign command ids and commands that are not
    /// ChangeCommand&lt;IDataPresentationObject&gt;. The flag is set around the focus call and
    /// cleared in finally, so an ActiveObject assignment made during Focus adds no undo entry, even
    /// if Focus throws.
    /// </summary>
    void IChangeCommandTarget.Execute(IChangeCommand command)
    {
      if (command.CommandId != UndoRedoCommandFocusChange)
      {
        return;
      }

      var tch = command as ChangeCommand<IDataPresentationObject>;
      if(tch == null)
      {
        return;
      }
      try
      {
        m_InUndoRedoing = true;

        // Focus moves only when a category is active and the command's object is non-null and
        // visible; a recorded null target does nothing.
        if (ActiveCategory != null && tch.Value != null && tch.Value.HiddenState == HiddenState.Visible)
        {
          tch.Value.Window.Focus();
        }
      }
      finally
      {
        m_InUndoRedoing = false;
      }
    }
    /// <summary>
    /// Provides no status, and the StatusChanged accessors discard handlers, so subscribers never
    /// receive status changes from this target.
    /// </summary>
    object IChangeCommandTarget.QueryStatus(string statusId, object parameter)
    {
      return null;
    }
    event EventHandler<StatusChangedEventArgs> IChangeCommandTarget.StatusChanged
    {
      add { }
      remove { }
    }

    /// <summary>
    /// Only the ContextSample status re-targets the observed injection to the helper's current
    /// sample; other status ids are ignored.
    /// </summary>
    private void ContextHelper_StatusChanged(object sender, StatusChangedEventArgs e)
    {
      if (e.StatusId == "ContextSample")
      {
        ObservedInjection = ContextHelper.CurrentSample;

      }
    }
    /// <summary>
    /// When the observed sample's data is disposed, the sample context is rebuilt from the helper's
    /// current sample, except on logoff or while the studio is closing.
    /// </summary>
    void ObservedInjection_DataDisposed(object sender, Mivotor.Chromeleon.Data.DisposeEventArgs e)
    {
      if (e.Reason != Chromeleon.Data.DisposeReason.Logoff &&
          State.EnvironmentState != EnvironmentState.StudioClosing)
      {
        Context.SampleContextData = new SampleContextData(ContextHelper.CurrentSample);
      }
    }
    /// <summary>
    /// Disposes only objects that implement IDisposable; all others are skipped.
    /// </summary>
    private static void DoDispose(object obj)
    {
      IDisposable disObj = obj as IDisposable;
      if (disObj != null)
      {
        disObj.Dispose();
      }
      return;
    }
    
    private IInjection m_ObservedInjection;


    #region IDisposable Members

    /// <summary>
    /// Cleanup runs only for an explicit Dispose; the finalizer passes false and does nothing.
    /// Fields are read directly instead of ObjectList and Categories, so disposing never creates a
    /// list or loads the category configuration.
    /// </summary>
    protected virtual void Dispose( bool disposing)
    {
      if (disposing)
      {
        m_UndoRedo.Dispose();
        
        if (m_ObjectList != null)
        {
          foreach (IDataPresentationObject dpo in m_ObjectList)
          {
            DoDispose(dpo);
          }
          m_ObjectList = null;
        }

        if (m_CategoryList != null)
        {
          foreach (IDataPresentationCategory category in m_CategoryList)
          {
            DoDispose(category);
          }
          m_CategoryList = null;
        }

        // Detaching from the helper and clearing ObservedInjection removes both subscriptions this
        // class added, so no further status or dispose events reach this instance through them.
        ContextHelper.StatusChanged -= ContextHelper_StatusChanged;

        Context.ChannelDataInformationOfCurrentInjection = null;
        Context.FractionCollectionInformationOfCurrentInjection = null;

        ObservedInjection = null;
      }
    }
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    ~DataPresentationEnvironment()
    {
      Dispose( false );
    }


    #endregion
  }
}
