/*
 * Tracks, for one service type, a list of services and the progress of their removal and addition.
 * It exposes AsyncCallback delegates that turn a finished asynchronous call into a Completed or
 * Failed progress value. Each progress setter raises PropertyChanged through a shared change
 * manager only when the value actually changes, so bindings see one notification per transition.
 */
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common;
using Mivotor.Common.Utilities;
using System;
using System.ComponentModel;
using System.Collections.Generic;


namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
  internal class ServiceStatus : INotifyPropertyChanged
  {
    public const string RemovalProgressPropertyName = "RemovalProgress";
    public const string AdditionProgressPropertyName = "AdditionProgress";
    public ServiceType ServiceType { get; set; }
    public List<ServiceInfo> Services { get; set; }
    public AsyncCallback RemovalCallback { get; private set; }
    public AsyncCallback AdditionCallback { get; private set; }
    private DiscoveryConnectionManager.Progress m_RemovalProgress;
    public DiscoveryConnectionManager.Progress RemovalProgress
    {
      get { return m_RemovalProgress; }
      set
      {
        if (value != m_RemovalProgress)
        {
          m_RemovalProgress = value;
          m_PropertyChangeManager.RaiseEvent(new PropertyChangedEventArgs(RemovalProgressPropertyName), this);
        }
      }
    }
    private DiscoveryConnectionManager.Progress m_AdditionProgress;
    public DiscoveryConnectionManager.Progress AdditionProgress
    {
      get { return m_AdditionProgress; }
      set
      {
        if (value != m_AdditionProgress)
        {
          m_AdditionProgress = value;
          m_PropertyChangeManager.RaiseEvent(new PropertyChangedEventArgs(AdditionProgressPropertyName), this);
        }
      }
    }
    /// <summary>
    /// This field initializer runs before the constructor body, so the progress setters called in
    /// the constructor already have a manager to raise events through.
    /// </summary>
    private PropertyChangeManager m_PropertyChangeManager = new PropertyChangeManager();

    public ServiceStatus(ServiceType serviceType)
    {
      ServiceType = serviceType;
      // The callbacks are bound once here so callers can pass them to unpublish and publish calls;
      // each writes its result into the matching progress property.
      RemovalCallback = UnpublishCallback;
      AdditionCallback = PublishCallback;
      Services = new List<ServiceInfo>();
      RemovalProgress = DiscoveryConnectionManager.Progress.NotStarted;
      AdditionProgress = DiscoveryConnectionManager.Progress.NotStarted;
    }

    private void UnpublishCallback(IAsyncResult asyncResult)
    {
      RemovalProgress = CallbackHelper(asyncResult);
    }

    private void PublishCallback(IAsyncResult asyncResult)
    {
      AdditionProgress = CallbackHelper(asyncResult);
    }

    public static DiscoveryConnectionManager.Progress CallbackHelper(IAsyncResult asyncResult)
    {
      // The result stays Started unless CheckAsyncResult runs one of the two delegates: the
      // success delegate yields Completed and the failure delegate yields Failed.
      DiscoveryConnectionManager.Progress progress = DiscoveryConnectionManager.Progress.Started;
      AsyncResultHelper.CheckAsyncResult(asyncResult,
        () => progress = DiscoveryConnectionManager.Progress.Completed,
        exception => progress = DiscoveryConnectionManager.Progress.Failed);
      return progress;
    }

    /// <summary>
    /// Handlers are stored in the change manager, which the progress setters use to raise the
    /// event.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      add { m_PropertyChangeManager.Add(value); }
      remove { m_PropertyChangeManager.Remove(value); }
    }
  }
}
