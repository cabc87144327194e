using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
  /// <summary>
  /// Event arguments class with FrameInfo as a parameter.
  /// </summary>
  [CLSCompliant(false)]
  public class FrameInfoEventArgs : System.EventArgs
  {
    //Declare private member variable to keep track of FrameInfo
    private FrameInfo m_FrameInfo;
    /// <summary>
    /// Getter for the FrameInfo parameter
    /// </summary>
    public FrameInfo FrameInfo
    {
      get
      {
        return m_FrameInfo;
      }
    }

    /// <summary>
    /// Constructor to accept and store FrameInfo member variable
    /// </summary>
    /// <param name="frameInfo"></param>
    public FrameInfoEventArgs(FrameInfo frameInfo)
    {
      m_FrameInfo = frameInfo;
    }
  }

  /// <summary>
  /// This class provides access to a DataPresentationRibbonForm representing a Result View 
  /// (Data Presentation frame) and to its underlying item.
  /// The underlying DataPresentationRibbonForm can be accessed using the property "Frame". 
  /// The FrameInfo object is removed from the FrameManager when its frame is closed.
  /// </summary>
  [CLSCompliant(false)]
  public class FrameInfo
  {
    //reference to the underlying frame
    private DataPresentationRibbonForm m_Frame;
    private Mivotor.Chromeleon.Data.IDataItem m_DataItem;


    /// <summary>
    /// Event handler for the WindowClosed event, which is invoked when the associated WIndow of ResultView is closed.
    /// </summary>
    private event EventHandler<FrameInfoEventArgs> m_WindowClosed;

    #region Construction

    /// <summary>
    /// Constructor takes the frame and its data item as parameters and sets its member variables accordingly.
    /// </summary>
    /// <param name="frame"></param>
    /// <param name="dataItem"></param>
    internal FrameInfo(DataPresentationRibbonForm frame, Mivotor.Chromeleon.Data.IDataItem dataItem)
    {
      // Both arguments are required; every member below dereferences the frame or returns the item
      // without further checks.
      if (frame == null)
      {
        throw new ArgumentNullException("frame");
      }
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }
      m_Frame = frame;
      m_DataItem = dataItem;

      // Subscribe to the form's closed event, as we need to notify FrameManager
      //that the Frame has been closed and that the FrameInfo object should be removed from its FrameInfo cache.
      if (m_Frame != null)
      {
        // The handler is never detached here; the closed form's event is what removes this object
        // from the FrameManager cache, so the subscription must stay for the life of the frame.
        m_Frame.FormClosed += new FormClosedEventHandler(this.Frame_FormClosed);
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Handler for Frame_FormClosed event. Removes itself from the FrameInfo cache in the FrameManager.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Frame_FormClosed(object sender, FormClosedEventArgs e)
    {
      //Remove FrameInfo object from the Cache
      FrameManager.RemoveFrameInfo(this);
      // Removal from the cache happens before subscribers run, so a WindowClosed handler that
      // queries FrameManager no longer finds this FrameInfo.
      if (m_WindowClosed != null)
      {
        //Invoke the windowClosed event
        m_WindowClosed(this, new FrameInfoEventArgs(this));
      }
    }

    #endregion

    #region Internal Members
    /// <summary>
    /// The Data Presentation form.
    /// </summary>
    internal DataPresentationRibbonForm Frame
    {
      get
      {
        return m_Frame;
      }
    }

	#endregion

    #region Public Members
    /// <summary>
    /// Forwards straight to the frame, so the handler lives on the form, not on this object.
    /// </summary>
    public Transactions.ISaveItemHandler SaveItemHandler
    {
      get
      {
        return m_Frame.SaveItemHandler;
      }
      set
      {
        m_Frame.SaveItemHandler = value;
      }
    }

    ///Environment
    public IDataPresentationEnvironment Environment
    {
      get
      {
        return m_Frame.Environment;
      }
    }

    /// <summary>
    /// Create a local Transaction Context for this dataItem that is open in this Frame.
    /// and dispose the old Transaction Context.
    /// </summary>
    /// <param name="dataItem"></param>
    public void CreateLocalTransactionContextForDataItem(Mivotor.Chromeleon.Data.IDataItem dataItem)
    {
      m_Frame.CreateLocalTransactionContextForDataItem(dataItem);
    }
    /// <summary>
    /// Get the data item. 
    /// </summary>
    public Mivotor.Chromeleon.Data.IDataItem DataItem
    {
      get
      {
        return m_DataItem;
      }
    }

    /// <summary>
    /// Is the passed data item part of the transaction context and modified which means if the modifications would be saved the data item would be saved.
    /// </summary>
    /// <param name="dataItem"></param>
    /// <returns></returns>
    public Boolean IsDataItemModified(Mivotor.Chromeleon.Data.IDataItem dataItem)
    {
      // Only reports modification as tracked by this frame's environment; an item open in another
      // frame answers from that frame's context instead.
      return m_Frame.Environment.DataItems.IsModified(dataItem);
    }

    /// <summary>
    /// This internal API is used to set the OtherContextData with the fragment from the URI during activation.
    /// </summary>
    /// <param name="otherData"></param>
    public void SetOtherData(ContextData.OtherContextData otherData)
    {
      // A null value is ignored rather than clearing existing other-context data.
      if (otherData == null)
      {
        return;
      }

      if (this.Frame == null)
      {
        return;
      }

      this.Frame.ContextHelper.SetOtherData(otherData);
    }

    /// <summary>
    /// Selects the specified active category
    /// </summary>
    /// <param name="categoryId"></param>
    public void SelectActiveCategory(String categoryId)
    {
      if (String.IsNullOrEmpty(categoryId))
      {
        return;
      }

      if (this.Frame == null)
      {
        return;
      }

      IDataPresentationEnvironment env = this.Frame.Environment;

      // Only the first category whose ObjectTypeID matches is activated; an unknown id leaves the
      // active category unchanged.
      foreach (IDataPresentationCategory category in env.Categories)
      {
        if (category.ObjectTypeID == categoryId)
        {
          env.ActiveCategory = category;
          break;
        }
      }
    }

    /// <summary>
    /// Shows the pane with given ID in the active category. 
    /// </summary>
    /// <param name="objectId"></param>
    public void SelectActiveObject(String objectId)
    {
      if (String.IsNullOrEmpty(objectId))
      {
        return;
      }

      if (this.Frame == null)
      {
        return;
      }

      // Unregistered ids are dropped before any pane is shown, so a mistyped id has no visible
      // effect.
      if (DataPresentationObjectFactory.IsObjectRegistered(objectId) == false)
      {
        return;
      }

      IDataPresentationEnvironment env = this.Frame.Environment;

      if (env.ActiveCategory == null)
      {
        return;
      }

      // The pane is shown first so its object exists in env.Objects before the loop looks for it
      // to make it active.
      env.ActiveCategory.ShowPane(objectId, false);

      foreach (IDataPresentationObject dataPresentationObject in env.Objects)
      {
        if (dataPresentationObject.ObjectTypeID == objectId)
        {
          env.ActiveObject = dataPresentationObject;
          break;
        }
      }
    }

    /// <summary>
    /// Activate this ResultView Frame, i.e show it and activate, if it is not 
    /// already so, and bring it to the top of the z-orders so that it is visible.
    /// </summary>
    public void ActivateFrame()
    {
      if (this.Frame == null)
      {
        return;
      }
      this.Frame.Show();
      // A minimized form would stay minimized after Activate, so it is restored before activation
      // and z-order change.
      if (this.Frame.WindowState == FormWindowState.Minimized)
      {
        this.Frame.WindowState = FormWindowState.Normal;
      }
      this.Frame.Activate();
      this.Frame.BringToFront();
    }

    /// <summary>
    /// Gets the Window associated with this Frame.
    /// Note that this is a Form, even though it is called a Frame.
    /// </summary>
    public Form Window
    {
      get
      {
        return this.Frame;
      }
    }

    /// <summary>
    /// This method can be used to activate any object in the ResultView.
    /// </summary>
    /// <param name="objectId"></param>
    public void ShowPane(String objectId)
    {
      // Unlike SelectActiveObject, the id is not checked against the factory, and nothing is shown
      // unless an object is already active.
      IDataPresentationEnvironment env = this.Frame.Environment;

      if (env.ActiveCategory == null)
      {
        return;
      }

      if (env.ActiveObject == null)
      {
        return;
      }

      env.ActiveCategory.ShowPane(objectId, false);
    }

    /// <summary>
    /// Closes this ResultView Frame.
    /// </summary>
    /// <param name="reason"></param>
    public Boolean Close(CloseReason reason)
    {
      if (this.Frame == null)
      {
        return true;
      }
      // Closing can be cancelled by the form; success is judged by whether FormClosed removed this
      // object from the FrameManager cache.
      this.Frame.Close(reason);
      return !FrameManager.ContainsFrameInfo(this);
    }

    /// <summary>
    /// Event handler for the WindowClosed event, which is invoked when the associated WIndow of ResultView is closed.
    /// </summary>
    public event EventHandler<FrameInfoEventArgs> WindowClosed
    {
      add
      {
        m_WindowClosed += value;
      }
      remove
      {
        m_WindowClosed -= value;
      }
    }


    public void UpdateSortGroupInfo(Navigator.SortGroupInfo sortGroupInfo)
    {
      // Stored as other-context data under the key "SortGroupInfo", unlike the overload below
      // which sets a dedicated property.
      Frame.ContextHelper.SetOtherData("SortGroupInfo", sortGroupInfo);
    }

    public void UpdateSortGroupInfo(Navigator.InjectionNavigationGroup groupedAndSortedInjections)
    {
      Frame.ContextHelper.CurrentInjectionNavigationGroup = groupedAndSortedInjections;
    }
    #endregion
  }
}
