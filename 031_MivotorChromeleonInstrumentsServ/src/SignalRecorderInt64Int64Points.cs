using System;
using System.IO;

using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Instruments.Server
   {
/// <summary>
/// Recorder for raw data stored with Int64 time and Int64 point values.
/// </summary>
   internal class SignalRecorderInt64Int64Points : SignalRecorder
   {
      #region Constructor

      /// <summary>
      /// Initializes a new instance of the <see cref="SignalRecorderInt64Int64Points"/> class.
      /// </summary>
      /// <param name="channelName">Channel name.</param>
      /// <param name="injection">Injection.</param>
      /// <param name="creationMessage">Creation message.</param>
      /// <param name="rawDataDispatcher">Raw data dispatcher.</param>
      public SignalRecorderInt64Int64Points(String channelName, IInjection injection, InstrumentServerMessage creationMessage, RawDataThreadDispatcher rawDataDispatcher)
         : this(channelName, injection, creationMessage, rawDataDispatcher, false)
         {
         }

      /// <summary>
      /// Initializes a new instance of the <see cref="SignalRecorderInt64Int64Points"/> class.
      /// </summary>
      /// <param name="channelName">Name of channel.</param>
      /// <param name="injection">Injection being created.</param>
      /// <param name="creationMessage">Pipe message with creation parameters.</param>
      /// <param name="rawDataDispatcher">Raw data dispatcher.</param>
      /// <param name="useCompatibilityFormat">A flag indicating whether the compatibility format should be used.</param>
      public SignalRecorderInt64Int64Points(String channelName, IInjection injection, InstrumentServerMessage creationMessage, RawDataThreadDispatcher rawDataDispatcher, Boolean useCompatibilityFormat)
         : base(channelName, injection, creationMessage == null ? null : creationMessage.Instrument, rawDataDispatcher)
         {
         // The base constructor has already run by now, receiving a null instrument when the
         // message is null; this check only rejects it before a writer is created.
         if (creationMessage == null)
            {
            throw new ArgumentNullException("creationMessage");
            }

         // Exactly one of the two writers is assigned here, so Writer and DecodeAndAppendPoints
         // can rely on one being non-null.
         CreateWriter(injection, creationMessage, useCompatibilityFormat);
         }

      #endregion Constructor

      #region Properties

      /// <summary>
      /// Gets or sets the time divisor.
      /// </summary>
      /// <value>The time divisor.</value>
      public Double TimeDivisor
         {
         get
            {
            return m_TimeDivisor;
            }

         private set
            {
            m_TimeDivisor = value;
            }
         }

      /// <summary>
      /// Gets or sets the signal divisor.
      /// </summary>
      /// <value>The signal divisor.</value>
      public Double SignalDivisor
         {
         get
            {
            return m_SignalDivisor;
            }

         private set
            {
            m_SignalDivisor = value;
            }
         }

      protected internal override SignalWriterBase Writer
         {
         get
            {
            // The natural writer takes precedence; the compatibility writer is returned only when
            // no natural writer was created.
            if (m_NaturalWriter != null)
               {
               return m_NaturalWriter;
               }

            return m_CompatibilityWriter;
            }
         }

      #endregion Properties

       #region Methods

       /// <summary>
       /// Given a stream containing raw data, decode points and append them.
       /// </summary>
       /// <param name="dataReader">Reader pointed at raw data bytes.</param>
       /// <param name="pointCount">Number of points with data in the stream.</param>
       protected override void DecodeAndAppendPoints(BinaryReader dataReader, Int32 pointCount)
         {
         if (dataReader == null)
            {
            throw new ArgumentNullException("dataReader");
            }

         // BinaryReader does not have a Length property so save it before advancing the reader
         Int32 i;
         // Reading the length once up front bounds the loop, because BinaryReader has no Length of
         // its own.
         Int64 streamLength = dataReader.BaseStream.Length;
         // Each point is two Int64 values, 16 bytes, so a 40-byte stream yields at most 2 points
         // even if pointCount is larger; the trailing 8 bytes are left unread.
         for (i = 0; i < pointCount && i < streamLength / 16; ++i)
            {
            Int64 retentionTime = dataReader.ReadInt64();
            Int64 signal        = dataReader.ReadInt64();

            // The natural writer stores the raw integers and applies the divisors itself, while
            // the compatibility writer needs the scaled doubles.
            if (m_NaturalWriter != null)
               {
               m_NaturalWriter.AppendPoint(retentionTime, signal);
               }
            else
               {
               // Example: a time of 6000 with TimeDivisor 1000 becomes 6.0; a zero divisor yields
               // infinity or NaN rather than an exception, because this is Double division.
               var point = new DataPoint(retentionTime / TimeDivisor, signal / SignalDivisor);
               m_CompatibilityWriter.AppendPoint(point);
               }
            }
         }

      #endregion

      #region Private Methods

      /// <summary>
      /// Record data sets creation message and create the corresponding writer.
      /// </summary>
      /// <param name="injection">Injection being created.</param>
      /// <param name="creationMessage">Pipe message with creation parameters.</param>
      /// <param name="useCompatibilityFormat">A flag indicating whether the compatibility format should be used.</param>
      private void CreateWriter(IInjection injection, InstrumentServerMessage creationMessage, Boolean useCompatibilityFormat)
         {
         Version naturalSchema = SchemaVersions.VersionWithNewSignalFormat;
         // A null injection is tolerated here; the writer then gets an empty id and no redirect
         // info.
         Guid injectionId = injection == null
                               ? Guid.Empty
                               : injection.Id;
         ISequence sequence = injection == null
                                 ? null
                                 : injection.Sequence;
         IRedirectInfo redirectInfo = sequence == null
                                         ? null
                                         : sequence.RedirectInfo;

         var metadata = ExtractCreationData(creationMessage);

         // We always need the divisors to represent data independent of file format
         TimeDivisor = RawDataRecorder.ParameterValueAsDouble(creationMessage, "TimeDivisor");
         // Both divisors are read before the format is chosen because both writers need them, one
         // to scale points and the other as constructor arguments.
         SignalDivisor = RawDataRecorder.ParameterValueAsDouble(creationMessage, "SignalDivisor");

         // The writer is either a new format raw data writer or a compatibility format writer
         // depending on the target vault's schema version
         if (useCompatibilityFormat
             || (injection != null
                 && !InstrumentDataItemUtilities.VaultsHaveMinSchema(naturalSchema, injection.DataSource, redirectInfo)))
            {
            // We ignore that writing into the new schema *may* be possible.
            // Otherwise a lot of complication in the detection that writing is actually possible.
            Version compatibilitySchema = SchemaVersions.Version70Final;
            // The compatibility writer is chosen when forced by the caller or when the target
            // vaults lack the new signal format schema; a null injection skips the schema check
            // and leads to the natural writer.
            m_CompatibilityWriter = new SignalWriterDoubleDoublePoints(metadata, injectionId, compatibilitySchema, redirectInfo);
            }
         else
            {
            m_NaturalWriter = new SignalWriterInt64Int64Points(metadata, injectionId, TimeDivisor, SignalDivisor);
            }
         }

      #endregion Private Methods

      #region Private Member Data

      private Double m_TimeDivisor;
      private Double m_SignalDivisor;
      private SignalWriterInt64Int64Points m_NaturalWriter;
      private SignalWriterDoubleDoublePoints m_CompatibilityWriter;

      #endregion Private Member Data
      }
   }
