/*
 * Forwards license-service calls through a Service<ILicenseService> wrapper and adds a per-client
 * check of the license server's version. RequestLicense and BulkRequestLicense test each server
 * result with IsLicenseRequestValid against the client's ProgramVersion. A failed check starts a
 * background unsubscribe for that client and stores a ServerVersionNotSupported result under its
 * ClientId in m_UnsupportedClients. Later license requests from a stored client get that result
 * back without reaching the server, until Unsubscribe removes the entry. The other operations pass
 * their command straight through.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

using Mivotor.Chromeleon.Common.LicenseManagement.Commands;
using Mivotor.Chromeleon.Common.LicenseManagement.Utilities;
using Mivotor.Common.Serialization;

using log4net;

#endregion

namespace Mivotor.Chromeleon.Common.LicenseManagement
{

internal class LicenseProxy : ILicenseService
{
  #region Private Fields

  private static readonly ILog s_Logger = LogManager.GetLogger(typeof(LicenseProxy));

  /// <summary>
  /// Channel wrapper that every operation goes through; the constructors set its address and
  /// operation timeout.
  /// </summary>
  private readonly Service<ILicenseService> m_Service;

  /// <summary>
  /// Lock for m_UnsupportedClients, shared by all calls on one proxy; no server call is made while
  /// it is held.
  /// </summary>
  private readonly object m_ChannelSync = new object();
  /// <summary>
  /// Version error results keyed by ClientId. A client found here gets its stored result instead of
  /// a server call, and stays here until Unsubscribe is called for it.
  /// </summary>
  private readonly Dictionary<Guid, RequestLicenseResult> m_UnsupportedClients = new Dictionary<Guid, RequestLicenseResult>();

  #endregion

    #region Constructors

    /// <summary>
    /// Uses the built-in default address and a 60-second operation timeout.
    /// </summary>
    public LicenseProxy()
        : this("net.tcp://localhost:1325/Chromeleon/Licensing/V2", new TimeSpan(0, 0, 60))
    {
    }

    public LicenseProxy(TimeSpan operationTimeout)
        : this("net.tcp://localhost:1325/Chromeleon/Licensing/V2", operationTimeout)
    {
    }

    public LicenseProxy(string address)
        : this(address, new TimeSpan(0, 0, 60))
    {
    }

    /// <summary>
    /// Every other public constructor ends here: it passes no channel to Service and sets the
    /// target address and the per-operation timeout on it.
    /// </summary>
    public LicenseProxy(string address, TimeSpan operationTimeout)
    {
        m_Service = new Service<ILicenseService>(null)
        {
            Address = address, OperationTimeout = operationTimeout
        };

        s_Logger.Info("Proxy created");
    }

    /// <summary>
    /// Wraps a channel supplied by the caller, so calls go to that object; no address or timeout is
    /// set here and nothing is logged.
    /// </summary>
    internal LicenseProxy(ILicenseService channel)
    {
        m_Service = new Service<ILicenseService>(channel);
    }
    #endregion
    #region Private Methods

    private static LicenseInfo CreateVersionErrorInfo(RequestLicenseResult result)
    {
        var licenseInfo = new LicenseInfo(result.LicenseInfo.LicenseServer ?? string.Empty,
                                          result.LicenseInfo.SerialNumber,
                                          result.LicenseInfo.ExpirationDate,
                                          LicenseError.ServerVersionNotSupported,
                                          result.LicenseInfo.Mode,
                                          result.LicenseInfo.LicenseServerVersion ?? new Version(0, 0, 0, 0));
        return licenseInfo;
    }

    /// <summary>
    /// Sends the unsubscribe as a one-way call on a separate task and returns at once, so the
    /// license request that found the version mismatch is not delayed; a failure is only logged and
    /// never reaches the caller.
    /// </summary>
    private void UnsubscribeAndForget(Guid clientId)
    {
        Task.Factory.StartNew(() =>
        {
            try
            {
                var unsubscribeCommand = new UnsubscribeCommand(clientId);
                m_Service.PerformOneWayChannelCall(licenseService => licenseService.Unsubscribe(new XmlSerializationAdapter<UnsubscribeCommand>(unsubscribeCommand)));
            }
            catch (Exception x)
            {
                s_Logger.Info(string.Format("Failed to unsubscribe: {0}", clientId), x);
            }
        });
    }
    #endregion

  #region ILicenseService Members

  public string Address
  {
    get
    {
      return m_Service.Address;
    }
    set
    {
      // The comparison ignores case, so a change only in letter case keeps the old value and logs
      // nothing.
      if (!String.Equals(m_Service.Address, value, StringComparison.InvariantCultureIgnoreCase))
      {
        m_Service.Address = value;
        s_Logger.InfoFormat("Address changed to: '{0}'", m_Service.Address);
      }      
    }
  }

  public XmlSerializationAdapter<BulkRequestLicenseResult> BulkRequestLicense(XmlSerializationAdapter<BulkRequestLicenseCommand> command)
  {
        // Splits the batch into commands whose client already has a cached version error and
        // commands that must go to the server. Cached clients get their stored result, and the
        // rest are sent in one bulk call. Example: with commands A (client cached) and B, A takes
        // its cached result, only B is sent, and both results are returned. If every command is
        // cached, the server's BulkRequestLicense is not called.
        return m_Service.PerformChannelCall(channel =>
        {
            var unsupportedCommand = new List<RequestLicenseCommand>();
            var supportedCommand = new List<RequestLicenseCommand>();
            // One entry per incoming command; each starts as null and stays null if neither the
            // cache nor the server supplies a result.
            var unorderedResult = new Dictionary<RequestLicenseCommand, RequestLicenseResult>();

            lock (m_ChannelSync)
            {
                // With an empty cache, every command goes to the server without a ClientId lookup.
                if (m_UnsupportedClients.Count > 0)
                {
                    foreach (var requestLicenseCommand in command.DataObject.RequestLicenseCommands)
                    {
                        unorderedResult.Add(requestLicenseCommand, null);
                        if (m_UnsupportedClients.ContainsKey(requestLicenseCommand.ClientId))
                        {
                            unsupportedCommand.Add(requestLicenseCommand);
                        }
                        else
                        {
                            supportedCommand.Add(requestLicenseCommand);
                        }
                    }

                    if (unsupportedCommand.Count > 0)
                    {
                        foreach (var licenseCommand in unsupportedCommand)
                        {
                            if (unorderedResult.ContainsKey(licenseCommand))
                            {
                                unorderedResult[licenseCommand] = m_UnsupportedClients[licenseCommand.ClientId];
                            }
                        }
                    }
                }
                else
                {
                    foreach (var requestLicenseCommand in command.DataObject.RequestLicenseCommands)
                    {
                        unorderedResult.Add(requestLicenseCommand, null);
                        supportedCommand.Add(requestLicenseCommand);                            
                    }
                }
            }

            if (supportedCommand.Count > 0)
            {
                var suportedBulkRequestLicenseCommand =
                    new XmlSerializationAdapter<BulkRequestLicenseCommand>(
                        new BulkRequestLicenseCommand(supportedCommand));

                var supportedBulkRequestLicenseResult = channel.BulkRequestLicense(suportedBulkRequestLicenseCommand);

                using (var supportedEnumerator =
                    supportedBulkRequestLicenseResult.DataObject.BulkLicenseResult.GetEnumerator())
                {
                    // Pairing is by position: the i-th server result belongs to the i-th sent
                    // command. If the server returns fewer results than commands, the later
                    // commands keep a null result, and extra results are ignored.
                    foreach (var requestLicenseCommand in supportedCommand)
                    {
                        if (supportedEnumerator.MoveNext())
                        {
                            if (!unorderedResult.ContainsKey(requestLicenseCommand))
                            {
                                continue;
                            }

                            // A null result skips the version check and is passed on as it is.
                            var licenseResult = supportedEnumerator.Current;

                            //older and newer version 
                            if (licenseResult != null && !licenseResult.IsLicenseRequestValid(requestLicenseCommand.ProgramVersion))
                            {
                                // Unsubscribes the client at the server, then caches the version
                                // error with the command's ConsumerId so its later requests are
                                // answered from m_UnsupportedClients.
                                UnsubscribeAndForget(requestLicenseCommand.ClientId);

                                var licenseInfo = CreateVersionErrorInfo(licenseResult);

                                var szuper = new RequestLicenseResult(licenseInfo, requestLicenseCommand.ConsumerId);

                                m_UnsupportedClients.Add(requestLicenseCommand.ClientId, szuper);
                                unorderedResult[requestLicenseCommand] = szuper;
                            }
                            else
                            {
                                unorderedResult[requestLicenseCommand] = licenseResult;
                            }
                        }
                    }
                }
            }

            var bulkLicenseResult = new BulkRequestLicenseResult(unorderedResult.Values);
            return new XmlSerializationAdapter<BulkRequestLicenseResult>(bulkLicenseResult);
        });
  }

  public XmlSerializationAdapter<RequestLicenseResult> RequestLicense(XmlSerializationAdapter<RequestLicenseCommand> command)
  {
    // Returns the cached version error when the client has one; otherwise asks the server and
    // checks the answer against the command's ProgramVersion. Only the cache lookup and the later
    // insert hold the lock, so the server call runs without it.
    return m_Service.PerformChannelCall(channel =>
    {
      lock (m_ChannelSync)
      {
          if (m_UnsupportedClients.TryGetValue(command.DataObject.ClientId, out var res))
          {
              return new XmlSerializationAdapter<RequestLicenseResult>(res);
          }
      }

      // A null reply skips the version check and is returned unchanged, as is a reply that passes
      // the check.
      var requestLicense = channel.RequestLicense(command);

      //older and newer version 
      if (requestLicense != null && !requestLicense.DataObject.IsLicenseRequestValid(command.DataObject.ProgramVersion))
      {
          UnsubscribeAndForget(command.DataObject.ClientId);

          var licenseInfo = CreateVersionErrorInfo(requestLicense.DataObject);

          var szuper = new RequestLicenseResult(licenseInfo, command.DataObject.ConsumerId);

          lock (m_ChannelSync)
          {
              m_UnsupportedClients.Add(command.DataObject.ClientId, szuper);
          }

          return new XmlSerializationAdapter<RequestLicenseResult>(szuper);
      }

      return requestLicense;
    });
  }

  public void Unsubscribe(XmlSerializationAdapter<UnsubscribeCommand> command)
  {
    // Clearing the cached entry lets the client's next license request reach the server again; it
    // happens before the server is told.
    lock (m_ChannelSync)
    {
      m_UnsupportedClients.Remove(command.DataObject.ClientId);
    }
    m_Service.PerformOneWayChannelCall(l => l.Unsubscribe(command));
  }

  public XmlSerializationAdapter<SetLicenseConfigurationResult> SetLicenseConfiguration(XmlSerializationAdapter<SetLicenseConfigurationCommand> command)
  {
    // This and the remaining operations forward the command and return the server's reply, with no
    // caching or version checks.
    return m_Service.PerformChannelCall(l => l.SetLicenseConfiguration(command));
  }

  public XmlSerializationAdapter<RemoveLicenseConfigurationResult> RemoveLicenseConfiguration(XmlSerializationAdapter<RemoveLicenseConfigurationCommand> command)
  {
    return m_Service.PerformChannelCall(l => l.RemoveLicenseConfiguration(command));
  }

  public XmlSerializationAdapter<UpdateLicenseResult> UpdateLicense(XmlSerializationAdapter<UpdateLicenseCommand> command)
  {
    return m_Service.PerformChannelCall(l => l.UpdateLicense(command));
  }

  public XmlSerializationAdapter<LicenseManagementInformation> GetInformation(XmlSerializationAdapter<LicenseManagementInformationRequest> command)
  {
    return m_Service.PerformChannelCall(l => l.GetInformation(command));
  }

  public XmlSerializationAdapter<ChangeServerConfigurationResult> ChangeServerConfiguration(XmlSerializationAdapter<ChangeServerConfigurationCommand> command)
  {
    return m_Service.PerformChannelCall(l => l.ChangeServerConfiguration(command));
  }

  public XmlSerializationAdapter<GetLicenseFileContentResult> GetLicenseFileContent(XmlSerializationAdapter<GetLicenseFileContentCommand> command)
  {
    return m_Service.PerformChannelCall(l => l.GetLicenseFileContent(command));
  }

  public XmlSerializationAdapter<GetDiagnosticsResult> GetDiagnostics(XmlSerializationAdapter<GetDiagnosticsCommand> command)
  {
    return m_Service.PerformChannelCall(l => l.GetDiagnostics(command));
  }

  #endregion
}
}
