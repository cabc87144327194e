using System;
using System.Collections.Generic;
using Brimerel.TriPlusII.Interfaces;
using Brimerel.TriPlusII.Definitions;

namespace Brimerel.TriPlusII.Utilities
{
  /// <summary>
  /// The class provide the event facility for publishing and subscribing. 
  /// </summary>
  public class EventManager : IEventManager
  {
    #region Data Member
    //Since name could have only one subscriber, we store one delegate for each.
    private Dictionary<string, Delegate> m_EventTable;
    #endregion
    #region Constructor
    /// <summary>
    /// Constructor of EventManager
    /// </summary>
    public EventManager()
    {
      m_EventTable = new Dictionary<string, Delegate>();
    }
    #endregion
    #region Methods
    /// <summary>
    /// Subscribe the subscriber to the publisher.
    /// </summary>
    /// <param name="type">The type of event</param>
    /// <param name="name">The name of event</param>
    /// <param name="eh">The method delegate to handle the event.</param>
    public void Subscribe(eEventType type, string name, DataEventHandler eh)
    {
      //Multicast Delegate
      string key = this.GetKey(type, name);
      bool isExist = this.IsExist(key);
      if (!isExist) //Add new item
      {
        m_EventTable.Add(key, null);
      }

      // Delegate.Combine treats the null stored for a new key as empty, so the first handler
      // becomes the whole entry and later ones append to the multicast list in order.
      m_EventTable[key] = (DataEventHandler)Delegate.Combine((DataEventHandler)m_EventTable[key], eh);
    }

    /// <summary>
    /// Un-subscribe the subscriber from the publisher.
    /// </summary>
    /// <param name="type">The type of event</param>
    /// <param name="name">The name of event</param>
    /// <param name="eh">The method delegate to handle the event.</param>
    public void Unsubscribe(eEventType type, string name, DataEventHandler eh)
    {
      string key = this.GetKey(type, name);
      bool isExist = this.IsExist(key);
      if (isExist)
      {
        // Removing the last handler leaves the key mapped to null rather than deleting it;
        // HandleEvents then returns early for that key.
        m_EventTable[key] = (DataEventHandler)Delegate.Remove((DataEventHandler)m_EventTable[key], eh);
      }
    }

    /// <summary>
    /// Publish the event.
    /// </summary>
    /// <param name="sender">The name of event owner</param>
    /// <param name="type">The type of event</param>
    /// <param name="name">The name of event</param>
    /// <param name="data">The data need to be passed to subscriber</param>
    public void PublishEvent(object sender, eEventType type, string name, object data)
    {
      //First call subscribers with same name
      string key = this.GetKey(type, name);
      bool isExist = this.IsExist(key);
      if (isExist)
      {
        // Handlers registered for the exact name run first, then those registered with an empty
        // name; a handler registered under both is called twice.
        HandleEvents((DataEventHandler)m_EventTable[key], sender, type, name, data);
      }

      //Then call subscribers with empty name (All subscribers)
      if (name != String.Empty)
      {
        key = this.GetKey(type, String.Empty);
        isExist = this.IsExist(key);
        if (isExist)
        {
          HandleEvents((DataEventHandler)m_EventTable[key], sender, type, name, data);
        }
      }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Handle all events(Call all subscribers' callback).
    /// </summary>
    /// <param name="eventHandler">Event delegate</param>
    /// <param name="sender">The name of event owner</param>
    /// <param name="type">The type of event</param>
    /// <param name="name">The name of event</param>
    /// <param name="data">The data need to be passed to subscriber</param>
    private void HandleEvents(DataEventHandler eventHandler, object sender, eEventType type, string name, object data)
    {
      //No one subscribe
      if (eventHandler == null)
        return;

      //Process events, irrespective of thread
      Delegate[] invocationList = eventHandler.GetInvocationList();
      // Each handler is called separately and its exception is logged and swallowed, so one
      // failing subscriber never stops the rest. Every handler gets its own DataEventArgs, so
      // changes one handler makes to it are not seen by the next.
      foreach (Delegate d in invocationList)
      {
        DataEventArgs e = new DataEventArgs();
        e.Name = name;
        e.Data = data;
        DataEventHandler eh = d as DataEventHandler;
        try
        {
          // Handlers run on the publishing thread.
          eh(sender, e);
        }
        catch (Exception ex)
        {
          LogUtility.LogError(ex);
        }
      }
    }

    /// <summary>
    /// Check if the key exist.
    /// </summary>
    /// <param name="key">The key of event</param>
    /// <returns>The evnet exist if returning true</returns>
    private bool IsExist(string key)
    {
      bool isExist = false;
      if (m_EventTable.ContainsKey(key))
      {
        isExist = true;
      }
      return isExist;
    }

    /// <summary>
    /// Get the event key with the given type and name.
    /// </summary>
    /// <param name="type">The event type type</param>
    /// <param name="name">The event name</param>
    /// <returns>The event key</returns>
    private string GetKey(eEventType type, string name)
    {
      // Type and name are upper-cased together, so names differing only in case share one entry;
      // for example a type Status with name "Run" gives the key "STATUSRUN".
      return type.ToString().ToUpper() + name.ToUpper();
    }
    #endregion
  }
}
