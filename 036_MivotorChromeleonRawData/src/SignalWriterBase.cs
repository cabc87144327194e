namespace Mivotor.Chromeleon.RawData
{
  using Mivotor.Chromeleon.RawData.Properties;
  using System;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.Globalization;
  using System.IO;

  /// <summary>
  /// A base class for signal writers that share common properties.
  /// </summary>
  /// <remarks>
  /// Initializes members and sets default property values. The signal stream is also initialized.
  /// </remarks>
  /// <remarks>
  /// <see cref="AppendHoldPeriod"/> should be used to extend an open signal and <see cref="AppendedPoint"/> should
  /// be used to observe new data points that where added to the signal.
  /// 
  /// A <see cref="SignalWriterBase"/> can work in either of two modes: Either the data points are added to a
  /// (user defined) stream, or the data is cached in an internal memory stream and can be disposed of when
  /// no observers are registered. In the previous version of this class these modes were defined by a constant
  /// named PointStreamIsInputStream. However, this constant is no longer used but its value is the default
  /// value of the settable <see cref="CloseStreamTogetherWithSignal"/> property.
  /// If set to true the user defined stream will be closed together with the signal (ie. on a call to
  /// <see cref="Close"/>). Otherwise the user must ensure that the stream is closed after creation of the signal
  /// is completed.
  ///
  /// Reading signal header block from the point stream is not thread-safe.
  /// </remarks>
  public abstract class SignalWriterBase : IDisposable
  {
    #region constant fields

    /// <summary>
    /// Defines a maximum number of points in each signal (even those spanning multiple files).
    /// Any attempt to add more points to the signal will cause an exception.
    /// </summary>
#pragma warning disable 1591
    public const int MaxPointCount = 9000000;
#pragma warning restore 1591

    #endregion constant fields

    #region common fields

    /// <summary>
    /// The signal's metadata. A very important field as it contains all information pertinent to the signal.
    /// </summary>
    /// <remarks>
    /// Is set initially with some special minimum, maximum and count values that do not make sense but when they do
    /// not change in the writer's life-time mark the signal is empty.
    /// </remarks>
    private SignalMetadata m_Metadata;

    /// <summary>
    /// The GUID identifying the injection the signal belongs to. If a signal is to be bound to a block or a page,
    /// it must be associated with the same injection.
    /// </summary>
    private Guid m_InjectionId;

    /// <summary>
    /// This is where the data points are stored.
    /// </summary>
    /// <remarks>
    /// If this stream is external (i.e. on disk or in the memory) then the stream will be closed in the
    /// This usage of this field remains with no change even when AppendedPoint event is in use.
    /// <see cref="SignalWriterBase.Close()"/> method but within a <code>try</code> block.
    /// </remarks>
    private Stream m_DataPointStream;

    /// <summary>
    /// Whether the header that must be written once per signal (and not for each data block) was already written to
    /// the data point stream.
    /// It must be written before the first data block header. It cannot be written later than with the first
    /// data block header.
    /// It becomes true as soon as it is written. It is declared written even when not actually written if all
    /// observers of the <code>FinishedDataBlock</code> event become unregistered during an invocation of this event.
    /// It gets false in the constructor and cannot become false afterwards.
    /// </summary>
    private bool m_SignalHeaderWritten;

    #endregion common fields

    #region events

    /// <summary>
    /// Event handler that is triggered right after the signal has added a new point. It is triggered even for the
    /// first point of each new block (even if no other points are added for this new block).
    /// </summary>
    private event EventHandler<AppendedPointEventArgs> m_AppendedPointEvent;

    /// <summary>
    /// Event handler that is triggered right after the currently added points were finished with a new block header.
    /// It cannot happen that a block is finished without any data point added. A block is also finished when the
    /// whole signal is finished.
    /// </summary>
    private event EventHandler<EventArgs> m_FinishedDataBlockEvent;

    #endregion events

    /// <summary>
    /// Whether the point stream is to be closed when the signal is closed. This value is only used if the signal is
    /// not closed through calling Close explicitly but is closed when disposing.
    /// Default is true except for <see cref="SignalWriter"/>.
    /// </summary>
    private bool m_CloseStreamTogetherWithSignal = true;

    #region constructors

    /// <summary>
    /// Initializes a new instance that is not associated with any Signal object.
    /// The creationMetadata must contain a nonzero non-empty Injection ID because no Signal object is created.
    /// If a signal is to be added in the end to an AddressBookedResultFile, the injection certainly exists in the
    /// result file and its GUID should be passed in this case.
    /// </summary>
    /// <param name="creationMetadata">Describes the signal to create.</param>
    /// <param name="injectionId">The ID of the injection the signal is associated with.</param>
    protected SignalWriterBase(SignalCreationMetadata creationMetadata, Guid injectionId)
    {
      if (creationMetadata == null)
      {
        throw new ArgumentNullException("creationMetadata");
      }

      try
      {
        // Any exception from building the metadata surfaces as an ArgumentException, with the
        // cause kept as inner exception.
        this.m_Metadata = new SignalMetadata(creationMetadata);
      }
      catch (Exception e)
      {
        throw new ArgumentException(Resources.ErrorSignalMetadataNotComplete, e);
      }

      // Unlike the SignalMetadata constructors, an empty injection ID is not rejected here.
      this.m_InjectionId = injectionId;
      this.InitialiseMembersAndCheckMetadata();
    }

    /// <summary>
    /// Initializes a new instance with local in-memory storage and associates the new instance with a signal.
    /// </summary>
    /// <param name="metadata">The metadata to use.</param>
    /// <param name="injectionId">The ID of the injection the signal is associated with.</param>
    protected SignalWriterBase(SignalMetadata metadata, Guid injectionId)
      : this(metadata, injectionId, null)
    {
    }

    /// <summary>
    /// Initializes a new instance with storage in a stream and associates the new instance with a signal.
    /// </summary>
    /// <param name="metadata">The metadata to use.</param>
    /// <param name="injectionId">The ID of the injection the signal is associated with.</param>
    /// <param name="target">The stream on which to operate. Resets the stream.</param>
    protected SignalWriterBase(SignalMetadata metadata, Guid injectionId, Stream target)
    {
      if (metadata == null)
      {
        throw new ArgumentNullException("metadata");
      }

      // Guid.Empty is rejected; the ID is written into the signal header.
      if (injectionId == Guid.Empty)
      {
        throw new ArgumentException(Resources.ErrorInjectionIDEmpty);
      }

      // The caller's metadata object is kept by reference. CheckAndInit then resets its count,
      // ranges, steps and IsFinished, so the caller's values are overwritten.
      this.m_Metadata = metadata;
      this.m_InjectionId = injectionId;
      // May be null when the two-argument constructor is used; InitialiseMembersAndCheckMetadata
      // then creates a MemoryStream.
      this.m_DataPointStream = target;
      this.InitialiseMembersAndCheckMetadata();
    }

    /// <summary>
    /// Since the signal Writer may work with external streams that need to be properly disposed of,
    /// this class declares its destructor.
    /// </summary>
    ~SignalWriterBase()
    {
      // Passes false: the managed stream is not touched, and errors from Close are only traced.
      this.Dispose(false);
    }

    #endregion

    #region public properties

    /// <summary>
    /// Gets the codec that encodes the data points and writes them to the stream.
    /// </summary>
    protected internal abstract DataPointCodec Codec
    {
      get;
    }

    /// <summary>
    /// Whether the signal is open, i.e. new points can be added to the end of it.
    /// </summary>
    /// <remarks>
    /// Returns whether the signal is still open. The signal is left open when a signal from an existing file is
    /// extended with some more points, or when a signal is finished with an empty block. Then yet a new point needs
    /// to be added or a new signal header needs to be written.
    /// However, if this property is set to false, adding new points is disallowed because the stream attached to this
    /// instance is being closed or disposed of.
    /// </remarks>
    public bool IsOpen
    {
      get
      {
        // A null Codec counts as closed even while IsFinished is false, so Close and Dispose then
        // skip all writing.
        return (this.m_Metadata != null) && (this.m_Metadata.IsFinished == false) && (this.Codec != null);
      }

      protected set
      {
        // Writes through to the metadata. m_Metadata is never null after construction, because
        // both constructors reject null.
        this.m_Metadata.IsFinished = !value;
      }
    }

    /// <summary>
    /// Gets the name of the signal channel. Each Injection has one or more signal channels.
    /// Each signal channel in an injection has a unique channel name.
    /// See class <see cref="SignalMetadata"/> for naming rules.
    /// </summary>
    public string ChannelName
    {
      get
      {
        return this.m_Metadata.ChannelName;
      }
    }

    /// <summary>
    /// The number of data points of the signal.
    /// </summary>
    public int DataPointCount
    {
      get { return this.m_Metadata.DataPointCount; }
    }

    /// <summary>
    /// Whether the first data point is already added.
    /// </summary>
    public bool AddedFirstPoint
    {
      get
      {
        return (this.m_Metadata.DataPointCount > 0) ? true : false;
      }
    }

    /// <summary>
    /// The time of the last data point. Zero if not AddedFirstPoint.
    /// </summary>
    public double LastTime
    {
      // Before the first point this reads the Double.MinValue stored by CheckAndInit, so check
      // AddedFirstPoint first.
      get { return this.m_Metadata.TimeAxis.Max; }
    }

    /// <summary>
    /// Gets a copy of the signal's metadata.
    /// </summary>
    /// <remarks>
    /// Returns a copy of the signal's metadata as at some given time. This copy is independent of the original object
    /// and will not change together with its time axis, range, etc.
    /// This property may be called even when no data point was added yet.
    /// </remarks>
    public ISignalMetadata Metadata
    {
      // Returns the live metadata instance, not a copy, so values read through it keep changing as
      // points are appended. Use MetadataClone for a snapshot.
      get { return this.m_Metadata; }
    }

    /// <summary>
    /// The GUID identifying the associated injection. The value becomes known when the signal's container is known,
    /// ie. when the signal is added to an injection.
    /// So it is up to the user to set it before finishing the signal. If he tries to do so afterwards,
    /// an exception is thrown.
    /// </summary>
    public Guid InjectionId
    {
      get
      {
        return this.m_InjectionId;
      }

      protected set
      {
        this.m_InjectionId = value;
      }
    }

    /// <summary>
    /// Gets the encoding used for data points in the stream.
    /// </summary>
    /// <remarks>
    /// Can be used as an argument when instantiating a <see cref="SignalExtension"/> to extend this signal with new
    /// points.
    /// </remarks>
    public DataPointEncoding PointEncoding
    {
      get { return this.Codec.PointEncoding; }
    }

    /// <summary>
    /// The total length of the data contained in the stream.
    /// </summary>
    public long DataPointStreamLength
    {
      get
      {
        if (this.m_DataPointStream == null)
        {
          return 0;
        }
        else if (m_DataPointStream.CanRead)
        {
          return m_DataPointStream.Length;
        }
        else
        {
          return DataPointStreamByteArray().Length;
        }
      }
    }

    /// <summary>
    /// Exposes <see cref="m_DataPointStream"/> internally to the signal manager.
    /// </summary>
    internal Stream DataPointStream
    {
      get { return this.m_DataPointStream; }
    }

    /// <summary>
    /// Whether the data point stream currently has an open data block.
    /// </summary>
    public bool HasOpenDataBlock
    {
      get
      {
        return this.Codec != null && Codec.HasOpenBlock;
      }
    }

    /// <summary>
    /// Has the signal header block already been written?
    /// </summary>
    protected bool SignalHeaderWritten
    {
      get { return m_SignalHeaderWritten; }
    }

    /// <summary>
    /// Whether the point stream is to be closed when the signal is closed. This value is only used if the signal is
    /// not closed through calling Close explicitly but is closed when disposing.
    /// Default is true.
    /// </summary>
    public bool CloseStreamTogetherWithSignal
    {
      get { return m_CloseStreamTogetherWithSignal; }
      set { m_CloseStreamTogetherWithSignal = value; }
    }

    #endregion

    #region events

    /// <summary>
    /// Event raised right after a new point is added.
    /// </summary>
    public event EventHandler<AppendedPointEventArgs> AppendedPoint
    {
      add { this.m_AppendedPointEvent += value; }
      remove { this.m_AppendedPointEvent -= value; }
    }

    /// <summary>
    /// Raises the <see cref="AppendedPoint"/> event.
    /// </summary>
    /// <param name="point">The point that was added.</param>
    void RaiseAppendedPointEvent(DataPoint point)
    {
      // Copied to a local so that a handler removed on another thread between the null test and
      // the call cannot cause a null invocation.
      EventHandler<AppendedPointEventArgs> handler = this.m_AppendedPointEvent;
      if (handler != null)
      {
        handler(this, new AppendedPointEventArgs(point));
      }
    }

    /// <summary>
    /// Event raised every time the current data block is closed.
    /// </summary>
    public event EventHandler<EventArgs> FinishedDataBlock
    {
      add { this.m_FinishedDataBlockEvent += value; }
      remove { this.m_FinishedDataBlockEvent -= value; }
    }

    /// <summary>
    /// Raises the <see cref="FinishedDataBlock"/> event.
    /// </summary>
    void RaiseFinishedDataBlockEvent()
    {
      EventHandler<EventArgs> handler = this.m_FinishedDataBlockEvent;
      if (handler != null)
      {
        handler(this, new EventArgs());
      }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Appends a hold period to the end of the signal.
    /// It does not have to be added immediately before finishing the signal but can be added in the middle of it.
    /// </summary>
    /// <param name="holdPeriod">The period to append to the signal as a hold (pause) time.</param>
    public void AppendHoldPeriod(HoldPeriod holdPeriod)
    {
      this.m_Metadata.AddHoldPeriod(holdPeriod);
    }

    /// <summary>
    /// Gets a clone of the write-able metadata.
    /// </summary>
    /// <returns> A deep-copy of the metadata. </returns>
    public SignalMetadata MetadataClone()
    {
      return this.m_Metadata.Clone() as SignalMetadata;
    }

    /// <summary>
    /// Returns a byte array of the underlying data point stream.
    /// Does not close the data point stream.
    /// </summary>
    /// <remarks>
    /// Since this method operates on the write-enabled stream m_DataPointStream without locking it,
    /// it must be invoked only after the signal has been closed.
    /// </remarks>
    /// <returns>
    /// The byte array of the underlying data point stream. Returns null if the data point stream is an external
    /// stream or if the data point stream is in a state preventing a byte array to be written.
    /// </returns>
    public byte[] DataPointStreamByteArray()
    {
      if (m_DataPointStream == null)
      {
        return null;
      }

      byte[] raw;

      // If stream is a memory stream, we can just call the toArray method to get the array.
      MemoryStream memStream = m_DataPointStream as MemoryStream;

      if (memStream != null)
      {
        // ToArray returns the whole content regardless of Position and still works after the
        // MemoryStream is closed.
        raw = memStream.ToArray();
      }
      else
      {
        // Otherwise, we can only call this method if the stream is a seekable read-enabled stream.
        int pointsLength = Convert.ToInt32(this.m_DataPointStream.Length);
        // A length above int.MaxValue (2,147,483,647 bytes) makes Convert.ToInt32 above throw
        // OverflowException.
        raw = this.BytesOfOpenDataPointStream(0, pointsLength);
      }

      return raw;
    }

    /// <summary>
    /// Returns associated data point stream as a byte array.
    /// Works only if the stream is seek-enabled.
    /// </summary>
    /// <param name="startPosition">The position to start the copy operation.</param>
    /// <param name="count">The number of points.</param>
    /// <returns>Byte array of associated data point stream starting with the position startPosition.</returns>
    public byte[] DataPointStreamBytes(long startPosition, int count)
    {
      byte[] raw;
      if (m_DataPointStream != null)
      {
        // Readable, seekable streams are read in place. Otherwise the bytes come from
        // DataPointStreamByteArray, which covers a closed MemoryStream.
        if (m_DataPointStream.CanRead && m_DataPointStream.CanSeek)
        {
          raw = this.BytesOfOpenDataPointStream(startPosition, count);
        }
        else
        {
          raw = this.BytesOfClosedDataPointStream(startPosition, count);
        }
      }
      else
      {
        raw = null;
      }

      return raw;
    }
    
    /// <summary>
    /// Resets the stream thus removing all data points from it.
    /// </summary>
    public void ResetStream()
    {
      // Refused while a block is open, because that block's header is already in the current
      // stream. The replaced stream is not disposed here.
      if (this.HasOpenDataBlock)
      {
        throw new InvalidOperationException(Resources.ErrorInvalidOperationWithOpenBlock);
      }

      // Preconditions for the next line are satisfied, so it saves making sure that we have a memory stream prior to
      // using Set.
      // We can rely on the preconditions working because we are within the code of this class and can manage all
      // fields to ensure their validity, unlike when working with public methods.
      m_DataPointStream = new MemoryStream();

      // Get a binary writer and use it to create a new stream attachment for the helper classes.
      BinaryWriter writer = this.Codec.Attach(new BinaryWriter(m_DataPointStream));

      // We don't need the writer anymore because it now reflects the changes to the memory stream that we want so we
      // can close it.
      writer.Close();
    }

    /// <summary>
    /// Removes a data point stream from the wrapper and returns it to the caller.
    /// The stream is either closed by the caller or is not owned at all but owned by other objects.
    /// </summary>
    /// <remarks>This method assumes that it is only called from previously checked methods that guarantee for a
    /// consistent state of the object.
    /// </remarks>
    /// <returns>The wrapped stream that now is detached.</returns>
    public Stream DetachStream()
    {
      // Once detached, Dispose no longer disposes the stream, DataPointStreamByteArray returns
      // null and DataPointStreamLength returns 0. The caller takes over ownership.
      Stream detachedOutput = m_DataPointStream;
      m_DataPointStream = null;
      if (this.Codec != null)
      {
        this.Codec.DetachStream();
      }

      return detachedOutput;
    }

    /// <summary>
    /// Forcibly finishes the active data block without adding any more points. No harm otherwise if called.
    /// </summary>
    public virtual void FinishDataBlock()
    {
      // FinishedDataBlock is always raised, even when no block was open.
      this.Codec.FinishDataBlock();
      this.RaiseFinishedDataBlockEvent();
    }

    /// <summary>
    /// Forcibly starts a new data block. It is finished when the next data block is created with another call to this
    /// method.
    /// No other points are added to the current block. No effect if there is no current block.
    /// </summary>
    public virtual void StartNewDataBlock()
    {
      // Finishing an open block raises FinishedDataBlock before the new block header is written.
      if (this.HasOpenDataBlock)
      {
        FinishDataBlock();
      }
      else if (SignalHeaderWritten == false)
      {
        WriteSignalHeader();
      }

      WriteDataBlockHeader();
    }

    /// <summary>
    /// Flushes all data to the stream. This makes sure that the current data block header will not contain a wrong
    /// number of data points. And if there are no open data blocks and the signal header has not been written yet,
    /// the signal header is written and a new empty data block is opened when there are further data points to be
    /// added. This is the default behaviour of this method in its base implementation, because the data point stream
    /// can only be added to, and does never need to be changed.
    /// However, the default behaviour might differ in inheriting classes that have other requirements. Open data
    /// blocks must be closed when they have at least one data point associated.
    /// </summary>
    public virtual void Flush()
    {
      // Does nothing when no block is open and the signal header is already written.
      if (HasOpenDataBlock)
      {
        FinishDataBlock();
      }
      else if (SignalHeaderWritten == false)
      {
        // FinishedDataBlock is raised below even though only the signal header was written and no
        // block was closed.
        WriteSignalHeader();
        RaiseFinishedDataBlockEvent();
      }
    }

    /// <summary>
    /// Closes the signal optionally writing to a stream with no new data block (will cause no data block header to be
    /// written) or with an empty data block (block header will specify a zero points count). After closing the instance
    /// cannot be used any more. It is also actually disposed of, releasing all resources.
    /// </summary>
    /// <exception cref="SignalException">The signal cannot be completed for technical reasons. Add an InnerException
    /// providing details.</exception>
    /// <exception cref="ArgumentException">
    /// If the metadata is not set or is incomplete.
    /// </exception>
    public virtual void Close()
    {
      // A second Close only traces a warning. IsOpen is also false when Codec returns null, so
      // such a writer is never closed here.
      if (IsOpen == false)
      {
        Trace.TraceWarning("SignalWriterBase.Close called for an already closed signal.");
        return;
      }

      try
      {
        // There are three different cases regarding the data point stream:
        //   1. It exists, it reflects the signal to be written. The signal is not written and open.
        //   2. It exists, is empty, and stream manipulation was attempted (scenario for the constructors that get a
        //   target stream logic) The signal is not written and open.
        //   3. It exists but registrations to all signal notifications were cancelled so it has not been filled.
        //   The signal is written and open.
        //
        // Also note the following:
        //   a) If the stream is to be left open for consumption (the CloseStreamTogetherWithSignal property is
        //   false), it will remain open either when the signal is finished with an empty block, or when adding
        //   points to an existing signal to be then extended.
        //   b) If the stream is closed for consumption, it might have already been closed through registering an
        //   event handler (as long as the event wasn't actually fired yet) instead of using the Finish method.
        // If a new block is added, it can never be empty.
        if (this.SignalHeaderWritten && this.AddedFirstPoint)
        {
          // case 1. The data is currently being written but it is otherwise ok. The signal and block headers are
          // already written, so all we need to do is to close everything properly.
          // The block header might not yet have been written if the block was created but points weren't yet added to
          // it. For more information see CheckAndPrepareToWrite() description.
          // NoOp.
        }
        else
        {
          // cases 2 or 3
          if (!HasOpenDataBlock)
          {
            // The data blocks could have been closed programmatically before if we are in case 1.
            // Ensure a signal header is written for this stream, since it will otherwise be unusable when read back.
            if (!SignalHeaderWritten)
            {
              WriteSignalHeader();
            }

            // Write an empty block header. Since we are in cases 2 or 3, the writer always writes a header when the
            // signal wasn't written yet.
            WriteDataBlockHeader();
          }
        }

        // Flush finishes whatever block is open, including the empty one whose header was just
        // written above.
        Flush();
      }
      catch (Exception e)
      {
        // Any failure is rethrown as SignalException carrying the channel name, with the original
        // as inner exception. The finally block still runs.
        string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSignalCannotBeCompletedFormat,
          this.m_Metadata.ChannelName);
        throw new SignalException(message, e);
      }
      finally
      {
        // This runs even when Close failed, so a writer that could not be closed is still marked
        // finished. A later Dispose then sees IsOpen false and does not call Close a second time.
        this.IsOpen = false;
        // On a normal close, Flush has already raised FinishedDataBlock for the last block.
        // Observers can therefore receive this event twice during one Close.
        this.RaiseFinishedDataBlockEvent();

        // CloseStreamTogetherWithSignal is read on every Close, explicit calls included, not only
        // when Close comes from Dispose.
        if (this.Codec != null && this.CloseStreamTogetherWithSignal == true)
        {
          this.Codec.Close();
        }
      }
    }

    #endregion

    #region public overrides

    /// <summary>
    /// Writes the data block header. If a data point has already been added, it can still be
    /// retro-fitted for the new block. The data point stream must support reading to allow this to happen.
    /// </summary>
    protected virtual void WriteDataBlockHeader()
    {
      this.Codec.WriteBlockHeader();
    }

    /// <summary>
    /// Checks whether the new data point is acceptable and starts a new data block and/or writes the signal header
    /// if this is the first data block of the signal.
    /// </summary>
    /// <param name="point">The point to check and to prepare for being written.</param>
    [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly",
      Justification = "CheckPoint is a correct verb + object pair.")]
    protected virtual void CheckPointAndPrepareToWrite(DataPoint point)
    {
      // 1 - pre-conditions
      CheckNewPoint(point);

      // preconditions 1 and 2 satisfied from this point on.
      // However, there are two cases about the current state:
      // 1/ AddPoint isn't called from the first time => Warped point data are already retro-fit for the block header.
      // 2/ AddPoint is being called for the first time => This is a special case since a signal block is expected to
      //    have at least one point. In this case, there is no open data block.
      //    a) If this is the first block ever to be created for the signal, then the related signal header is
      //       also missing, so write it first.
      //    b) Whether the signal header is missing or not, write an initial block header with zero for points count
      //       since the actual count is unknown.
      //    The WriteBlockHeader method sets the signal header to written if it wasn't already written.
      //    In the future, each time AddPoint is called, the retro-fit process takes care of updating the actual
      //    points count on the block.
      if (this.HasOpenDataBlock == false)
      {
        // An open block implies the signal header is already written, so the header is only
        // checked when no block is open.
        if (SignalHeaderWritten == false)
        {
          WriteSignalHeader();
        }

        // The block header is written before the point is encoded, so the first point of a new
        // block always finds an open block.
        WriteDataBlockHeader();
      }
    }

    /// <summary>
    /// Checks the point to add to the signal.
    /// </summary>
    /// <param name="point">The point to check.</param>
    protected virtual void CheckNewPoint(DataPoint point)
    {
      // The first point is accepted with any time; only later points are checked against the last
      // time and the capacity.
      if (this.AddedFirstPoint == true)
      {
        // the case of the first line is handled in PerformPostAppendPointProcessing because only at that time the
        // metadata is properly set for the first time.
        // no invalid point must have been added (all points must be sorted already added).
        if (point.X <= this.m_Metadata.TimeAxis.Max)
        {
          // Equal times are rejected too, so time must strictly increase. The culture's list
          // separator is passed into the message together with X and Y.
          string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
          string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorPointTimeBeforeLastPointFormat,
            point.X, separator, point.Y, this.m_Metadata.TimeAxis.Max);
          throw new ArgumentOutOfRangeException("point", message);
        }

        // no point is allowed if the last point was the maximum point count.
        // alternatively, we could accept it and mark the object as not open, which would be more user friendly but
        // also more risky for caller because the behaviour would be unexpected.
        if (this.DataPointCount >= MaxPointCount)
        {
          // This is reached once 9,000,000 points are stored: the 9,000,000th point is still
          // accepted and the next one throws.
          string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorPointCountExceedsMaxFormat,
            MaxPointCount);
          throw new SignalException(message, RawDataErrorKind.PointCapacityReached);
        }
      }
    }

    /// <summary>
    /// Performs post-append operations for one point (the event raising and metadata update).
    /// In this base class, it updates the metadata and raises the event. In an implementing class either call base's
    /// method first and then proceed with the actual operations, or vice versa, else the base class operation will
    /// not take place at all.
    /// </summary>
    /// <param name="point">The data point which was just appended.</param>
    protected virtual void PerformPostAppendPointProcessing(DataPoint point)
    {
      // update the Metadata
      if (this.AddedFirstPoint == false)
      {
        this.m_Metadata.TimeAxis.Min = point.X;
        this.m_Metadata.TimeAxis.Max = point.X;

        this.m_Metadata.SignalAxis.Min = point.Y;
        this.m_Metadata.SignalAxis.Max = point.Y;

        // Step statistics need two points. After a single point, StepMin stays Double.MaxValue and
        // StepMax stays 0.
        this.m_Metadata.StepMin = Double.MaxValue;
        this.m_Metadata.StepMax = 0.0;

        this.m_Metadata.DataPointCount = 1;
      }
      else
      {
        // The step is always positive when the base CheckNewPoint ran, because it rejects a time
        // at or before the last one. The negative check below covers overrides that skip that
        // test. Example: points at 0.0, 0.5 and 1.5 give StepMin 0.5 and StepMax 1.0.
        double timeStep = point.X - this.m_Metadata.TimeAxis.Max;

        // no negative difference must have been added (all points must be sorted already added).
        if (timeStep < 0.0)
        {
          throw new SignalException(Resources.ErrorDataPointsNotSorted);
        }

        // We found a new min or max time step -> It has to be saved for warped signals
        if (timeStep < this.m_Metadata.StepMin)
        {
          this.m_Metadata.StepMin = timeStep;
        }

        if (timeStep > this.m_Metadata.StepMax)
        {
          this.m_Metadata.StepMax = timeStep;
        }

        this.m_Metadata.TimeAxis.Max = point.X;
        // else-if is enough because Min <= Max after the first point, so one value cannot be both
        // a new minimum and a new maximum.
        if (point.Y < this.m_Metadata.SignalAxis.Min)
        {
          this.m_Metadata.SignalAxis.Min = point.Y;
        }
        else if (point.Y > this.m_Metadata.SignalAxis.Max)
        {
          this.m_Metadata.SignalAxis.Max = point.Y;
        }

        this.m_Metadata.DataPointCount++;
      }

      // bug 1356: the event cannot be raised instead of the updating, because its consumer may wish to check the
      // properties Metadata -> UnitsAllocatedMin/Max and DataPointCount, for instance in the case of a FreeForm
      // signal linked to a FreeForm RT region.
      this.RaiseAppendedPointEvent(point);
    }

    /// <summary>
    /// Performs a cleanup or garbage collection operation, including closing the stream and removing all
    /// registered event handlers.
    /// </summary>
    /// <param name="disposing">Whether operations are to be performed for internal members or just internal ones.</param>
    protected virtual void Dispose(bool disposing)
    {
      try
      {
        if (this.IsOpen == true)
        {
          this.Close();
        }
      }
      catch (Exception ex)
      {
        Trace.TraceError(ex.Message);
        // Exceptions from Close reach the caller only through Dispose(). On the finalizer thread
        // they are only traced, because an exception thrown there would end the process.
        if (disposing)
        {
          throw;
        }
      }

      // Closing the stream we used for data point storage below.
      // But prevent output stream from being closed, which is stored in the member Codec.Writer.BaseStream property.
      if (disposing && m_DataPointStream != null && this.CloseStreamTogetherWithSignal)
      {
        // The stream is disposed only when CloseStreamTogetherWithSignal is true; DetachStream
        // also keeps a caller's stream out of this. The finalizer path skips it, since the stream may
        // already have been finalized.
        m_DataPointStream.Dispose();
      }
    }

    #endregion

    /// <summary>
    /// Disposes of all resources and unregisters all event handlers.
    /// If the signal is still open, then points that were previously added
    /// or prepared to be added can be lost.
    /// </summary>
    ///<example>
    ///The following examples can illustrate different ways to use the SignalWriterBase class.
    ///Here "target" is a writable stream where the data point data will be stored.
    ///<code>
    ///StreamReader source;
    ///
    ///public SignalWriter CreateSignalWriter(Stream target)
    ///{
    ///  SignalMetadata metadata = CreateMetadata(source);
    ///  Guid injectionID = Guid.NewGuid();
    ///  return new SignalWriter(metadata, injectionID, target);
    ///}
    ///
    ///private static void Method1(
    ///  Mivotor.Chromeleon.RawData.SignalWriterBase signal)
    ///{
    ///  using (signal)
    ///  {
    ///    // If things got wrong then the stream contains some partial signal
    ///    try
    ///    {
    ///      while(!source.EndOfStream)
    ///      {
    ///        DataPoint point = ReadPoint();
    ///        signal.AddPoint(point);
    ///      }
    ///      Trace.WriteLine("Data points transferred from source to target "
    ///        + "without errors");
    ///    }
    ///    catch (SignalException e)
    ///    {
    ///      Trace.WriteLine("Something went wrong during data point transfer "
    ///        + "between source and target: " + e.Message);
    ///    }
    ///  }
    ///}
    ///
    ///public static void Method2(
    ///  Mivotor.Chromeleon.RawData.SignalWriterBase signal,
    ///  EventHandler&lt;AppendedPointEventArgs&gt; writeTransactionEntry)
    ///{
    ///  // Register an append point event handler for creating transaction entries with more advanced data integrity.
    ///  // The entries are created after the data points were successfully written to the target.
    ///  signal.AppendedPoint +=  writeTransactionEntry;
    ///
    ///  // When using a try ... finally statement the signal will be finished
    ///  // even when an uncaught exception occurs, causing the stream to contain at least
    ///  // some partial data (but with original close tag). A use of the using statement
    ///  // could be preferable.
    ///  try
    ///  {
    ///    while(!source.EndOfStream)
    ///    {
    ///      DataPoint point = ReadPoint();
    ///      signal.AddPoint(point);
    ///    }
    ///  }
    ///  catch (SignalException e)
    ///  {
    ///    Trace.WriteLine("Something went wrong during data point transfer " +
    ///      "between source and target: " + e.Message);
    ///    // proper transaction data must be safely written, too.
    ///  }
    ///  finally
    ///  {
    ///    signal.CloseStreamTogetherWithSignal = true;
    ///    signal.Close();
    ///    signal.AppendedPoint -= writeTransactionEntry;
    ///  }
    ///
    ///  Trace.WriteLine("Data points transferred from source to target " +
    ///    "without errors");
    ///}
    ///
    ///public static void MethodN(
    ///  Mivotor.Chromeleon.RawData.SignalWriterBase signal,
    ///  EventHandler&lt;AppendedPointEventArgs&gt; writeTransactionEntry)
    ///{
    ///  // Create the signal, setting as many properties as needed.
    ///  // The target stream contains now the header but no points yet.
    ///
    ///  // Actual creation of transaction entries happens after the data point was successfully written.
    ///  signal.AppendedPoint += writeTransactionEntry;
    ///
    ///  try
    ///  {
    ///    // Read the points from the source and add them to the signal
    ///    // One by one. Write transaction entries along the fly.
    ///
    ///    signal.CloseStreamTogetherWithSignal = true;
    ///    signal.Close();
    ///  }
    ///  finally
    ///  {
    ///    signal.AppendedPoint -= writeTransactionEntry;
    ///  }
    ///
    ///  // The target stream contains now the header, all points and the trailer. It was also closed.
    ///}
    ///</code>
    ///</example>
    public void Dispose()
    {
      // If Dispose(true) rethrows, SuppressFinalize is skipped. The finalizer's later
      // Dispose(false) finds IsOpen already false (set in Close's finally block) and neither
      // closes nor disposes anything.
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    #region private stuff

    /// <summary>
    /// Initializes all fields in preparation for a new signal to be written.
    /// </summary>
    private void InitialiseMembersAndCheckMetadata()
    {
      // The metadata is checked and reset before IsOpen is set, because the IsOpen setter writes
      // into it.
      CheckAndInit(this.m_Metadata);
      this.IsOpen = true;

      // if we have no point stream stabilized yet, use a temp memory stream
      if (this.m_DataPointStream == null)
      {
        // Without a target stream, points go to an in-memory stream that this instance owns and
        // disposes.
        this.m_DataPointStream = new MemoryStream();
      }

      // the signal header must always be written when the object is created. It is logically the same as the signal
      // creation where the header is written, too.
      this.m_SignalHeaderWritten = false;
    }

    /// <summary>
    /// Checks validity of the metadata and throws an exception if something incorrect or incomplete was specified.
    /// As a side effect the point count, the axis ranges and the time steps are reset.
    /// </summary>
    /// <param name="metadata">The metadata to check.</param>
    [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly",
      Justification = "The actual properties should be named in the exception.")]
    protected static void CheckAndInit(SignalMetadata metadata)
    {
      if (metadata == null)
      {
        throw new ArgumentNullException("metadata");
      }

      // since this line is reached, the objects are not null.
      if (metadata.TimeAxis == null || string.IsNullOrEmpty(metadata.TimeAxis.Unit))
      {
        throw new ArgumentException(Resources.ErrorTimeInfoIncomplete);
      }

      // The time unit must be non-empty, whereas the signal unit and quantity only need to be
      // non-null.
      if (metadata.SignalAxis == null ||
          metadata.SignalAxis.Unit == null ||
          metadata.SignalAxis.Quantity == null)
      {
        throw new ArgumentException(Resources.ErrorSignalInfoIncomplete);
      }

      if (string.IsNullOrEmpty(metadata.ChannelName))
      {
        throw new ArgumentException(Resources.ErrorChannelNameEmpty);
      }

      // Empty string is a valid value as label and driver id therefore null is the only disallowed value.
      if (metadata.Label == null)
      {
        throw new ArgumentException(Resources.ErrorSignalMetadataNotComplete, "metadata.Label");
      }

      if (metadata.DetectorDevice == null)
      {
        throw new ArgumentException(Resources.ErrorSignalMetadataNotComplete, "metadata.DetectorDevice");
      }

      // Empty string is a valid value as driver id and driver id therefore null is the only disallowed value.
      if (metadata.DriverId == null)
      {
        throw new ArgumentException(Resources.ErrorSignalMetadataNotComplete, "metadata.DriverId");
      }

      // Empty string is a valid value as user name and user name therefore null is the only disallowed value.
      if (metadata.User == null)
      {
        throw new ArgumentException(Resources.ErrorSignalMetadataNotComplete, "metadata.User");
      }

      // These values mean "no point yet". The first appended point overwrites all of them in
      // PerformPostAppendPointProcessing instead of comparing against them.
      metadata.DataPointCount = 0;
      metadata.TimeAxis.Min = Double.MaxValue;
      metadata.TimeAxis.Max = Double.MinValue;
      metadata.SignalAxis.Min = 0;
      metadata.SignalAxis.Max = 0;
      metadata.StepMin = Double.MaxValue;
      metadata.StepMax = 0.0;
      metadata.IsFinished = false;
    }

    /// <summary>
    /// Writes the one-time signal header. This is done also before or when the first block header is together written.
    /// </summary>
    protected void WriteSignalHeader()
    {
      // The header shares the codec's writer. It is detached before the using block disposes the
      // header, so the codec can keep writing blocks to the same stream.
      using (SignalHeader header = new SignalHeader(this.Codec.Writer, this.Codec.PointEncoding,
        this.m_Metadata.ChannelName, this.m_InjectionId))
      {
        // The header carries the compression algorithm used by the codec.
        header.CompressionAlgorithm = this.Codec.CompressionAlgorithm;

        // Writes the signal header to the stream.
        header.WriteToStream();

        // The flag is set only after WriteToStream returns. If the header write fails, the flag
        // stays false, so the next block start or Close tries to write the header again.
        this.m_SignalHeaderWritten = true;

        // Keep header open when done.
        header.DetachWriter();
      }
    }

    #region private stuff

    /// <summary>
    /// Gets a byte array from the <see cref="m_DataPointStream"/> property.
    /// </summary>
    /// <param name="startPosition">The start position in the <see cref="m_DataPointStream"/> property.</param>
    /// <param name="count">The number of bytes to read in the <see cref="m_DataPointStream"/> property.</param>
    /// <returns>A byte array from the <see cref="m_DataPointStream"/> property.</returns>
    private byte[] BytesOfOpenDataPointStream(long startPosition, int count)
    {
      // The position is saved and restored in the finally block, so reading bytes for a caller
      // does not move the position the codec writes at, even when Seek or Read throws.
      long oldPosition = m_DataPointStream.Position;

      if (startPosition < 0 || startPosition > m_DataPointStream.Length)
      {
        throw new ArgumentOutOfRangeException("startPosition");
      }

      if (count < 0)
      {
        throw new ArgumentOutOfRangeException("count");
      }

      // Example: length 100, start 90 and count 20 give 10 bytes. A start equal to the length
      // gives an empty array.
      if (startPosition + count > m_DataPointStream.Length)
      {
        count = Convert.ToInt32(m_DataPointStream.Length - startPosition);
      }

      byte[] raw = new byte[count];
      try
      {
        // Retrieve the byte array from the seekable read-enabled stream.
        m_DataPointStream.Seek(startPosition, SeekOrigin.Begin);
        m_DataPointStream.Read(raw, 0, count);
      }
      finally
      {
        m_DataPointStream.Seek(oldPosition, SeekOrigin.Begin);
      }

      return raw;
    }

    /// <summary>
    /// Gets a byte array from the <see cref="m_DataPointStream"/> property.
    /// </summary>
    /// <param name="startPosition">The start position in the <see cref="m_DataPointStream"/> property.</param>
    /// <param name="count">The number of bytes to read in the <see cref="m_DataPointStream"/> property.</param>
    /// <returns>A byte array from the <see cref="m_DataPointStream"/> property.</returns>
    private byte[] BytesOfClosedDataPointStream(long startPosition, long count)
    {
      byte[] raw;

      byte[] data = DataPointStreamByteArray();

      if (startPosition < 0 || startPosition > data.Length)
      {
        throw new ArgumentOutOfRangeException("startPosition");
      }

      if (count < 0)
      {
        throw new ArgumentOutOfRangeException("count");
      }

      if (startPosition + count > data.Length)
      {
        // count is clamped to the bytes available after startPosition.
        count = data.Length - startPosition;
      }

      // A full-range request returns the array directly without a second copy.
      if (startPosition == 0 && data.Length == count)
      {
        raw = data;
      }
      else
      {
        raw = new byte[count];
        Array.Copy(data, startPosition, raw, 0, count);
      }

      return raw;
    }

    #endregion

    #endregion private stuff
  }
}
