using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Discovery.Interfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Collections;
using System.Diagnostics;

namespace Mivotor.Chromeleon.Discovery.Client
{
  /// <summary>
  /// A central class which loads the list of all publishers of Chromeleon services in the enterprise.  
  ///   This list can be persisted. It keeps track of services being published and unpublished and
  ///   provides safe (non-referentially consistent) lists of publishers in the enterprise.
  /// </summary>
  public static class PublisherManager
  {
    #region Private fields

    /// <summary>
    /// The allowed retries of operations associated with publishers.
    /// </summary>
    private static readonly int m_Retries = 10;

    /// <summary>
    /// The retry timeout between services to the publisher store.
    /// </summary>
    private static readonly TimeSpan m_RetryTimeout = TimeSpan.FromSeconds(2);

    /// <summary>
    /// The path to the store for Chromeleon 7.1 or earlier.
    /// </summary>
    private static readonly string m_PersistPath71 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                                 "Mivotor\\Chromeleon\\Discovery71.dat");

    /// <summary>
    /// The path to the store for the new data.
    /// </summary>
    private static readonly string m_PersistPathNew = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                              "Mivotor\\Chromeleon\\DiscoveryResources.dat");

    /// <summary>
    /// The DataContractSerializer for Chromeleon 7.1 or earlier.
    /// </summary>
    private static readonly DataContractSerializer m_Serializer = new DataContractSerializer(typeof(List<ServiceConnectionInfo>), new[] { typeof(ServiceConnectionInfo) });

    /// <summary>
    /// All the publishers we have today in an in-memory list.  At all times this variable needs to be merged with the
    ///   persisted list of publishers because there are other processes which publish.
    /// </summary>
    private static List<ServiceConnectionInfo> m_Publishers = new List<ServiceConnectionInfo>();

    /// <summary>
    /// The ServiceInfoComparer.
    /// </summary>
    private static readonly ServiceInfoComparer m_Comparer = new ServiceInfoComparer();

    /// <summary>
    /// The namespace for XML serialization.
    /// </summary>
    private static readonly XNamespace m_Xmlns = "http://schemas.datacontract.org/2004/07/Mivotor.Chromeleon.Discovery.Interfaces";

    /// <summary>
    /// The tag associated with the resources.
    /// </summary>
    private static readonly string m_ResourcesTag = "Resources";

    /// <summary>
    /// The ServiceInfo and ServiceConnectionInfo knownTypes.
    /// </summary>
    private static readonly Type[] m_KnownTypes = { typeof(ServiceInfo), typeof(ServiceConnectionInfo) };

    /// <summary>
    /// Gets the invalidation tags associated with the discovery service types.
    /// </summary>
    private static readonly Dictionary<ServiceType, int> m_InvalidationTags = new Dictionary<ServiceType, int>();

    #endregion

    /// <summary>
    /// Initializes the invalidation tags and loads the publishers.
    /// </summary>
    static PublisherManager()
    {
      // Every type starts at 0 before the first load, so InvalidationTag can be called for any
      // listed type.
      foreach (ServiceType type in ServiceInfo.ServiceTypes)
      {
        m_InvalidationTags[type] = 0;
      }

      // Loading runs inside the static constructor. Any failure to read the files is logged and
      // swallowed, so first use of the class never fails because of the data file.
      LoadPublishers();
    }

    #region Public static properties

    /// <summary>
    /// Gets a safe (non-referentially consistent) list of the publishers that is known by this client.
    /// </summary>
    /// <value>
    /// A safe list of the publishers that is known by this client. 
    /// </value>
    public static IList<ServiceConnectionInfo> Publishers
    {
      get
      {
        // The next statement makes a full copy 
        var list = new List<ServiceConnectionInfo>();
        // Each type's list is copied under that type's lock, so each per-type copy is consistent.
        // The combined result is not one atomic snapshot across all types.
        foreach (ServiceType type in ServiceInfo.ServiceTypes)
        {
          PublishersWrapper publishers = new PublishersWrapper(type, "Provide safe list");
          // A new ServiceConnectionInfo is built for each type, so that callers never hold the
          // live objects used for locking.
          publishers.Execute(info => list.Add(new ServiceConnectionInfo(info.ServiceType, info.Services)));
        }

        return list;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the Chromeleon 7.1 data is present (static).
    /// </summary>
    /// <value>
    ///   <c>true</c> if chromeleon 7.1 or earlier data is present; otherwise, <c>false</c> (indicates new data is to be used).
    /// </value>
    public static bool OldDomainControllerDataPresent
    {
      get { return File.Exists(m_PersistPath71); }
    }

    #endregion

    #region Public static methods

    /// <summary>
    /// Gets a safe (non-referentially consistent) list of the publishers that is known by this client for a specified service.
    /// </summary>
    /// <param name="type">The specified service type.</param>
    /// <returns>
    /// A safe list of the publishers that is known by this client for the specified service type.
    /// </returns>
    public static ServiceConnectionInfo GetPublishersOfType(ServiceType type)
    {
      // The copy is made without taking the per-type lock.
      var connectionInfo = new ServiceConnectionInfo(type, GetUnsafePublishersOfType(type).Services.SafeToList(false));
      return connectionInfo;
    }

    /// <summary>
    /// Gets an unsafe (referentially consistent) list of the publishers that is known by this client for the specified service.
    /// </summary>
    /// <param name="type">The specified service type.</param>
    /// <returns>
    /// An unsafe list of the publishers that is known by this client for the specified service type.
    /// </returns>
    private static ServiceConnectionInfo GetUnsafePublishersOfType(ServiceType type)
    {
      ServiceConnectionInfo connectionInfo;
      // This test type has no stored list of its own. It gets a fresh list holding copies of every
      // other type's services, so locking it or changing it never affects the real lists.
      if (type != ServiceType.ReservedForInternalTestPurposesOnly2)
      {
        connectionInfo = m_Publishers.FirstOrDefault(info => info.ServiceType == type);
        // This should not happen because all types of publishers are loaded into memory in the static constructor
        if (connectionInfo == null)
        {
          LogHelper.Log.Error("No publisher list for type " + type);
          connectionInfo = new ServiceConnectionInfo(type);
        }
      }
      else
      {
        connectionInfo = new ServiceConnectionInfo(type);
        foreach (ServiceType eachType in ServiceInfo.ServiceTypes)
        {
          // The recursion ends after one level because ServiceTypes is assumed not to contain the
          // test type. If it did, this call would recurse without end.
          List<ServiceInfo> list = GetUnsafePublishersOfType(eachType).Services.SafeToList(false);
          foreach (var item in list)
          {
            connectionInfo.Services.Add(item);
          }
        }
      }

      return connectionInfo;
    }

    /// <summary>
    /// Publishes the specified service.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="serviceInfo">The service information.</param>
    /// <returns>A value indicating whether the publishing was successful.</returns>
    public static PublishResult Publish(ServiceType type, ServiceInfo serviceInfo)
    {
      var now = DateTimeOffset.Now;
      var result = new PublishResult { Success = true };

      var publishers = new PublishersWrapper(type, "Publish(t,si)");
      publishers.Execute(info =>
      {
                // Check whether we already have this so that we update the timestamp if so
                var service = info.Services.FirstOrDefault(service2 => m_Comparer.Equals(service2, serviceInfo));
        if (service != null)
        {
          // Removing and then re-adding keeps exactly one entry per service and moves the updated
          // entry to the end of the list.
          info.Services.Remove(service);
          result.Message = string.Format(CultureInfo.InvariantCulture, "Updated {0}:{1}.", type, serviceInfo.Name);
        }
        else
        {
          result.Message = string.Format(CultureInfo.InvariantCulture, "Added {0}:{1}.", type, serviceInfo.Name);
        }

        serviceInfo.LastUpdated = now;
        info.Services.Add(serviceInfo);
        });

      return result;
    }

    /// <summary>
    /// Unpublishes the specified service.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="serviceInfo">The service information.</param>
    /// <returns>A value indicating whether the unpublishing was successful.</returns>
    public static PublishResult Unpublish(ServiceType type, ServiceInfo serviceInfo)
    {
      var result = new PublishResult();

      var publishers = new PublishersWrapper(type, "Unpublish(t,si)");
      publishers.Execute(info =>
      {
                // Check whether we already have this
                var service = info.Services.FirstOrDefault(service2 => m_Comparer.Equals(service2, serviceInfo));
        if (service != null)
        {
          info.Services.Remove(service);
          result.Success = true;
          result.Message = string.Format(CultureInfo.InvariantCulture, "Removed {0}:{1}.", type, serviceInfo.Name);
        }
        // The tag is bumped even when nothing matched, so callers that cache by tag see a change
        // after every unpublish call. Publish never bumps it.
        m_InvalidationTags[type]++;
        });

      return result;
    }

    /// <summary>
    /// Publishes the specified service.
    /// </summary>
    /// <param name="connectionInfo">The service connection information.</param>
    /// <returns>A value indicating whether the publishing was successful.</returns>
    public static PublishResult Publish(ServiceConnectionInfo connectionInfo)
    {
      var stopwatch = new Stopwatch();
      stopwatch.Start();
      var now = DateTimeOffset.Now;
      var type = connectionInfo.ServiceType;
      var isMovableType = ServiceInfo.MovableServiceTypes.Contains(type);
      var count = connectionInfo.Services.Count;
      var foundPoorlySpecifiedHost = false;
      var message = string.Format(CultureInfo.InvariantCulture, "Publish type = {0}: count = {1}: ", type, count);
      var messageElements = new List<string>();
      
      if (count > 0)
      {
        var publishers = new PublishersWrapper(type, "Publish(ci)");
        publishers.Execute(info =>
        {
          foreach (ServiceInfo serviceInfo in connectionInfo.Services)
          {
            // Special check for a movable service type
            if (isMovableType && serviceInfo.HasPoorlySpecifiedHost == true)
            {
              foundPoorlySpecifiedHost = true; // Return an error but don't update now
              messageElements.Add(string.Format(CultureInfo.InvariantCulture, "Cannot process {0} with address {1}", serviceInfo.Name, serviceInfo.Address));
            }
            else
            {
              if (serviceInfo.IsHostCanonical)
              {
                // Canonical hosts are registered as fixed host names before the service is stored,
                // the same way LoadPublishersNew registers them when it loads the file.
                UriHelper.AddFixedHostNames(new string[] { serviceInfo.UriHost });
              }

              // Check whether we already have this so that we update the timestamp if so
              var service = info.Services.FirstOrDefault(service2 => m_Comparer.Equals(service2, serviceInfo));

              if (service != null)
              {
                info.Services.Remove(service);
                messageElements.Add(string.Format(CultureInfo.InvariantCulture, "Updated {0}", serviceInfo.Name));
              }
              else
              {
                messageElements.Add(string.Format(CultureInfo.InvariantCulture, "Added {0}", serviceInfo.Name));
              }

              // It is safe to update now
              serviceInfo.LastUpdated = now;
              info.Services.Add(serviceInfo);
            }
          }
        });

        messageElements.Add(string.Format(CultureInfo.InvariantCulture, "Elapsed = {0}", stopwatch.Elapsed));
      }

      // An empty batch counts as failure: with count 0 the wrapper is never run, and Success stays
      // false.
      var result = new PublishResult { Success = count > 0 && !foundPoorlySpecifiedHost, Message = message + messageElements.ToDelimitedString() };
      return result;
    }

    /// <summary>
    /// Unpublishes the specified service.
    /// </summary>
    /// <param name="connectionInfo">The service connection information.</param>
    /// <returns>A value indicating whether the unpublishing was successful.</returns>
    public static PublishResult Unpublish(ServiceConnectionInfo connectionInfo)
    {
      var result = new PublishResult();
      var type = connectionInfo.ServiceType;
      var message = string.Format(CultureInfo.InvariantCulture, "Unpublish type = {0}.  Removed: ", type);
      var messageElements = new List<string>();

      var publishers = new PublishersWrapper(type, "Unpublish(ci)");
      publishers.Execute(info =>
      {
        foreach (ServiceInfo serviceInfo in connectionInfo.Services)
        {
                // Check whether we already have this
                var service = info.Services.FirstOrDefault(service2 => m_Comparer.Equals(service2, serviceInfo));
          if (service != null)
          {
            info.Services.Remove(service);
            // Success is true if at least one service was removed. For example, two of three
            // matching gives true, and the message lists only the two names that were removed.
            result.Success = true;
            messageElements.Add(serviceInfo.Name);
          }
        }
        // The tag is incremented once per call, not once per service removed, and also when the
        // batch is empty.
        m_InvalidationTags[type]++;
        });

      result.Message = message + messageElements.ToDelimitedString();
      return result;
    }

    /// <summary>
    /// Returns the invalidation tag for the discovery service type.
    /// </summary>
    /// <param name="type">The discovery service type.</param>
    /// <returns>An invalidation tag associated with the discovery service type.</returns>
    public static int InvalidationTag(ServiceType type)
    {
      // A type missing from ServiceTypes has no entry here, so this lookup throws
      // KeyNotFoundException for it. The counter is read and incremented as a plain int without
      // atomic operations.
      return m_InvalidationTags[type];
    }

    #region Internal static methods

    /// <summary>
    /// Serializes the publishers.
    /// </summary>
    /// <param name="cancel">The method which indicates whether the publishing has been cancelled.</param>
    /// <param name="log">The log.</param>
    /// <exception cref="System.OperationCanceledException">Thrown when the process is being stopped.</exception>
    public static void SavePublishers(Func<bool> cancel, ILog log)
    {
      SavePublishers(GetPublishersOfType, cancel, log);
    }

    /// <summary>
    /// Serializes the publishers.
    /// </summary>
    /// <param name="getConnectionInfo">The method which returns a ServiceConnectionInfo given a ServiceType.</param>
    /// <param name="cancel">The method which indicates whether the publishing has been cancelled.</param>
    /// <param name="log">The log.</param>
    /// <exception cref="System.OperationCanceledException">Thrown when the process is being stopped.</exception>
    public static void SavePublishers(Func<ServiceType, ServiceConnectionInfo> getConnectionInfo, Func<bool> cancel, ILog log)
    {
      // The 7.1 file is written only after every attempt to write the new file has failed with an
      // IOException. Any other exception propagates and skips the fallback.
      if (!SavePublishersNew(getConnectionInfo, cancel, log))
      {
        SavePublishers71(getConnectionInfo, cancel, log);
      }
    }

    /// <summary>
    /// Serializes the publishers in the new format.
    /// </summary>
    /// <param name="getConnectionInfo">The method which returns a ServiceConnectionInfo given a ServiceType.</param>
    /// <param name="cancel">The method which indicates whether the publishing has been cancelled.</param>
    /// <param name="log">The log.</param>
    /// <returns><c>true</c> if the publishers were saved; otherwise, <c>false</c>.</returns>
    /// <exception cref="System.OperationCanceledException">Thrown when the process is being stopped.</exception>
    private static bool SavePublishersNew(Func<ServiceType, ServiceConnectionInfo> getConnectionInfo, Func<bool> cancel, ILog log)
    {
      Exception lastException = null;
      var attempt = 0;
      while (attempt < m_Retries)
      {
        Exception currentException = null;
        try
        {
          // The data is taken again on every attempt, so a retry writes the current state and not
          // the state from the first try.
          var publishers = new List<ServiceConnectionInfo>(ServiceInfo.ServiceTypes.Select(type => getConnectionInfo(type)));
          var writer = new CmDataWriter();
          writer.Target.WriteObject(m_ResourcesTag, publishers);
          // FileMode.Create truncates the existing file. FileShare.None makes concurrent readers
          // and writers from other processes fail with an IOException until the stream is closed.
          using (FileStream stream = File.Open(m_PersistPathNew, FileMode.Create, FileAccess.Write, FileShare.None))
          {
            writer.XmlDocument.Save(stream);
            if (lastException != null)
            {
              log.DebugFormat(CultureInfo.InvariantCulture, "Saved new publisher list on attempt {0}.  Last exception = {1}", attempt + 1, lastException.Message);
            }

            return true;
          }
        }
        catch (IOException exception)
        {
          currentException = exception;
          // If you place a breakpoint above, keep this here to make the variable visible
          lastException = currentException;
          // Cancellation is checked only after a failed attempt, so a save that succeeds on its
          // first try never calls cancel.
          if (cancel())
          {
            throw new OperationCanceledException("Stopping publishing service", exception);
          }

          Thread.Sleep(m_RetryTimeout);
          attempt++;
        }
      }

      return false;
    }

    /// <summary>
    /// Serializes the publishers in the Chromeleon 7.1 format.
    /// </summary>
    /// <param name="getConnectionInfo">The method which returns a ServiceConnectionInfo given a ServiceType.</param>
    /// <param name="cancel">The method which indicates whether the publishing has been cancelled.</param>
    /// <param name="log">The log.</param>
    /// <exception cref="System.OperationCanceledException">Thrown when the process is being stopped.</exception>
    private static void SavePublishers71(Func<ServiceType, ServiceConnectionInfo> getConnectionInfo, Func<bool> cancel, ILog log)
    {
      Exception lastException = null;
      var attempt = 0;
      while (attempt < m_Retries)
      {
        Exception currentException = null;
        try
        {
          var publishers = new List<ServiceConnectionInfo>(ServiceInfo.ServiceTypes.Select(type => getConnectionInfo(type)));
          using (FileStream stream = File.Open(m_PersistPath71, FileMode.Create, FileAccess.Write, FileShare.None))
          {
            m_Serializer.WriteObject(stream, publishers);
            if (lastException != null)
            {
              log.DebugFormat(CultureInfo.InvariantCulture, "Saved publisher list on attempt {0}.  Last exception = {1}", attempt + 1, lastException.Message);
            }

            // break, instead of return, leaves the loop. If every attempt fails, the method ends
            // without any signal to the caller.
            break;
          }
        }
        catch (IOException exception)
        {
          currentException = exception;
          // If you place a breakpoint above, keep this here to make the variable visible
          lastException = currentException;
          if (cancel())
          {
            throw new OperationCanceledException("Stopping publishing service", exception);
          }

          Thread.Sleep(m_RetryTimeout);
          attempt++;
        }
      }
    }

        /// <summary>
        /// Loads the publishers (static).
        /// </summary>
    internal static void LoadPublishers()
    {
            // Create a new publishers list and populate those publishers which are not readable
            m_Publishers = new List<ServiceConnectionInfo>();

            // When the new file loads, its lists replace the per-type placeholders. Only when it
            // fails are empty lists for every type added first, because LoadPublishers71 goes
            // through PublishersWrapper, which needs an existing list for each type.
            if (!LoadPublishersNew())
            {
                // These empty per-type lists must exist before LoadPublishers71 runs. Otherwise
                // GetUnsafePublishersOfType would hand back a throwaway list and the data read
                // from disk would be lost.
                m_Publishers.AddRange(ServiceInfo.ServiceTypes.Select(item => new ServiceConnectionInfo(item)));
                LoadPublishers71();
            }

            // Add missing publisher lists and remove movable services which cannot be used because their host is poorly specified.
            foreach (ServiceType type in ServiceInfo.ServiceTypes)
            {
                // The new file may hold no list for a type, or lists for only some types. This
                // loop makes sure every type in ServiceTypes ends up with exactly one list.
                ServiceConnectionInfo publisher = m_Publishers.FirstOrDefault(item => item.ServiceType == type);
                if (publisher == null)
                {
                    m_Publishers.Add(new ServiceConnectionInfo(type));
                }
                else if (ServiceInfo.MovableServiceTypes.Contains(type))
                {
                    // The next statement returns the services which need to be removed
                    var origOldDomainService = publisher.Services.Where(service => service.HasPoorlySpecifiedHost);
                    // The matches are materialized first, because removing items from the same
                    // collection while enumerating the lazy Where query would invalidate the
                    // enumeration.
                    var oldDomainService = origOldDomainService.ToList();
                    oldDomainService.ForEach(service => publisher.Services.Remove(service));
                }
            }
        }

        private static bool LoadPublishersNew()
        {
            try
            {
                if (!string.IsNullOrEmpty(m_PersistPathNew))
                {
                    if (File.Exists(m_PersistPathNew))
                    {
                        var attempt = 0;
                        while (attempt < m_Retries)
                        {
                            try
                            {
                                // FileShare.Read lets other readers open the file at the same time
                                // but fails with an IOException while a writer holds it, which the
                                // retry loop below absorbs.
                                using (FileStream stream = File.Open(m_PersistPathNew, FileMode.Open, FileAccess.Read, FileShare.Read))
                                {
                                    var document = new XmlDocument();
                                    document.Load(stream);
                                    var cmDataReader = new CmDataReader(document, m_KnownTypes);
                                    // ReadObject fills m_Publishers in place, so the list created
                                    // in LoadPublishers receives whatever types the file contains.
                                    cmDataReader.Source.ReadObject(m_ResourcesTag, m_Publishers, false);
                                    UriHelper.AddFixedHostNames(
                                        m_Publishers
                                        .SelectMany((item => item.Services)) // to ServiceInfo
                                        .Where((item => item.IsHostCanonical)) // remove the non-canonical ones
                                        .Select((item => item.UriHost))
                                        .ToArray());
                                }
                                return true; // success!
                            }
                            catch (IOException)
                            {
                                // On the last attempt the IOException is rethrown to the outer
                                // catch, which logs it and returns false so the caller falls back
                                // to the 7.1 file. With 10 retries and 2 seconds between them, a
                                // locked file can delay loading by about 18 seconds.
                                if (attempt >= m_Retries - 1)
                                {
                                    throw;
                                }

                                Thread.Sleep(m_RetryTimeout);
                                attempt++;
                            }
                            catch (SerializationException exception)
                            {
                                // Content is logged only for XML parse failures, since those point
                                // to a damaged file rather than a type mismatch. Either way the
                                // exception is rethrown, and the outer catch turns it into a false
                                // result.
                                if ((exception.InnerException as XmlException) != null)
                                {
                                    LogInvalidFileContents(m_PersistPathNew);
                                }
                                throw;
                            }
                            catch (XmlException)
                            {
                                LogInvalidFileContents(m_PersistPathNew);
                                throw;
                            }
                        }
                    }
                    // else we have nothing to read
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log.Error("Unable to load new publisher list.", exception);
            }
            return false;
        }

        private static void LoadPublishers71()
        {
            try
            {
                if (!string.IsNullOrEmpty(m_PersistPath71))
                {
                    if (File.Exists(m_PersistPath71))
                    {
                        var attempt = 0;
                        while (attempt < m_Retries)
                        {
                            try
                            {
                                using (FileStream stream = File.Open(m_PersistPath71, FileMode.Open, FileAccess.Read, FileShare.Read))
                                {
                                    var settings = new XmlReaderSettings { IgnoreWhitespace = true, CloseInput = false };
                                    XDocument document;
                                    using (var reader = XmlReader.Create(stream, settings))
                                    {
                                        document = XDocument.Load(reader);
                                    }
                                    // If the root element is missing, xElement is null and the
                                    // next line throws NullReferenceException. The outer catch
                                    // logs it, and no services are loaded.
                                    XElement xElement = document.Element(m_Xmlns + "ArrayOfServiceConnectionInfo");

                                    // Repopulate the service connection info from what is on disk
                                    foreach (XElement xElement2 in xElement.Elements(m_Xmlns + "ServiceConnectionInfo"))
                                    {
                                        XElement xelement3 = xElement2.Element(m_Xmlns + "ServiceType");
                                        XElement xelement4 = xElement2.Element(m_Xmlns + "Services");
                                        ServiceType serviceType;
                                        // Entries with a missing type, a missing Services element,
                                        // or an unknown type name are skipped, not treated as
                                        // errors.
                                        if ((xelement3 != null) && (xelement4 != null) && EnumHelper.TryParse<ServiceType>(xelement3.Value, out serviceType))
                                        {
                                            // The method that creates each service uses try/catch because the input is user input
                                            //   which we can't trust: unexpected element names, types, etc. might throw inside it.
                                            var list = xelement4.Elements(m_Xmlns + "ServiceInfo").Select(new Func<XElement, ServiceInfo>(CreateServiceInfo)).OfType<ServiceInfo>().ToList();
                                            // A type whose list comes out empty keeps its existing
                                            // (empty) list. A non-empty list replaces its contents
                                            // under the type's lock.
                                            if (list.Any())
                                            {
                                                var publishers = new PublishersWrapper(serviceType, "LoadPublishers71");
                                                publishers.Execute(info =>
                                                {
                                                    info.Services.Clear();
                                                    info.Services.AddMany(list);
                                                });
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                            catch (IOException)
                            {
                                if (attempt >= m_Retries - 1)
                                {
                                    throw;
                                }

                                Thread.Sleep(m_RetryTimeout);
                                attempt++;
                            }
                            catch (SerializationException exception)
                            {
                                if ((exception.InnerException as XmlException) != null)
                                {
                                    LogInvalidFileContents(m_PersistPath71);
                                }
                                throw;
                            }
                            catch (XmlException)
                            {
                                LogInvalidFileContents(m_PersistPath71);
                                throw;
                            }
                        }
                    }
                    // else we have nothing to read
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log.Error("Unable to load publisher list.", exception);
            }
        }

      private static void LogInvalidFileContents(string path)
      {
          // If the file cannot be read, the exception message is logged in place of its contents,
          // so this logging never throws on an I/O error.
          string message = MethodWrapper.Invoke(File.ReadAllText, path, exception => exception.Message);
          LogHelper.Log.Error("Invalid dat file: " + message);
      }

      /// <summary>
      /// Creates a ServiceInfo from an XElement.
      /// </summary>
      /// <param name="element">The element.</param>
      /// <returns>A ServiceInfo or null.</returns>
      private static ServiceInfo CreateServiceInfo(XElement element)
      {
          try
          {
              // A missing child element makes Element return null, and .Value then throws. The
              // catch below turns that into a logged warning and a null result.
              return new ServiceInfo(element.Element(m_Xmlns + "m_Name").Value, element.Element(m_Xmlns + "m_Address").Value,
                element.Element(m_Xmlns + "m_ServiceData").Element("ServiceData"));
          }
          catch (Exception exception)
          {
              LogHelper.Log.Warn("Problem deserializing service item: " + element.ToString(), exception);
              return null;
          }
      }

      #endregion

      #endregion

      #region Private static methods

      private class PublishersWrapper
    {
      #region Private fields

      /// <summary>
      /// The type.
      /// </summary>
      private ServiceType m_Type;

      /// <summary>
      /// The context.
      /// </summary>
      private string m_Context;

      #endregion

      /// <summary>
      /// Initializes a new instance of the <see cref="PublishersWrapper"/> class.
      /// </summary>
      /// <param name="type">The service type.</param>
      /// <param name="context">The calling context.</param>
      public PublishersWrapper(ServiceType type, string context)
      {
        m_Type = type;
        m_Context = context;
      }

      /// <summary>
      /// Executes the specified action.
      /// </summary>
      /// <param name="action">The action.</param>
      public void Execute(Action<ServiceConnectionInfo> action)
      {
        // The list is looked up before the lock is taken. Because LoadPublishers replaces
        // m_Publishers, an action that runs during a reload may lock and change a list that is no
        // longer the current one.
        ServiceConnectionInfo publishers = GetUnsafePublishersOfType(m_Type);
        LogHelper.Log.DebugFormat("PublisherManager locking publishers of type {0}; context = {1}", m_Type, m_Context);
        try
        {
          // Each type has its own lock on its Services collection, so work on different types
          // never blocks. Any code that reads or changes a list must go through Execute to stay
          // consistent with it.
          lock (publishers.Services)
          {
            LogHelper.Log.DebugFormat("PublisherManager locked publishers of type {0}; context = {1}", m_Type, m_Context);
            action(publishers);
          }
        }
        finally
        {
          LogHelper.Log.DebugFormat("PublisherManager unlocked publishers of type {0}; context = {1}", m_Type, m_Context);
        }
      }
    }

    #endregion
  }
}
