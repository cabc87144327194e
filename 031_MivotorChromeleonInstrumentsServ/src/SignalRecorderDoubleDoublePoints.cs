using System;
using System.IO;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Instruments.Server
{
  /// <summary>Handles raw data signal creation and recording.</summary>
  /// <remarks>Plugin Chromatograms use the points form double,double.</remarks>
  internal class SignalRecorderDoubleDoublePoints : SignalRecorder
  {
    private SignalWriterDoubleDoublePoints m_Writer;

    /// <summary>Initializes a new instance of the <see cref="SignalRecorderDoubleDoublePoints"/> class.</summary>
    /// <param name="channelName">Name of the channel the signal is recorded on.</param>
    /// <param name="injection">The injection that is being run in the moment.</param>
    /// <param name="creationMessage"><see cref="InstrumentServerMessage"/> that attempts to create a new signal.</param>
    /// <param name="rawDataDispatcher">The raw data dispatcher that the signal should issue writes through.</param>
    public SignalRecorderDoubleDoublePoints(string channelName, IInjection injection, InstrumentServerMessage creationMessage, RawDataThreadDispatcher rawDataDispatcher)
      : base(channelName, injection, creationMessage?.Instrument, rawDataDispatcher)
    {
      // channelName and creationMessage are checked only after the base constructor has run; the
      // null-conditional passes a null Instrument to the base when the message is missing.
      if (channelName == null) throw new ArgumentNullException("channelName");
      if (creationMessage == null) throw new ArgumentNullException("creationMessage");
      
      CreateWriter(injection, creationMessage);
    }

    /// <summary>Gets the signal writer of this recorder.</summary>
    /// <value>The signal writer.</value>
    protected internal override SignalWriterBase Writer
    {
      get { return m_Writer; }
    }

    /// <summary>Adds the points.</summary>
    /// <param name="dataReader">The data reader.</param>
    /// <param name="pointCount">The point count.</param>
    /// <exception cref="ArgumentNullException">dataReader</exception>
    protected override void DecodeAndAppendPoints(BinaryReader dataReader, int pointCount)
    {
      if (dataReader == null) throw new ArgumentNullException("dataReader");

      // The stream length is taken as the total, so the reader is expected to be at position 0.
      long byteCount = dataReader.BaseStream.Length;
      // Each point is two doubles, 16 bytes. Reading stops at pointCount or at the whole points
      // the stream can hold, whichever comes first; with 40 bytes and pointCount 5 only 2 points
      // are read.
      for (int i = 0; i < pointCount && i < byteCount/16; i++)
      {
        DataPoint dataPoint = default(DataPoint);
        dataPoint.X = dataReader.ReadDouble();
        dataPoint.Y = dataReader.ReadDouble();
        m_Writer.AppendPoint(dataPoint);
      }
    }

    private void CreateWriter(IInjection injection, InstrumentServerMessage creationMessage)
    {
      // With no injection the writer gets an empty id, no redirect info and the Version70Final
      // schema; with an injection, both the schema version and the redirect info come from it.
      Guid injectionId = injection != null ? injection.Id : Guid.Empty;
      Version version;
      IRedirectInfo seqRedirectInfo = null;

      SignalCreationMetadata creationData = ExtractCreationData(creationMessage);
      if (injection != null)
      {
        version = injection.DataSource.PresentSchemaVersion;
        seqRedirectInfo = injection.Sequence.RedirectInfo;
      }
      else
      {
        version = Mivotor.Chromeleon.Data.Common.SchemaVersions.Version70Final;
      }
      
      m_Writer = new SignalWriterDoubleDoublePoints(creationData, injectionId, version, seqRedirectInfo);
    }
  }
}
