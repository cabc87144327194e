using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using System;
using System.Linq;
using System.Transactions;
using System.Xml;
using ContextDataEventArgs = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData.OtherContextData.EventArgs;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization {
  /// <summary>
  /// Tracks one layout at a time (RecentLayoutDataItem) and keeps event handlers attached only to
  /// that layout; the m_In* flags suppress re-entrant handling while this class itself writes,
  /// undoes or falls back.
  /// </summary>
  internal class VisualizationDataCacheManager : IDisposable, IChangeCommandTarget {

    #region Constants

    const string CommandId_SwitchDataPresentationLayout = "VisualizationDataCacheManager.SwitchDataPresentationLayout";
    internal const string DataPresentationLayoutModifiedGlobalEventId = "DataPresentationLayoutModifiedGlobalEventId";

    #endregion

    #region Fields
    static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger( typeof( VisualizationDataCacheManager ) );
    IDataPresentationEnvironment m_Environment;
    DataPresentationContextHelper m_ContextHelper;
    IDataPresentationLayout m_RecentLayoutDataItem;
    Guid m_TransactionNumberBeforeReload;
    bool m_InSerializingVisualization;
    bool m_InUndoRedo;
    bool m_InFallback;
    bool m_CurrentDataPresentationLayoutWasModifiedExternally;

    #endregion

    #region Properties

    /// <summary>
    /// Reading this property detaches and forgets a layout that has since been deleted, so callers
    /// see null instead of a deleted item.
    /// </summary>
    IDataPresentationLayout RecentLayoutDataItem {
      get {
        //if the old layout item has been deleted, drop it:
        if( m_RecentLayoutDataItem != null && m_RecentLayoutDataItem.Deleted ) {
          DisconnectFromEvents( m_RecentLayoutDataItem );
          m_RecentLayoutDataItem = null;
        }

        return m_RecentLayoutDataItem;
      }
      set {
        // Assigning the same layout again is a no-op, so handlers are never subscribed twice.
        if( m_RecentLayoutDataItem == value ) {
          return;
        }

        if( m_RecentLayoutDataItem != null ) {
          DisconnectFromEvents( m_RecentLayoutDataItem );
        }

        m_RecentLayoutDataItem = value;

        if( m_RecentLayoutDataItem != null ) {
          ConnectToEvents( m_RecentLayoutDataItem );
        }
      }
    }

    #endregion

    #region Constructors / Destructors

    public VisualizationDataCacheManager( IDataPresentationEnvironment environment ) {
      if( environment == null ) {
        throw new ArgumentNullException( "environment" );
      }

      m_Environment = environment;
      m_ContextHelper = new DataPresentationContextHelper( m_Environment.Context );
      m_ContextHelper.DataPresentationLayoutChanged += new EventHandler<ContextDataEventArgs>( Context_DataPresentationLayoutChanged );
      m_Environment.Notify += new EventHandler<FrameNotification.EventArgs>( Environment_Notify );
      m_Environment.VisualizationData.VisualizationModifiedChanged += new EventHandler( VisualizationData_VisualizationModifiedChanged );
    }

    #endregion

    #region Private methods
    static bool IsNameInList( string name, IDataPresentationLayoutList list ) {
      if( list == null ) {
        return false;
      }

      foreach( IDataPresentationLayout layout in list ) {
        if( String.Compare( name, layout.Name, true ) == 0 ) {
          return true;
        }
      }

      return false;
    }

    static string MakeNewName( string nameFirst, string nameFormatFurther, IDataPresentationLayoutList list ) {
      string nextName = nameFirst;
      string oldName;
      int i = 1;
      // Matching is case-insensitive, so "default" in the list also blocks "Default". Example:
      // with "Default" and "Default_1" taken, the loop yields "Default_2".
      while( IsNameInList( nextName, list ) ) {
        oldName = nextName;
        nextName = string.Format( nameFormatFurther, i );
        i++;

        // If the format has no placeholder, every pass yields the same name; appending "{0}" makes
        // the next pass differ.
        if( nextName == oldName ) {
          //make sure that an endless loop is avoided if for some reason i do not increment. This should never happen!
          nameFormatFurther += "{0}";
        }
      }

      return nextName;
    }

    /// <summary>
    /// Saves the current visualization (see <see cref="IVisualizationData.SaveVisualization"/>) into the recent data presentation layout.
    /// </summary>
    void SaveVisualization() {
      if( m_Environment == null ) {
        throw new ArgumentNullException( "environment" );
      }

      if( RecentLayoutDataItem == null ) {
        throw new ArgumentNullException( "layoutDataItem" );
      }

      var asWriter = new CmDataWriter();
      m_Environment.VisualizationData.SaveVisualization( asWriter.Target );
      // Clearing the flag here means the VisualizationModifiedChanged handler does not react to
      // this save.
      m_Environment.VisualizationData.VisualizationModified = false; //:KLUDGE: do NOT force serialization, this will be done when the layout data item is saved later!
      try {
        // Setting XmlData raises PropertyChanged on the layout; the flag makes
        // Layout_PropertyChanged ignore it so it does not reload what was just written.
        m_InSerializingVisualization = true; //block event layout_PropertyChanged (not done automatically by event system)
        RecentLayoutDataItem.XmlData = asWriter.XmlDocument;
      }
      finally {
        m_InSerializingVisualization = false;
      }
    }

    /// <summary>
    /// Loads the visualization stored inside <paramref name="layoutDataItem"/> and notifies all visualization components inside
    /// <see cref="IVisualizationData.LoadVisualization"/>.
    /// </summary>
    /// <param name="environment">The environment where <see cref="IVisualizationData.LoadVisualization"/> is called.</param>
    /// <param name="layoutDataItem">The layout that contains the visualization.</param>
    static void LoadVisualization( IDataPresentationEnvironment environment, IDataPresentationLayout layoutDataItem ) {
      if( environment == null ) {
        throw new ArgumentNullException( "environment" );
      }

      if( environment == null ) {
        throw new ArgumentNullException( "layoutDataItem" );
      }

      // Stored XML goes through ConvertToCm7Data before reading, so layouts kept in another stored
      // form can still be loaded.
      XmlDocument xmlDoc = SerializationDataDistributor.ConvertToCm7Data( layoutDataItem.XmlData );
      var asreader = new CmDataReader( xmlDoc );
      environment.VisualizationData.LoadVisualization( asreader.Source );
    }

    /// <summary>
    /// Saves the current visualization data contained in <see cref="IVisualizationData.SaveVisualization"/>
    /// into the current data presentation layout.
    /// </summary>
    void SavePreviousLayout() {
      // Nothing is written unless the visualization is marked modified, and nothing is written for
      // a read-only sequence.
      if( !m_Environment.VisualizationData.VisualizationModified ) {
        return;
      }

      ISequence sequence = m_ContextHelper.CurrentSequence;
      if( sequence != null && m_Environment.IsReadOnly( sequence ) ) {
        return;
      }

      //if RecentLayoutDataItem is null this means that a sequence or an injection query has been opened,
      //but the user did not anything wrt data presentation.
      //In this case we put in whatever the visualization currently has to offer.
      if( RecentLayoutDataItem == null ) {
        SaveVisualizationAsNewLayout();
      }
      else {
        SaveVisualization();
      }

      m_Environment.VisualizationData.VisualizationModified = false;
    }
    /// <summary>
    /// Creates a "Default" layout (or "Default_N" if taken) under the current sequence, else the
    /// current injection query, and makes it the recent layout. Returns null and changes nothing
    /// when neither is open.
    /// </summary>
    IDataPresentationLayout SaveVisualizationAsNewLayout() {
      var sequence = m_ContextHelper.CurrentSequence;
      var query = m_ContextHelper.CurrentInjectionQuery;
      IParentItem parent = null;
      string name;
      if( sequence != null ) {
        parent = sequence;
        name = MakeNewName( "Default", "Default_{0}", sequence.DataPresentationLayouts );
      }
      else if( query != null ) {
        parent = query;
        name = MakeNewName( "Default", "Default_{0}", query.DataPresentationLayouts );
      }
      else {
        return null;
      }

      var asWriter = new CmDataWriter();
      m_Environment.VisualizationData.SaveVisualization( asWriter.Target );
      string xml = asWriter.XmlDocument.OuterXml;

      IDataPresentationLayout dataPresentationLayout = new DataPresentationLayout( name, xml, parent );
      RecentLayoutDataItem = dataPresentationLayout;

      //now the recent layout points to a proper data presentation layout object.
      return dataPresentationLayout;
    }

    /// <summary>
    /// Find the currently loaded data presentation layout and load it into
    /// the visualization components
    /// </summary>
    void LoadCurrentLayout() {
      // During studio shutdown nothing is loaded.
      if( StudioClosing() ) {
        return;
      }

      //Refresh RecentLayoutDataItem
      RecentLayoutDataItem = m_ContextHelper.CurrentDataPresentationLayout; //could be null

      if( RecentLayoutDataItem == null ) {
        return;
      }

      LoadVisualization( m_Environment, RecentLayoutDataItem );

      // A layout that has a transaction but is not among this environment's modified items was
      // changed in another frame; the flag lets the next Committed event reload it.
      if( WasCurrentDataPresentationLayoutModifiedExternally() ) {
        m_CurrentDataPresentationLayoutWasModifiedExternally = true;
      }
    }

    void ConnectToEvents( IDataPresentationLayout layout ) {
      if( layout == null ) {
        return;
      }

      layout.DataDisposing += new EventHandler<DisposeEventArgs>( Layout_DataDisposing );
      layout.DataDisposed += new EventHandler<DisposeEventArgs>( Layout_DataDisposed );
      layout.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler( Layout_PropertyChanged );
      layout.Committed += new EventHandler<Mivotor.Chromeleon.Data.DataItemCommittedEventArgs>( Layout_Committed );
    }

    void DisconnectFromEvents( IDataPresentationLayout layout ) {
      if( layout == null ) {
        return;
      }

      // Each removal builds a new delegate from the same method and target, which removes the
      // handler added in ConnectToEvents.
      layout.DataDisposing -= new EventHandler<DisposeEventArgs>( Layout_DataDisposing );
      layout.DataDisposed -= new EventHandler<DisposeEventArgs>( Layout_DataDisposed );
      layout.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler( Layout_PropertyChanged );
      layout.Committed -= new EventHandler<Mivotor.Chromeleon.Data.DataItemCommittedEventArgs>( Layout_Committed );
    }

    /// <summary>
    /// Returns true if the CMS is closing.
    /// </summary>
    bool StudioClosing() {
      if( m_Environment != null ) {
        if( m_Environment.State.EnvironmentState == EnvironmentState.StudioClosing ) {
          return true;
        }
      }
      else {
        return true;
      }

      return false;
    }

    void AddSwitchToUndoStack( IDataPresentationLayout oldItem, IDataPresentationLayout newItem ) {
      // A switch from or to no layout is not recorded. The command stores URLs rather than objects
      // so undo can look the layout up again through ItemCache.
      if( oldItem != null && newItem != null ) {
        var originalLayoutUrl = oldItem.Url;
        var newLayoutUrl = newItem.Url;
        var command = new ChangeCommand<Uri>( ChangeCommandType.Execute, CommandId_SwitchDataPresentationLayout, CommandId_SwitchDataPresentationLayout,
          newItem.Name, oldItem.Name, newLayoutUrl, originalLayoutUrl );
        m_Environment.UndoRedo.AddCommand( command, this );
      }
    }

    void SendStudioNotificationExternalDataPresentationLayoutModified() {
      if( RecentLayoutDataItem == null ) {
        return;
      }

      // Only layouts that do not belong to this frame's current sequence or query are reported to
      // the other open frames.
      if( RecentLayoutDataItem.Parent == m_ContextHelper.CurrentSequence ||
          RecentLayoutDataItem.Parent == m_ContextHelper.CurrentInjectionQuery ) {
        return;
      }

      foreach( var frame in FrameManager.OpenFrames ) {
        // The sending frame is skipped so it does not notify itself.
        if( frame.Frame != m_Environment.FrameControls ) {
          frame.Environment.SendNotification( new FrameNotification( FrameNotification.NotificationType.ExternalDataPresentationLayoutModified ) );
        }
      }
    }

    #endregion

    #region Event handlers

    void Context_DataPresentationLayoutChanged( object sender, ContextDataEventArgs e ) {
      if( m_ContextHelper.CurrentDataPresentationLayout == RecentLayoutDataItem ) {
        return;
      }

      // Captured before LoadCurrentLayout replaces RecentLayoutDataItem, so the undo entry knows
      // what was switched away from.
      var oldLayoutDataItem = RecentLayoutDataItem;

      // During a fallback the previous layout has been deleted or failed to load, so it is not
      // saved.
      if( !m_InFallback ) {
        SavePreviousLayout(); //Saves the current visualization state in the previous layout. Only saved if modified.
      }
      LoadCurrentLayout();

      // Switches caused by undo/redo are not pushed again, or undo would record itself.
      if( !m_InUndoRedo ) {
        AddSwitchToUndoStack( oldLayoutDataItem, RecentLayoutDataItem );
      }
    }

    void Environment_Notify( object sender, FrameNotification.EventArgs e ) {
      // The Tag is compared with the recent layout, so only a save of that layout flushes the
      // unsaved visualization into it first.
      if( e.Notification.Type == FrameNotification.NotificationType.SavingItem ||
          e.Notification.Type == FrameNotification.NotificationType.SavingItemAs ) {
        var item = e.Notification.Tag as IDataItem;
        if( item != null ) {
          if( item == RecentLayoutDataItem ) {
            // break circular saving loop, because
            // the current online data presentation is saved.
            SavePreviousLayout();
          }
        }
      }
      else if( e.Notification.Type == FrameNotification.NotificationType.SequenceReadOnlyStatusChanged ) {
        // force visualization as non-modified, so the user can change the data presentation
        m_Environment.VisualizationData.VisualizationModified = false;
      }
      else if( e.Notification.Type == FrameNotification.NotificationType.ExternalDataPresentationLayoutModified ) {
        if( WasCurrentDataPresentationLayoutModifiedExternally() ) {
          m_CurrentDataPresentationLayoutWasModifiedExternally = true;
        }
      }
    }

    /// <summary>
    /// A property of a data presentation layout was changed, probably through dragging/resizing a control in design mode.
    /// </summary>
    /// <remarks>
    /// <para>This is a workaround because the DataPresentationLayoutChanged event is not fired in this case
    /// although the ICSM needs to get notified about this change.</para>
    /// <para>
    /// Notifications are blocked when the visualization gets saved, because we would otherwise get an infinite loop.
    /// </para>
    /// </remarks>
    void Layout_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e ) {
      // Property changes raised by this class's own writes are ignored, and so are those with an
      // empty property name.
      if( !m_InSerializingVisualization && e.PropertyName != "" ) {
        // reject events that arise from recent layout objects that are not the CurrentDataPresentationLayout
        // Example: when the Undo command of a sequence is invoked, the ICSM automatically displays the
        // data presentation differences in all sequences. this notification must be rejected.
        bool ok = true;
        // A change is rejected when the recent layout belongs to a different sequence or query
        // than the one shown, so another item's undo does not reload this view.
        if( m_RecentLayoutDataItem != null ) {
          //also handles the case where we are showing the data presentation layout of a sequence
          //and a PropertyChanged event occurs for an IQ.
          if( m_ContextHelper.CurrentSequence != null &&
              m_RecentLayoutDataItem.Parent != m_ContextHelper.CurrentSequence ) {
            ok = false;
          }
          //also handles the case where we are showing the data presentation layout of an IQ
          //and a PropertyChanged event occurs for a sequence.
          else if( m_ContextHelper.CurrentInjectionQuery != null &&
                   m_RecentLayoutDataItem.Parent != m_ContextHelper.CurrentInjectionQuery ) {
            ok = false;
          }
        }

        if( ok ) {
          LoadCurrentLayout();
        }
      }
    }

    /// <summary>
    /// Can be called before a transaction is executed.
    /// </summary>
    void Layout_DataDisposing( object sender, System.EventArgs e ) {
      if( StudioClosing() ) {
        return;
      }

      // Records the last update id before the data is reverted; Layout_DataDisposed compares
      // against it to tell this class's own undo/redo apart.
      if( m_RecentLayoutDataItem.LastUpdateLogEntry != null ) {
        m_TransactionNumberBeforeReload = m_RecentLayoutDataItem.LastUpdateLogEntry.Id;
      }
    }

    /// <summary>
    /// Called when a transaction is rolled back and the data is reverted.
    /// </summary>
    /// <remarks>
    /// An undo (which is implemented to revert the transaction) might fail due to deadlock
    /// and making an UI exception of it is not nice.
    /// </remarks>
    void Layout_DataDisposed( object sender, DisposeEventArgs e ) {
      if( StudioClosing() ) {
        return;
      }

      // A repealed modification needs no reload.
      if( e.Reason == DisposeReason.ModificationRepealed ) {
        return;
      }

      if( m_RecentLayoutDataItem.Deleted ) {
        // the current data presentation layout can be deleted, if a sequence 
        // of the data vault is closed, which is shared with another sequence.
        try {
          m_InFallback = true;
          // Clearing the current layout raises Context_DataPresentationLayoutChanged; m_InFallback
          // keeps that handler from saving into the deleted layout.
          m_ContextHelper.CurrentDataPresentationLayout = null;
        }
        finally {
          m_InFallback = false;
        }
      }
      else {
        bool dosomething = true;
        try {
          // A default reason with an unchanged update id means the revert came from the undo/redo
          // loop, so nothing is reloaded.
          if( e.Reason == default( DisposeReason ) &&
              m_RecentLayoutDataItem.LastUpdateLogEntry.Id == m_TransactionNumberBeforeReload ) {
            // we are currently in tha Undo/Redo loop --> do nothing
            dosomething = false;
          }

          if( dosomething ) {
            LoadCurrentLayout();
          }
        }
        catch( Exception exc ) {
          s_Log.Error( string.Empty, exc );
          try {
            m_InFallback = true;
            m_ContextHelper.CurrentDataPresentationLayout = null;
          }
          finally {
            m_InFallback = false;
          }
        }

        // After a reload from stored data, "DataProcessing" undo entries no longer match the shown
        // layout, so that stack is emptied.
        if( dosomething ) {
          //Clear the "DataProcessing" undo stack, because the data presentation view should only do undo/redo operations.
          var undoRedo = m_Environment.UndoRedo.FindStack( "DataProcessing" );
          if( undoRedo != null ) {
            undoRedo.Clear();
          }
        }
      }
    }

    void Layout_Committed( object sender, DataItemCommittedEventArgs e ) {
      // Reloads only once per external change; the flag is cleared after the reload and after the
      // other frames are notified.
      if( m_CurrentDataPresentationLayoutWasModifiedExternally ) {
        // another user has modified this data presentation layout --> load the changes
        // \remark The code LoadCurrentLayout is also needed in Layout_PropertyChanged, because when this method is
        // called, the layout has already been modified internally by the ICSM in SendStudioNotificationExternalDataPresentationLayoutModified
        LoadCurrentLayout();
        SendStudioNotificationExternalDataPresentationLayoutModified();
        m_CurrentDataPresentationLayoutWasModifiedExternally = false;
      }
    }

    /// <summary>
    /// Marks the recent data presentation layout as changed when
    /// a modification of the visualization occured.
    /// </summary>
    void VisualizationData_VisualizationModifiedChanged( object sender, System.EventArgs e ) {
      if( !m_Environment.VisualizationData.VisualizationModified ) {
        return;
      }

      ISequence sequence = m_ContextHelper.CurrentSequence;
      if( sequence != null && m_Environment.IsReadOnly( sequence ) ) {
        return;
      }

      // The first modification with no layout creates one, so edits made before any layout exists
      // are kept.
      if( RecentLayoutDataItem == null ) {
        SaveVisualizationAsNewLayout();
        return;
      }

      try {
        // ForceChanged marks the layout dirty without saving; the flag keeps the resulting
        // PropertyChanged from triggering a reload.
        m_InSerializingVisualization = true; //block event layout_PropertyChanged
        RecentLayoutDataItem.ForceChanged();
        SendStudioNotificationExternalDataPresentationLayoutModified();
      }
      finally {
        m_InSerializingVisualization = false;
      }
    }

    bool WasCurrentDataPresentationLayoutModifiedExternally() {
      if( RecentLayoutDataItem != null &&
          RecentLayoutDataItem.Transaction != null &&
          !m_Environment.DataItems.AllModifiedDataItems.Contains( RecentLayoutDataItem ) ) {
        return true;
      }

      return false;
    }

    #endregion

    #region IDisposable impl.

    /// <summary>
    /// Unsubscribes everything the constructor attached; setting RecentLayoutDataItem to null also
    /// detaches the layout's handlers.
    /// </summary>
    public void Dispose() {
      m_ContextHelper.DataPresentationLayoutChanged -= new EventHandler<ContextDataEventArgs>( Context_DataPresentationLayoutChanged );
      m_Environment.Notify -= new EventHandler<FrameNotification.EventArgs>( Environment_Notify );
      m_Environment.VisualizationData.VisualizationModifiedChanged -= new EventHandler( VisualizationData_VisualizationModifiedChanged );
      RecentLayoutDataItem = null;
    }

    #endregion

    #region IChangeCommandTarget impl.

    /// <summary>
    /// Switch commands are always allowed so undo can restore a layout after the context moved
    /// elsewhere; other commands are left to other targets.
    /// </summary>
    MayExecuteResult IChangeCommandTarget.MayExecute( IChangeCommand command ) {
      //The cache manager should not forbid doing undo/redo operations on the data presentation view.
      //To the contrary, if for example an undo operation is performed on a data item list such as the list
      //of instrument control rules, the ICSM will switch to the context of the data item list (Instruments tab in navigation pane).
      //By returning MayExecuteResult.OK here, users can still switch to the data presentation view afterwards, and
      //the cache manager will undo the DataPresentationLayoutChanged event.
      return command.CommandId == CommandId_SwitchDataPresentationLayout ? MayExecuteResult.OK : MayExecuteResult.Hide;
    }

    void IChangeCommandTarget.Execute( IChangeCommand command ) {
      if( command.CommandId != CommandId_SwitchDataPresentationLayout ) {
        return;
      }

      var changeCommand = command as ChangeCommand<Uri>;
      if( changeCommand == null ) {
        return;
      }

      try {
        // m_InUndoRedo stops the resulting layout-changed event from adding a new undo entry. A
        // layout no longer in ItemCache is skipped silently.
        m_InUndoRedo = true;
        if( ItemCache.Exists( changeCommand.Value ) ) {
          var layout = ItemCache.GetItem( changeCommand.Value ) as IDataPresentationLayout;
          m_ContextHelper.CurrentDataPresentationLayout = layout; //this will trigger an event to reload the visualization and the data processing caches
        }
      }
      finally {
        m_InUndoRedo = false;
      }
    }

    object IChangeCommandTarget.QueryStatus( string statusId, object parameter ) {
      return null;
    }

    /// <summary>
    /// Status never changes, so subscriptions are accepted and dropped.
    /// </summary>
    event EventHandler<StatusChangedEventArgs> IChangeCommandTarget.StatusChanged {
      add { }
      remove { }
    }

    #endregion
  }
}
