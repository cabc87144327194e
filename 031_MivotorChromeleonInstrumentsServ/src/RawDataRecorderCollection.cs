/*
 * Keeps a lock-guarded list of raw data recorders of several kinds and answers lookups by
 * instrument, channel name and injection URL. Add, Remove and RemoveAll change the list under the
 * lock, then, outside it, may recount the non-audit-trail recorders of the affected instrument and
 * send that count through the dispatcher as a "SetRecordingChannelCount" message. Add also
 * publishes the recorder's start event when the recorder is already recording. The dispatcher must
 * be assigned before recorders are added or removed, or no count is sent for those changes. Every
 * read and write of the list locks the list itself.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
  using Mivotor.InstrumentServerInterfaces;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;

  using Mivotor.Chromeleon.Data;
  using Mivotor.Chromeleon.Data.Exceptions;
  using Mivotor.Chromeleon.Instruments.Server.Bridge;
  using Mivotor.Chromeleon.RawData;

  internal class RawDataRecorderCollection : IEnumerable<RawDataRecorder>
  {
    /// <summary>
    /// Serves as both the store and the lock object; lookups scan it in insertion order, so the
    /// earliest matching recorder wins.
    /// </summary>
    private readonly List<RawDataRecorder> m_Recorders;
    /// <summary>
    /// Null until assigned; while null, Add, Remove and RemoveAll skip sending recorder counts.
    /// </summary>
    private RawDataStorageCommandDispatcher m_ExecToRawDataStorageThreadDispatcher;

    public RawDataRecorderCollection()
    {
      this.m_Recorders = new List<RawDataRecorder>();
    }

    internal RawDataStorageCommandDispatcher ExecToRawDataStorageThreadDispatcher
    {
      get { return this.m_ExecToRawDataStorageThreadDispatcher; }
      set { this.m_ExecToRawDataStorageThreadDispatcher = value; }
    }

    /// <summary>
    /// Matches instrument names ignoring case and skips audit trail recorders. It is also what
    /// UpdateRecorderCount sends, so the count reflects the list at the moment of that call, not at
    /// the moment of the change.
    /// </summary>
    public int GetCountWithoutAuditTrailRecorder(string instrument)
    {
      if (string.IsNullOrEmpty(instrument))
      {
        throw new ArgumentException(Properties.Resources.ErrorEmptyInstrumentName);
      }

      lock (this.m_Recorders)
      {
        return this.m_Recorders.Count(recorder => !(recorder is AuditTrailRecorder) && instrument.Equals(recorder.Instrument, StringComparison.OrdinalIgnoreCase));
      }
    }

    public void Add(RawDataRecorder recorder)
    {
      if (recorder == null)
      {
        throw new ArgumentNullException("recorder");
      }

      // Uses the recorder's own InjectionUrl as the URL reported in the start event.
      this.Add(recorder, recorder.InjectionUrl);
    }

    public void Add(RawDataRecorder recorder, Uri injectionUrl)
    {
      if (recorder == null)
      {
        throw new ArgumentNullException("recorder");
      }

      // Only the list insertion is locked; the count message and the event below run after the
      // lock is released.
      lock (this.m_Recorders)
      {
        this.m_Recorders.Add(recorder);
      }

      // A recorder added in any state other than Recording is stored silently, with no count
      // update and no event, even when it is not an audit trail recorder.
      if (!(recorder is AuditTrailRecorder) && recorder.State == RawDataRecorderState.Recording)
      {
        if (this.m_ExecToRawDataStorageThreadDispatcher != null)
        {
          this.UpdateRecorderCount(recorder.Instrument);
        }

        if (EventMessageDispatcher.Instance != null)
        {
          EventProperties evt = new EventProperties(recorder.StartEventName, recorder.Instrument);
          // With a null URL the event's Injection stays unset.
          if (injectionUrl != null)
          {
            evt.Injection = injectionUrl.ToString();
          }

          // ReplicateId is nullable, so it is copied only when the injection carries one.
          if (recorder.Injection != null && recorder.Injection.ReplicateId != null)
          {
            evt.ReplicateId = recorder.Injection.ReplicateId.Value;
          }

          // The event carries the recorder name, which the lookups below treat as the channel
          // name.
          evt.AdditionalData = recorder.Name;

          EventMessageDispatcher.Instance.Publish(evt);
        }
      }
    }

    public bool Remove(RawDataRecorder recorder)
    {
      if (recorder == null)
      {
        throw new ArgumentNullException("recorder");
      }

      bool result;
      lock (this.m_Recorders)
      {
        // Returns false when the recorder is not in the list; in that case no count is sent.
        result = this.m_Recorders.Remove(recorder);
      }

      // Removing an audit trail recorder does not change the count, so no message is needed.
      if (result && !(recorder is AuditTrailRecorder) && this.m_ExecToRawDataStorageThreadDispatcher != null)
      {
        this.UpdateRecorderCount(recorder.Instrument);
      }

      return result;
    }

    public void RemoveAll(string instrumentName)
    {
      bool removed = false;

      if (string.IsNullOrEmpty(instrumentName))
      {
        throw new ArgumentException(Properties.Resources.ErrorEmptyInstrumentName);
      }

      lock (this.m_Recorders)
      {
        // Walks backwards so RemoveAt does not shift entries that are still to be visited. For
        // example, with matches at indices 0 and 2, index 2 is removed first and index 0 is still
        // valid.
        for (int i = this.m_Recorders.Count - 1; i >= 0; i--)
        {
          RawDataRecorder recorder = this.m_Recorders[i];
          if (recorder.Instrument.Equals(instrumentName, StringComparison.OrdinalIgnoreCase))
          {
            this.m_Recorders.RemoveAt(i);
            removed = true;
          }
        }
      }

      // Unlike Remove, RemoveAll sends a count even when only audit trail recorders were removed;
      // the count sent is then unchanged.
      if (removed && this.m_ExecToRawDataStorageThreadDispatcher != null)
      {
        this.UpdateRecorderCount(instrumentName);
      }
    }

    [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification = "Only one cast is done for each recorder.")]
    public SignalRecorder GetSignalRecorder(Uri injectionUrl, string channelName, string instrument)
    {
      // Decides which matching rule the loop uses: by instrument for transient URLs, by injection
      // URL otherwise.
      bool isTransientInjectionUrl = InstrumentDataItemUtilities.IsTransient(injectionUrl);

      if (channelName == null)
      {
        throw new ArgumentNullException("channelName");
      }

      // The instrument may be null only when a URL is given, because only the transient rule reads
      // it.
      if (instrument == null && injectionUrl == null)
      {
        throw new ArgumentNullException("instrument");
      }

      string upperChannelName = channelName.ToUpperInvariant();
      SignalRecorder result = null;
      lock (this.m_Recorders)
      {
        // Stops at the first hit. A name match on a recorder of another type yields null from the
        // "as" cast, so the scan continues past it.
        for (int i = 0; result == null && i < this.m_Recorders.Count; i++)
        {
          RawDataRecorder recorder = this.m_Recorders[i];
          // Transient case: the recorder's injection is ignored, and name plus instrument decide
          // the match.
          if (isTransientInjectionUrl)
          {
            if ((recorder.Name.ToUpperInvariant() == upperChannelName)
                && (recorder.Instrument.Equals(instrument, StringComparison.OrdinalIgnoreCase)))
            {
              result = recorder as SignalRecorder;
            }

            continue;
          }

          // The URLs are compared as strings ignoring case, and recorders without an injection
          // never match.
          if (recorder.Name.ToUpperInvariant() == upperChannelName
              && recorder.Injection != null
              && injectionUrl.ToString().Equals(recorder.Injection.Url.ToString(), StringComparison.OrdinalIgnoreCase))
          {
            result = recorder as SignalRecorder;
          }
        }
      }

      return result;
    }

    public IList<SingleSignalData> GetSignals(string instrument)
    {
      IList<SingleSignalData> result = new List<SingleSignalData>();
      if (string.IsNullOrEmpty(instrument))
      {
        throw new StringArgumentNullOrEmptyException("instrument");
      }

      lock (this.m_Recorders)
      {
        foreach (RawDataRecorder recorder in this.m_Recorders)
        {
          SignalRecorder signalRecorder = recorder as SignalRecorder;
          if (signalRecorder != null && instrument.Equals(signalRecorder.Instrument, StringComparison.OrdinalIgnoreCase))
          {
            SingleSignalData signalData = new SingleSignalData(recorder.Name, recorder.InjectionUrl);
            ISignalMetadata signalMetadata = signalRecorder.Writer.Metadata;
            // Any state other than Recording is reported as Recorded.
            signalData.State = (signalRecorder.State == RawDataRecorderState.Recording) ? SignalState.StillRecording : SignalState.Recorded;
            signalData.TimeUnit = signalMetadata.TimeAxis.Unit;
            signalData.SignalUnit = signalMetadata.SignalAxis.Unit;
            result.Add(signalData);
          }
        }
      }

      return result;
    }

    [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification = "Only one cast is done for each recorder.")]
    public SpectralFieldRecorder GetSpectralFieldRecorder(Uri injectionUrl, string channelName, string instrument)
    {
      // Same matching rules as GetSignalRecorder, but it yields only spectral field recorders.
      bool isTransientInjectionUrl = InstrumentDataItemUtilities.IsTransient(injectionUrl);

      if (channelName == null)
      {
        throw new ArgumentNullException("channelName");
      }

      if (instrument == null && injectionUrl == null)
      {
        throw new ArgumentNullException("instrument");
      }

      string upperChannelName = channelName.ToUpperInvariant();
      SpectralFieldRecorder result = null;
      lock (this.m_Recorders)
      {
        for (int i = 0; result == null && i < this.m_Recorders.Count; i++)
        {
          RawDataRecorder recorder = this.m_Recorders[i];
          if (isTransientInjectionUrl)
          {
            if ((recorder.Name.ToUpperInvariant() == upperChannelName)
                && (recorder.Instrument.Equals(instrument, StringComparison.OrdinalIgnoreCase)))
            {
              result = recorder as SpectralFieldRecorder;
            }

            continue;
          }

          if (recorder.Name.ToUpperInvariant() == upperChannelName
              && recorder.Injection != null
              && injectionUrl.ToString().Equals(recorder.Injection.Url.ToString(), StringComparison.OrdinalIgnoreCase))
          {
            result = recorder as SpectralFieldRecorder;
          }
        }
      }

      return result;
    }

    public IList<SingleSpectralFieldData> GetSpectralFields(string instrument)
    {
      List<SingleSpectralFieldData> result = new List<SingleSpectralFieldData>();
      if (string.IsNullOrEmpty(instrument))
      {
        throw new StringArgumentNullOrEmptyException("instrument");
      }
      
      lock (this.m_Recorders)
      {
        // The filter guarantees that the "as" cast below never yields null.
        foreach (RawDataRecorder recorder in this.m_Recorders.Where(r => r is SpectralFieldRecorder && r.Instrument.Equals(instrument, StringComparison.OrdinalIgnoreCase)))
        {
          SingleSpectralFieldData spectralFieldData = new SingleSpectralFieldData(recorder.Name, recorder.InjectionUrl);
          SpectralFieldRecorder spectralFieldRecorder = recorder as SpectralFieldRecorder;
          ISpectralFieldMetadata metadata = spectralFieldRecorder.Writer.Metadata;
          spectralFieldData.State = (spectralFieldRecorder.State == RawDataRecorderState.Recording) ? SignalState.StillRecording : SignalState.Recorded;
          spectralFieldData.TimeUnit = metadata.TimeAxis.Unit;
          spectralFieldData.ScanUnit = metadata.ScanAxis.Unit;
          spectralFieldData.SignalUnit = metadata.SignalAxis.Unit;
          // The spectrum count is read from the writer at call time, so it can still grow for a
          // recorder that is still recording.
          spectralFieldData.TotalSpectraCount = spectralFieldRecorder.Writer.SpectrumCount;
          result.Add(spectralFieldData);
        }
      }

      return result;
    }

    public MSRecorder GetMSRecorder(Uri injectionUrl, string instrument)
    {
      bool isTransientInjectionUrl = InstrumentDataItemUtilities.IsTransient(injectionUrl);

      if (instrument == null && injectionUrl == null)
      {
        throw new ArgumentNullException("instrument");
      }

      MSRecorder result;
      lock (this.m_Recorders)
      {
        if (isTransientInjectionUrl)
        {
          // Transient case: returns the first MS recorder for the instrument, whatever its
          // injection. FirstOrDefault gives null when nothing matches, and the cast passes that
          // null through.
          result = (MSRecorder)this.m_Recorders.FirstOrDefault(recorder => recorder is MSRecorder && recorder.Instrument.Equals(instrument, StringComparison.OrdinalIgnoreCase));
        }
        else
        {
          result = (MSRecorder)this.m_Recorders.FirstOrDefault(recorder => 
            recorder is MSRecorder 
            && recorder.Injection != null 
            && injectionUrl.ToString().Equals(recorder.Injection.Url.ToString(), StringComparison.OrdinalIgnoreCase));
        }
      }

      return result;
    }

    internal AuditTrailRecorder GetAuditTrailRecorder(string instrument)
    {
      AuditTrailRecorder result = null;
      if (string.IsNullOrEmpty(instrument))
      {
        throw new ArgumentException(Properties.Resources.ErrorEmptyInstrumentName);
      }

      lock (this.m_Recorders)
      {
        // A recorder of another kind for the same instrument yields null from the cast, so the
        // scan goes on until it finds an audit trail recorder or reaches the end.
        for (int i = 0; result == null && i < this.m_Recorders.Count; i++)
        {
          RawDataRecorder recorder = this.m_Recorders[i];
          if (instrument.Equals(recorder.Instrument, StringComparison.OrdinalIgnoreCase))
          {
            result = recorder as AuditTrailRecorder;
          }
        }
      }

      return result;
    }

    internal IList<AuditTrailRecorder> GetAuditTrailRecorders()
    {
      // Returns a new list, so callers can iterate it without holding the lock.
      List<AuditTrailRecorder> result = new List<AuditTrailRecorder>();

      lock (this.m_Recorders)
      {
        foreach (RawDataRecorder recorder in this.m_Recorders)
        {
          AuditTrailRecorder auditTrailRecorder = recorder as AuditTrailRecorder;
          if (auditTrailRecorder != null)
          {
            result.Add(auditTrailRecorder);
          }
        }
      }

      return result;
    }
    
    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    IEnumerator<RawDataRecorder> IEnumerable<RawDataRecorder>.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    /// <summary>
    /// The lock is taken on the first MoveNext and held until the enumeration ends or the
    /// enumerator is disposed, so Add and Remove on other threads wait meanwhile. Calling Add or
    /// Remove inside such a loop on the same thread re-enters the lock, and the list then throws
    /// InvalidOperationException on the next step.
    /// </summary>
    public virtual IEnumerator<RawDataRecorder> GetEnumerator()
    {
      lock (this.m_Recorders)
      {
        foreach (RawDataRecorder item in this.m_Recorders)
        {
          yield return item;
        }
      }
    }

    /// <summary>
    /// For example, two recording signal recorders and one audit trail recorder for the same
    /// instrument give a Count parameter of 2. Callers check the dispatcher for null first, because
    /// this method uses it directly.
    /// </summary>
    private void UpdateRecorderCount(string instrument)
    {
      int recorderCount = this.GetCountWithoutAuditTrailRecorder(instrument);

      InstrumentServerMessage setRecCount = new InstrumentServerMessage("SetRecordingChannelCount", instrument);
      setRecCount.SetParameter("Count", recorderCount);
      this.m_ExecToRawDataStorageThreadDispatcher.Send(setRecCount);
    }
  }
}
