using System;
using System.IO;

using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Instruments.Server
   {
/// <summary>
/// Recorder for raw data stored without time and Int64 values.
/// </summary>
   internal class SignalRecorderInt64Values : SignalRecorder
   {
      #region Constructor
      /// <summary>
      /// Initializes a new instance of the <see cref="SignalRecorderInt64Values"/> class.
      /// </summary>
      /// <param name="channelName">Channel name.</param>
      /// <param name="injection">Injection.</param>
      /// <param name="creationMessage">Creation message.</param>
      /// <param name="rawDataDispatcher">Raw data dispatcher.</param>
      public SignalRecorderInt64Values(
         String channelName, IInjection injection, InstrumentServerMessage creationMessage, RawDataThreadDispatcher rawDataDispatcher)
         : base(channelName, injection, creationMessage == null ? null : creationMessage.Instrument, rawDataDispatcher)
         {
         // This check runs after the base constructor has already received the channel name.
         if (channelName == null)
            {
            throw new ArgumentNullException("channelName");
            }

         if (creationMessage == null)
            {
            throw new ArgumentNullException("creationMessage");
            }

         // The writer is created last, after both arguments have been validated, so Writer is
         // non-null once construction succeeds.
         CreateWriter(injection, creationMessage);
         }
      #endregion

      #region Properties
      protected internal override SignalWriterBase Writer
         {
         get
            {
            return m_Writer;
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
         // The length is captured before reading because BinaryReader exposes no Length.
         Int64 streamLength = dataReader.BaseStream.Length;
         // Each value is one Int64 of 8 bytes, so a 20-byte stream yields at most 2 values
         // regardless of pointCount.
         for (i = 0; i < pointCount && i < streamLength / 8; ++i)
            {
            // Only signal values are stored; times are implied by the start time and step
            // parameters given to the writer.
            Int64 signal = dataReader.ReadInt64();
            m_Writer.AppendPoint(signal);
            }
         }
      #endregion Methods

      #region Private Methods

      /// <summary>
      /// Record data sets creation message and create the corresponding writer.
      /// </summary>
      /// <param name="injection">Injection being created.</param>
      /// <param name="creationMessage">Pipe message with creation parameters.</param>
      // ReSharper disable UnusedMethodReturnValue.Local
      private void CreateWriter(IInjection injection, InstrumentServerMessage creationMessage)
         {
         var injectionId = injection == null ? Guid.Empty : injection.Id;
         var metadata = ExtractCreationData(creationMessage);
         // All scaling parameters come from the creation message and are passed to the writer
         // unchanged, so the recorder does no arithmetic on them.
         var startTime = RawDataRecorder.ParameterValueAsDouble(creationMessage, "StartTime");
         var stepFactor = RawDataRecorder.ParameterValueAsInt64(creationMessage, "StepFactor");
         var stepDivisor = RawDataRecorder.ParameterValueAsInt64(creationMessage, "StepDivisor");
         var signalFactor = RawDataRecorder.ParameterValueAsInt64(creationMessage, "SignalFactor");
         var signalDivisor = RawDataRecorder.ParameterValueAsInt64(creationMessage, "SignalDivisor");

         m_Writer = new SignalWriterInt64Values(metadata, injectionId, startTime, stepFactor, stepDivisor, signalFactor, signalDivisor);
         }

      // ReSharper restore UnusedMethodReturnValue.Local
      #endregion Private Methods

      #region Private Member Data

      private SignalWriterInt64Values m_Writer;

      #endregion
      }

   }
