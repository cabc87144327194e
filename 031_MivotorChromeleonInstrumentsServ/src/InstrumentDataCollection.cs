using System;
using System.Collections;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common.Scheduler.Clients;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.Instruments.Server
{
  /// <summary>
  /// Container for all of the InstrumentData.  Provides convenience methods.
  /// </summary>
  /// <remarks>
  /// Any methods or properties can be accessed from other threads.  The return values
  /// are not copies nor immutable, so the caller must be careful in handling them.
  /// </remarks>
  internal class InstrumentDataCollection : IEnumerable<InstrumentData>, IDisposable
  {
    #region Fields
    private Dictionary<string, InstrumentData> m_DataObjects;

    // The scheduler client used by the replication service.
    private readonly IExtendedInstrumentsSchedulerClient m_ReplicationServiceClient;
    #endregion Fields

    #region Constructors

    public InstrumentDataCollection()
      : this(new InstrumentsControllerExtendedSchedulerClient())
    {
    }

    public InstrumentDataCollection(IExtendedInstrumentsSchedulerClient replicationServiceClient)
    {
      // Names match ignoring case under the invariant culture, so "HPLC1" and "hplc1" share one
      // entry.
      StringComparer stringComparer = StringComparer.InvariantCultureIgnoreCase;

      // Validate the client
      if (replicationServiceClient == null)
      {
        throw new ArgumentNullException("replicationServiceClient");
      }

      m_DataObjects = new Dictionary<string, InstrumentData>(stringComparer);
      
      m_ReplicationServiceClient = replicationServiceClient;
    }
    #endregion Constructors

    #region Properties
    public int Count
    {
      get { return m_DataObjects.Count; }
    }

    public InstrumentData this[String instrumentName]
    {
      get { return GetData(instrumentName); }
    }

    internal IEqualityComparer<string> Comparer
    {
      get { return m_DataObjects.Comparer; }
    }
    public IExtendedInstrumentsSchedulerClient ReplicationServiceClient
    {
      get { return m_ReplicationServiceClient; }
    }
    #endregion Properties

    #region Methods
    /// <summary>
    /// Return true if there is data (added through GetData) for the named instrument.
    /// </summary>
    public bool Contains(String instrument)
    {
      if (instrument == null)
      {
        throw new ArgumentNullException("instrument");
      }

      return m_DataObjects.ContainsKey(instrument);
    }

    /// <summary>
    /// Get or add the data dependent on the specified instrument.
    /// </summary>
    /// <param name="instrument">Expected to match the name of an instrument currently known by the RTK.</param>
    /// <exception cref="ArgumentException">
    /// <paramref name="instrument"/> is null or empty.
    /// </exception>
    public InstrumentData GetData(String instrument)
    {
      if (String.IsNullOrEmpty(instrument))
      {
        throw new ArgumentException(Properties.Resources.ErrorEmptyInstrumentName);
      }

      InstrumentData data;
      // Any non-empty name that is missing creates and stores a new entry, so reading through the
      // indexer can grow the collection.
      lock (m_DataObjects)
      {
        m_DataObjects.TryGetValue(instrument, out data);

        // Create a new entry if none exists.
        if (data == null)
        {
          data = new InstrumentData(instrument);
          m_DataObjects.Add(instrument, data);
        }
      }

      return data;
    }

    /// <summary>
    /// If there is data for the old instrument,
    /// change the name of the instrument, while still keeping data the same.
    /// </summary>
    public bool Rename(String oldName, String newName)
    {
      if (String.IsNullOrEmpty(oldName))
      {
        throw new ArgumentException(Properties.Resources.ErrorEmptyInstrumentName, "oldName");
      }
      if (String.IsNullOrEmpty(newName))
      {
        throw new ArgumentException(Properties.Resources.ErrorEmptyInstrumentName, "newName");
      }

      InstrumentData data;
      m_DataObjects.TryGetValue(oldName, out data);

      // This comparison is ordinal and case-sensitive, so a rename that only changes case still
      // removes and re-adds the entry and updates the stored Name. True is returned whenever
      // oldName had data, even if nothing changed.
      if (data != null && oldName != newName)
      {
        m_DataObjects.Remove(oldName);
        data.Name = newName;
        m_DataObjects.Add(newName, data);
      }

      return (data != null);
    }

    /// <summary>
    /// Remove the data for this instrument, returning true on success,
    /// False if there is no data for instrument.
    /// </summary>
    public bool Remove(String instrument)
    {
      if (String.IsNullOrEmpty(instrument))
      {
        throw new ArgumentException(Properties.Resources.ErrorEmptyInstrumentName);
      }

      // The removed data is not disposed here.
      return m_DataObjects.Remove(instrument);
    }

    /// <summary>
    /// Remove all instrument data from this key store. 
    /// </summary>
    public void Clear()
    {
      // The entries are dropped without being disposed.
      m_DataObjects.Clear();
    }

    #region IEnumerable implementation

    public virtual IEnumerator<InstrumentData> GetEnumerator()
    {
      // This yields the live dictionary values. Adding, removing or renaming an instrument during
      // enumeration makes the enumerator throw.
      foreach (InstrumentData data in m_DataObjects.Values)
      {
        yield return data;
      }
    }

    System.Collections.IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<InstrumentData> System.Collections.Generic.IEnumerable<InstrumentData>.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    #endregion  IEnumerable implementation

    #region IDisposable Implementation
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Dispose all of the InstrumentData items in the collection.
        foreach (InstrumentData instrumentData in m_DataObjects.Values)
        {
          instrumentData.Dispose();
        }

        m_DataObjects.Clear();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion IDisposable Implementation

    #endregion Methods
  }
}
