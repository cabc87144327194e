/*
 * Keeps a bindable list of running-sequence URIs in step with discovery: once an access is set,
 * each instrument change notification rebuilds the list from the instruments the logged-on user
 * may access. The DiscoveryAccess property owns the subscription, Fill replaces the contents, and
 * a static helper gathers the same URIs for a single instrument on demand.
 */
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
  public class RunningSequenceList : SafeBindingList<Uri>
  {
    private IDiscoveryAccess m_DiscoveryAccess;
    public IDiscoveryAccess DiscoveryAccess
    {
      get
      {
        // Reading this property is what first assigns the ambient access through the setter, and
        // so subscribes the list; if the ambient value is null, this check repeats on every read.
        if (m_DiscoveryAccess == null)
          DiscoveryAccess = Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Ambient;
        return m_DiscoveryAccess;
      }
      private set
      {
        // The list follows the instruments of the access it is given.
        if (m_DiscoveryAccess != null)
          m_DiscoveryAccess.UnsubscribeAsync(ServiceType.Instrument, OnInstrumentChanged, m_DiscoveryAccess.SilentAsyncCallback);
        m_DiscoveryAccess = value;
        if (m_DiscoveryAccess != null)
          m_DiscoveryAccess.SubscribeAsync(ServiceType.Instrument, OnInstrumentChanged, m_DiscoveryAccess.SilentAsyncCallback);
      }
    }

    private void OnInstrumentChanged(object sender, DiscoveryEventArgs args)
    {
      Fill(args.Services);
    }

    private void Fill(IEnumerable<ServiceInfo> services)
    {
      List<Uri> runningSequenceUri = new List<Uri>();
      // Only instruments whose ACL the current logon may access contribute, and their collections
      // are appended in the order the services arrive.
      foreach (ServiceInfo info in services.Where(item => Chromeleon.Common.UserManagement.Logon.LogonData.HasAccess(item.Acl)))
      {
        runningSequenceUri.AddRange(InstrumentAccessDiscoveryHelper.RunningSequenceCollection(info));
      }

      // SequenceEqual compares order as well as content, so the same URIs in a new order still
      // cause a rebuild.
      if (!runningSequenceUri.SequenceEqual(this))
      {
        // Notifications are turned off while clearing and refilling so bound views get a single
        // reset from ResetBindings instead of one event per item.
        RaiseListChangedEvents = false;
        base.Clear();
        runningSequenceUri.ForEach(item => Add(item));
        RaiseListChangedEvents = true;
        ResetBindings();
      }
    }

    public static IEnumerable<Uri> GetRunningSequenceForInstrument(IDiscoveryAccess discoveryAccess, Uri instrumentUri)
    {
      if (discoveryAccess == null)
        throw new ArgumentNullException("discoveryAccess");
      List<Uri> runningSequenceUri = new List<Uri>();
      // Unlike Fill, no ACL filter applies here: every instrument whose address matches
      // instrumentUri contributes its running sequences.
      foreach (ServiceInfo info in discoveryAccess.GetServices(ServiceType.Instrument).Where(info => UriHelper.IsUriMatch(instrumentUri, new Uri(info.Address))))
      {
        runningSequenceUri.AddRange(InstrumentAccessDiscoveryHelper.RunningSequenceCollection(info));
      }
      return runningSequenceUri;
    }
  }
}
