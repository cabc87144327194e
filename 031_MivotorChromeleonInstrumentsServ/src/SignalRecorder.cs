using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Transactions;
using log4net;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Common.CmLzma;

namespace Mivotor.Chromeleon.Instruments.Server
{
	/// <summary>
	/// Provides an object responsible for receiving raw data messages concerning a specific signal from a given instrument.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	/// <seealso cref="EventHandlersInProcess.RawDataMessage"/>
	internal abstract class SignalRecorder : RawDataRecorder, IDisposable
	{
		/// <summary>
		/// Initializes a new instance of the Mivotor.Chromeleon.Instruments.Server.SignalRecorder class.
		/// </summary>
		/// <param name="channelName">Name of the channel.</param>
		/// <param name="injection">Injection associated with the signal. May be null.</param>
		/// <param name="instrument">Name of the instrument.</param>
		/// <param name="rawDataDispatcher">Raw data dispatcher dealing with this instrument.</param>
		/// <exception cref="ArgumentNullException"><paramref name="rawDataDispatcher"/> is null.</exception>
		protected SignalRecorder( string channelName, IInjection injection, string instrument, RawDataThreadDispatcher rawDataDispatcher )
			: base( channelName, injection, instrument, rawDataDispatcher )
		{
			// A missing dispatcher is tolerated only while unit tests run.
			if( (rawDataDispatcher == null) && (!InstrumentAcquisitionInfo.ExecutingUnitTests) )
			{
				// Note that the unit tests do not pass a dispatcher.
				throw new ArgumentNullException("rawDataDispatcher");
			}
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before
		/// the Mivotor.Chromeleon.Instruments.Server.SignalRecorder is reclaimed by garbage
		/// collection.
		/// </summary>
		~SignalRecorder()
		{
			// Passes false so the writer is not disposed and save errors are not rethrown from the
			// finalizer thread.
			Dispose( false );
		}


		/// <summary>
		/// Gets the signal associated with the recorder.
		/// </summary>
		/// <value>
		/// The signal. Is null until it has been created when flushing or saving.
		/// </value>
		public ISignal Signal
		{
			get { return m_Signal; }
		}

		/// <summary>
		/// Gets the data point encoding used for recording data points.
		/// </summary>
		public DataPointEncoding PointEncoding
		{
			get
			{
				return Writer.PointEncoding;
			}
		}

		/// <summary>
		/// Gets an online buffer associated with this signal recorder.
		/// </summary>
		internal OnlineSignalBuffer OnlineBuffer
		{
			get { return m_Buffer; }
		}

		/// <summary>
		/// Gets a boolean value indicating if the last processed point(s) were invalid.
		/// </summary>
		public bool DataEncodingFailed
		{
			get { return m_DataEncodingFailed; }
			protected set { m_DataEncodingFailed = value; }
		}

		/// <summary>
		/// Gets a boolean value indicating if a save error has been reported.
		/// </summary>
		public bool SaveFailed
		{
			get { return m_SaveFailed; }
			protected set { m_SaveFailed = value; }
		}

		/// <summary>
		/// Gets the name string written to the instrument log when this recorder starts.
		/// </summary>
		internal override string StartEventName
		{
			get { return "StartedSignalRecording"; }
		}

				/// <summary>
		/// Appends data to this signal.
		/// </summary>
		/// <param name="message">Message containing the data to be appended.</param>
		[SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The list of possible exceptions is unknown. However, the acquisition should be aborted in each case." )]
		public override void AppendData( InstrumentServerMessage message )
		{
			if( message == null )
			{
				throw new ArgumentNullException("message");
			}

			// The buffer is created lazily on the first append, so it stays null for a recorder
			// that never received data; the other members check for that.
			if( m_Buffer == null )
			{
				m_Buffer = new OnlineSignalBuffer( this );
			}

			try
			{
				int pointCount = ParameterValueAsInt32( message, "PointCount" );

				// A count of zero or below decodes nothing and reports no error.
				if( pointCount > 0 )
				{
					// Note that the "DataPoints" parameter does not work here because the value would be too big.
					int pointCountBefore = Writer.DataPointCount;

					// Get the point data without calling MessagePart.GetData, because it would convert the Payload again.
					byte[] data = message.Payload();

					var stream = new MemoryStream( data );
					// Disposing the reader also closes the memory stream.
					using( var reader = new BinaryReader( stream ) )
					{
						DecodeAndAppendPoints( reader, pointCount );
					}

					// The decoder may append fewer points than the message announced. Example: 100
					// points before, PointCount 50 and 140 points after gives -10, so 40 were
					// received and the append fails. Extra points give a positive value and pass.
					Int32 totalMissingDataPoints = Writer.DataPointCount - (pointCountBefore + pointCount);
					if( totalMissingDataPoints < 0 )
					{
						Int32 receivedDataPoints = Writer.DataPointCount - pointCountBefore;
						string message2 = String.Format( CultureInfo.CurrentCulture, Properties.Resources.ErrorMissingDataPointsFormat, pointCount, receivedDataPoints );
						throw new InstrumentServerRawDataException( message2 );
					}
				}
			}
			catch( Exception ex )
			{
				// During a manual acquisition the error goes to the server with the abort message;
				// otherwise it goes to the audit trail and is worded to name the aborted signal.
				bool isManuelAcquisition = this.RawDataDispatcher.AcquisitionInfo( Instrument ).ManualAcquisitionIsRunning;
				RawDataException RawDataException = ex as RawDataException;

				// Never reset here, so it stays true for the rest of the recording.
				this.DataEncodingFailed = true;

				if( !InstrumentAcquisitionInfo.ExecutingUnitTests )
				{
					//Exception occurred within try statement
					sm_Log.Error( "The new signal points are invalid or cannot be encoded." , ex );
				}

				string errorMessage;
				if( (RawDataException != null) && (RawDataException.Kind == RawDataErrorKind.PointsOutOfRange) )
				{
					if( isManuelAcquisition == true )
					{
						errorMessage = ex.Message;
					}
					else
					{
						errorMessage = String.Format( CultureInfo.CurrentCulture, Properties.Resources.ErrorAbortingSignalAcquisitionFormat, this.Name, ex.Message );
					}
				}
				else if( ex is OutOfMemoryException )
				{
					string outOfMemoryMessage = Properties.Resources.ErrorRawDataAcquisitionOutOfMemory;
					if( isManuelAcquisition == true )
					{
						errorMessage = outOfMemoryMessage;
					}
					else
					{
						errorMessage = String.Format( CultureInfo.CurrentCulture, Properties.Resources.ErrorAbortingSignalAcquisitionFormat, this.Name, outOfMemoryMessage );
					}
				}
				else
				{
					// Other errors always name the signal and carry the messages of all inner
					// exceptions, regardless of acquisition mode.
					errorMessage = String.Format( CultureInfo.CurrentCulture, Properties.Resources.ErrorInvalidSignalDataFormat, this.Name ) + Environment.NewLine + ex.GetAllMessages();
				}

				HandleSaveError( errorMessage );
			}
		}

		/// <summary>
		/// Performs any and all pending write operations.
		/// </summary>
		/// <param name="immediate"><em>True</em> to import in the current thread,
		/// <em>false</em> to import in a later thread.</param>
		/// <seealso cref="J:Mivotor.Chromeleon.RawData.RawDataWriter.Flush()"/>
		[SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The list of possible exceptions is unknown. However, the acquisition should be aborted in each case." )]
		public override void FlushIfReasonable( bool immediate )
		{
			// Taken before the state check so the same tick both drives the interval test and
			// becomes the new LastFlushTickCount.
			int now = Environment.TickCount;
			// After a save failure no further flush is tried, so one error is reported only once.
			if( (State == RawDataRecorderState.FinishedAndSaved) || (State == RawDataRecorderState.Aborted) || SaveFailed )
			{
				return;
			}

			// A flush happens once the interval has passed, when a signal for an injection is
			// still missing (so the first call always creates it), or when the caller asks for it.
			// Example: last flush at 10000 ms and now at 70000 ms reaches the one-minute interval.
			if( (now - this.LastFlushTickCount >= FlushInterval.TotalMilliseconds) || ((m_Signal == null) && (Injection != null)) || immediate )
			{
				try
				{
					if( Injection == null )
					{
						// Without an injection there is no Signal object; the writer is flushed
						// and its stream reset on its own.
						Writer.Flush();
						Writer.ResetStream();
					}
					else
					{
						// Signal creation and the flush share one scope; Complete is only reached
						// when both succeeded.
						using( var scope = new CacheTransactionScope( TransactionScopeOption.Required ) )
						{
							if( m_Signal == null )
							{
								//set value to false if it was set to true earlier, otherwise we wouldn't get updates after creation.
								TransactionHelper.SetIsDeferredReplication( Transaction.Current, false );
								m_Signal = new Signal( Writer, Injection );
							}
							else
							{
								// Replication is deferred only for routine flushes; an immediate
								// flush wants its update sent with this commit.
								TransactionHelper.SetIsDeferredReplication( Transaction.Current, !immediate );
							}
							Writer.Flush();
							scope.Complete();
						}
					}

					RaiseFlushedEvent();
				}
				catch( Exception ex )
				{
					var lzmaEx = ex as LzmaException;
					SaveFailed = true;
					sm_Log.Error( "The signal " + Name + " cannot be saved.", ex );

					string errorMessage;
					// An out-of-memory condition reported by the LZMA compressor gets the same
					// message as a managed OutOfMemoryException.
					if( ((lzmaEx != null) && (lzmaEx.ErrorKind == LzmaErrorKind.OutOfMemory))
						|| (ex is OutOfMemoryException) )
					{
						errorMessage = Properties.Resources.ErrorRawDataAcquisitionOutOfMemory;
					}
					else
					{
						errorMessage = InstrumentServerException.AllErrorMessagesInOneLine( ex );
					}
					string actualErrorMessage = String.Format( CultureInfo.CurrentCulture, Properties.Resources.ErrorSaveSignalFailedFormat, this.Name, errorMessage );
					HandleSaveError( actualErrorMessage );
				}
				finally
				{
					// Runs even on failure, so a failed flush is not retried on the very next
					// call.
					LastFlushTickCount = now;
				}
			}
		}

		/// <summary>
		/// Performs any and all pending write operations before closing this stream and saving it to hard drive.
		/// </summary>
		/// <seealso cref="J:Mivotor.Chromeleon.RawData.RawDataWriter.Close()"/>
		public override void CloseAndSave()
		{
			if( (State == RawDataRecorderState.FinishedAndSaved) || (State == RawDataRecorderState.Aborted) || SaveFailed )
			{
				return;
			}

			// Set the recorder into closed state. This will prevent AppendData() and FlushIfReasonable()
			// from acting on data that may come in after closing has started here.
			State = RawDataRecorderState.Finished;
			try
			{
				if( Injection == null )
				{
					Writer.Close();
				}
				else
				{
					using( var scope = new CacheTransactionScope( TransactionScopeOption.Required ) )
					{
						/*********************************************************************************
						 * PromotableNotification causes the deferred notifications to be sent in PreCommit instead
						 * of PostCommit so we can respond with exceptions if the database operations fail.
						 * See PromotableNotificationTransaction in SymbolServer for more information
						********************************************************************************/
						TransactionHelper.SetIsDeferredReplication( Transaction.Current, false );

						// Covers a recording that was never flushed, so the signal exists before
						// the writer is closed.
						if( m_Signal == null )
						{
							m_Signal = new Signal( Writer, Injection );
						}
						Writer.Close();
						scope.Complete();
					}
				}

				State = RawDataRecorderState.FinishedAndSaved;
			}
			catch( Exception ex )
			{
				var lzmaEx = ex as LzmaException;
				SaveFailed = true;
				sm_Log.Error( "The signal " + Name + " cannot be closed & saved.", ex );

				string errorMessage;
				if( ((lzmaEx != null) && (lzmaEx.ErrorKind == LzmaErrorKind.OutOfMemory))
					|| (ex is OutOfMemoryException) )
				{
					errorMessage = Properties.Resources.ErrorRawDataAcquisitionOutOfMemory;
				}
				else
				{
					errorMessage = InstrumentServerException.AllErrorMessagesInOneLine( ex );
				}
				string actualErrorMessage = String.Format( CultureInfo.CurrentCulture, Properties.Resources.ErrorSaveSignalFailedFormat, this.Name, errorMessage );

				// Unlike AppendData and FlushIfReasonable, a close failure is thrown to the caller
				// instead of going through HandleSaveError. State stays Finished and SaveFailed is
				// set.
				throw new InstrumentServerRawDataException( actualErrorMessage );
			}
			finally
			{
				// The online buffer is closed whether saving succeeded or failed.
				LastFlushTickCount = Environment.TickCount;
				if( m_Buffer != null )
				{
					m_Buffer.Close();
				}
			}
		}

		/// <summary>
		/// Cancels further write operations on the raw data recording and possibly
		/// deletes all or parts of what has been recorded.
		/// </summary>
		/// <seealso cref="J:Mivotor.Chromeleon.RawData.RawDataWriter.Abort()"/>
		public override void Abort()
		{
			// Set first so that Dispose and later CloseAndSave calls skip this recorder even if
			// closing the writer throws.
			State = RawDataRecorderState.Aborted;
			try
			{
				// The writer check is here to assist under errors.
				// First the writer is closed because care should be taken to call the same amount of BeginWrite's and EndWrite's.
				if( Writer != null && Writer.IsOpen )
				{
					if( Injection == null )
					{
						Writer.Close();
					}
					else
					{
						using( var scope = new CacheTransactionScope( TransactionScopeOption.Required ) )
						{
							Writer.Close();
							scope.Complete();
						}
					}
				}
			}
			finally
			{
				LastFlushTickCount = Environment.TickCount;
				if( m_Buffer != null )
				{
					m_Buffer.Close();
				}
			}
		}

		/// <summary>
		/// Releases the unmanaged resources used by the Mivotor.Chromeleon.Instruments.Server.SignalRecorder and optionally releases
		/// the managed resources.
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged resources; false
		/// to release only unmanaged resources.</param>
		protected virtual void Dispose( bool disposing )
		{
			// The buffer is closed and cleared first, so the CloseAndSave call below finds it null
			// and does not close it again.
			if( this.m_Buffer != null )
			{
				m_Buffer.Close();
				m_Buffer = null;
			}

			if( Writer != null )
			{
				try
				{
					// A recorder that was never closed is saved on disposal, including from the
					// finalizer.
					if( (State != RawDataRecorderState.FinishedAndSaved) && (State != RawDataRecorderState.Aborted) )
					{
						CloseAndSave();
					}
				}
				catch( Exception ex )
				{
					sm_Log.Error( ex.Message, ex );
					if( State != RawDataRecorderState.FinishedAndSaved )
					{
						// Falls back to aborting when the save did not complete.
						AbortSafe();
					}
					// From the finalizer the error is only logged; rethrowing is limited to an
					// explicit Dispose.
					if( disposing )
					{
						throw;
					}
				}

				// The writer is disposed only on an explicit Dispose, not from the finalizer.
				if( disposing )
				{
					Writer.Dispose();
				}
			}
		}

		#region IDisposable Members
		/// <summary>
		/// Releases all resources used by the Mivotor.Chromeleon.Instruments.Server.SignalRecorder.
		/// </summary>
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}
		#endregion

		/// <summary>
		/// Extracts the data that is required to create a signal from an InstrumentServerMessage.
		/// </summary>
		/// <param name="message">Message containing the data.</param>
		protected SignalCreationMetadata ExtractCreationData( InstrumentServerMessage message )
		{
			var data = new SignalCreationMetadata();

			data.TimeUnit = ParameterValue( message, "TimeUnit" );
			data.SignalUnit = ParameterValue( message, "SignalUnit" );
			data.SignalQuantity = ParameterValue( message, "SignalQuantity" );
			data.DetectorDevice = ParameterValue( message, "DetectorDevice" );
			double detectorRangeMax = ParameterValueAsDouble( message, "DetectorRangeMax" );
			double factor = ParameterValueAsDouble( message, "LegacyFactor" );
			string channelName = ParameterValue( message, "Label" );
			string driverId = ParameterValue( message, "DriverId" );

			long isEvaluated = ParameterValueAsInt64( message, "IsEvaluated" );
			long isContinuous = ParameterValueAsInt64( message, "IsContinuous" );

			data.LegacyDetectorRangeMax = detectorRangeMax;
			data.LegacyFactor = factor;
			// The channel is the recorder's own name; the message's "Label" becomes the
			// chromatogram label.
			data.ChannelName = this.Name;
			data.ChromatogramLabel = channelName;
			// Any non-zero value counts as true.
			data.SignalIsEvaluated = isEvaluated != 0;
			data.SignalIsContinuous = isContinuous != 0;
			data.DriverId = driverId;
			data.User = String.Empty;

			return data;
		}


		/// <summary>
		/// Appends data points to the raw data recording as a result of receiving a raw-data-related message.
		/// </summary>
		/// <param name="dataReader">BinaryReader that represents all data sent from server.</param>
		/// <param name="pointCount">Number of data points received.</param>
		protected abstract void DecodeAndAppendPoints( BinaryReader dataReader, int pointCount );

		/// <summary>
		/// Gets the raw data writer.
		/// </summary>
		protected internal abstract SignalWriterBase Writer
		{
			get;
		}

		/// <summary>
		/// Handle a save error
		/// </summary>
		/// <param name="errorMessage">The error message to use</param>
		private void HandleSaveError( string errorMessage )
		{
			//	During a manual acquisition, tell the server to abort the signal acquisition.
			//	Otherwise, write the error to the audit trail.

			InstrumentAcquisitionInfo info = this.RawDataDispatcher.AcquisitionInfo( Instrument );
			bool isManualAcquisition = info.ManualAcquisitionIsRunning;

			if( isManualAcquisition )
			{
				// Send AbortSignalAcquisition also to the server - he needs to know when the last data were recived.
				var sendMessage = new InstrumentServerMessage( "AbortSignalAcquisition", Instrument );
				sendMessage.SetParameter( "ChannelName", Name );
				sendMessage.SetParameter( "ErrorText", errorMessage );
				RawDataDispatcher.Send( sendMessage );
			}
			else
			{
				RawDataDispatcher.LogAuditTrailMessage( Instrument, errorMessage, Common.Symbols.Interfaces.AuditLevel.Error );
			}
		}

		/// <summary>
		/// Minimum time between regular flushes, compared with Environment.TickCount differences in
		/// milliseconds.
		/// </summary>
		private readonly TimeSpan FlushInterval = TimeSpan.FromMinutes( 1 );

		private static readonly ILog sm_Log = LogManager.GetLogger( LogNames.ShortName( typeof( SignalRecorder ) ) );
		private ISignal m_Signal;
		private OnlineSignalBuffer m_Buffer = null;
		private bool m_DataEncodingFailed = false;
		private bool m_SaveFailed = false;
	}
}
