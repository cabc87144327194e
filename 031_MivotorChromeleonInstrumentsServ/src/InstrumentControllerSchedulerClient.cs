/*
 * Wraps the scheduler access calls for downloads, uploads, raw-data and customized
 * synchronization, task status and task removal so that failures reach the instruments controller
 * as InstrumentControllerSchedulerException with a logged message. Before delegating to the base
 * class, most calls run AssureServiceIsRunning, which starts the ChromeleonSchedulerServer service
 * and retries when starting fails. An optional PipeMessageDispatcher, supplied by the constructor
 * or the internal Dispatcher property, decides two behaviours: raw-data sync and upload requests
 * are written to the instrument audit trail, and a failed task removal is reported there instead
 * of being thrown.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.ServiceModel;
using System.Threading;
using log4net;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Clients;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using _IServiceFault = Mivotor.Chromeleon.Common.Scheduler.Contracts.Fault.CmSchedulerServiceFault;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.Scheduler.Exceptions;
using AuditLevel = Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel;

namespace Mivotor.Chromeleon.Instruments.Server
{
	/// <summary>
	/// Client of the scheduler service from the point of view of the instruments controller.
	/// </summary>
	public class InstrumentControllerSchedulerClient : InstrumentsSchedulerAccess, IExtendedInstrumentsSchedulerClient
	{
		/// <summary>
		/// Construct an instance.
		/// </summary>
		public InstrumentControllerSchedulerClient()
		{
		}


		/// <summary>
		/// Ct.
		/// </summary>
		/// <param name="dispatcher">An object to dispatch messages to a pipe client.</param>
		public InstrumentControllerSchedulerClient(PipeMessageDispatcher dispatcher) : this()
		{
			// With the parameterless constructor this stays null, so no audit trail entries are
			// written and RemoveTask throws on failure.
			m_Dispatcher = dispatcher;
		}


		/// <summary>
		/// Pipe message dispatcher.
		/// </summary>
		internal PipeMessageDispatcher Dispatcher
		{
			get { return m_Dispatcher; }
			set { m_Dispatcher = value; }
		}


		/// <inheritdoc />
		/// <summary>
		/// Gets the task status.
		/// </summary>
		/// <param name="taskIdentifier">The task identifier.</param>
		public override TaskStatusResponse GetTaskStatus(string taskIdentifier)
		{
			// The first status query runs without the service check, and its failure is only
			// logged as a warning; exceptions of other types leave the method unchanged.
			bool impossibleToConnect = false;
			TaskStatusResponse result = null;
			try
			{
				result = base.GetTaskStatus(taskIdentifier);
			}
			catch (FaultException<_IServiceFault> serviceFault)
			{
				sm_Log.Warn(serviceFault.Detail.Message, serviceFault);
				impossibleToConnect = true;
			}
			catch (SchedulerClientException schds)
			{
				sm_Log.Warn(schds.Message, schds);
				impossibleToConnect = true;
			}

			// Try to connect service again. Sometimes it is finished and stopped in a heart beat.
			if (impossibleToConnect)
			{
				// Second and last attempt: the service is started if needed and the query
				// repeated, and any fault or scheduler error now becomes an
				// InstrumentControllerSchedulerException.
				try
				{
					AssureServiceIsRunning();
					result = base.GetTaskStatus(taskIdentifier);
				}
				catch (FaultException<_IServiceFault> serviceFault)
				{
					sm_Log.Error(serviceFault.Detail.Message, serviceFault);
					throw new InstrumentControllerSchedulerException(serviceFault.Detail.Message);
				}
				catch (SchedulerClientException schedulerException)
				{
					string m = InstrumentServerException.AllErrorMessages(schedulerException);
					sm_Log.Error(schedulerException.Message, schedulerException);
					throw new InstrumentControllerSchedulerException(m);
				}
			}
			return result;
		}


		/// <inheritdoc />
		/// <summary>
		/// Download file.
		/// </summary>
		/// <param name="parameters">Parameters for a download.</param>
		/// <exception cref="InstrumentControllerSchedulerException">
		/// An error occurred when calling the scheduler.
		/// </exception>
		/// <exception cref="ArgumentNullException">A parameter is null.</exception>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The error is rethrown.")]
		public override string Download(DownloadParams parameters)
		{
			// Success is set only when the base call returns a non-empty task identifier; an empty
			// identifier is treated as a failure just like an exception.
			bool success = false;
			string result = string.Empty;
			string message = null;

			if (parameters.RemoteItem == null)
				throw new ArgumentNullException("originalItemUrl");
			if (parameters.ControllerVaultItem == null)
				throw new ArgumentNullException("redirectedItemUrl");

			try
			{
				AssureServiceIsRunning();

				if (sm_Log.IsDebugEnabled)
				{
					string debugMsg = String.Format(
						CultureInfo.InvariantCulture,
						"Download {0} to {1}",
						parameters.RemoteItem, parameters.ControllerVaultItem);
					sm_Log.Debug(debugMsg);
				}

				// The base call returns the scheduler task identifier that is handed back to the
				// caller.
				result = base.Download(parameters);
				if (string.IsNullOrEmpty(result))
				{
					message = Resources.ErrorEmptySchedulerTaskId;
				}
				else
				{
					success = true;
				}
			}
			catch (FaultException<_IServiceFault> faultException)
			{
				message = faultException.Detail.Message;
				sm_Log.Error(message, faultException);
			}
			catch (InstrumentServerException isv)
			{
				// Server exceptions are not logged again here; only their collected messages are
				// kept for the error thrown below.
				message = isv.AllMessages;
			}
			catch (Exception exception)
			{
				// This general catch comes after the specific ones, so it only takes exceptions
				// they did not match, and it records the messages of the whole exception chain.
				sm_Log.Error(exception.Message, exception);
				message = InstrumentServerException.AllErrorMessages(exception);
			}

			if (!success)
			{
				// The failure text depends on the type of the remote item: for example, a sequence
				// gets the sequence-download format filled with its item name and the collected
				// message, a startup method gets a format without a name, and any other type gets
				// the bare message.
				ItemTypeId idType = ItemCache.GetItemTypeFromUri(parameters.RemoteItem).ItemTypeId;
				// Guards the format calls below, so that a missing detail message becomes an empty
				// string instead of null.
				if (message == null)
				{
					message = string.Empty;
				}
				string textMessage;
				switch (idType)
				{
					case ItemTypeId.Sequence:
						textMessage = string.Format(
							CultureInfo.CurrentCulture,
							Resources.ErrorSequenceDownloadStartFailedFormat,
							parameters.RemoteItem.ItemName(),
							message);
						break;
					case ItemTypeId.InstrumentMethod:
						textMessage = string.Format(
							CultureInfo.CurrentCulture,
							Resources.ErrorMethodDownloadStartFailedFormat,
							parameters.RemoteItem.ItemName(),
							message);
						break;
					case ItemTypeId.StartupMethod:
						textMessage = string.Format(
							CultureInfo.CurrentCulture,
							Resources.ErrorStartupMethodDownloadStartFailedFormat,
							message);
						break;
					default:
						textMessage = message;
						break;
				}

				throw new InstrumentControllerSchedulerException(textMessage);
			}

			return result;
		}


		/// <inheritdoc />
		/// <summary>
		/// Synchronizes raw data
		/// </summary>
		/// <param name="parameters">Parameters for a raw data synchronization.</param>
		/// <exception cref="InstrumentControllerSchedulerException">client exception occurred</exception>
		/// <exception cref="ArgumentNullException">A parameter is null.</exception>
		public override string SynchronizeRawData(SyncParams parameters)
		{
			// Unlike Download and Upload, this method has no general catch, so exceptions other
			// than the three caught types propagate unwrapped.
			bool success = false;
			string result = string.Empty;
			string message = null;

			if (parameters == null)
				throw new ArgumentNullException("parameters");
			if (parameters.ControllerVaultItem == null)
				throw new ArgumentNullException("redirectedItemUrl");

			try
			{
				AssureServiceIsRunning();
				// The audit trail entry is written before the base call, so the request is
				// recorded even when the synchronization then fails.
				if (m_Dispatcher != null)
				{
					var logMessage = String.Format(
						CultureInfo.InvariantCulture,
						"SynchronizeRawData {0}",
						parameters.ControllerVaultItem);
					m_Dispatcher.LogAuditTrailMessage(parameters.InstrumentName, logMessage, AuditLevel.InformationMask);
				}
				result = base.SynchronizeRawData(parameters);
				// An empty task identifier counts as a failure, and the resource message is used
				// for the exception.
				if (string.IsNullOrEmpty(result))
				{
					message = Resources.ErrorEmptySchedulerTaskId;
				}
				else
				{
					success = true;
				}
			}
			catch (FaultException<_IServiceFault> faultException)
			{
				message = faultException.Detail.Message;
				sm_Log.Error(message, faultException);
			}
			catch (SchedulerClientException scex)
			{
				message = InstrumentServerException.AllErrorMessages(scex);
				sm_Log.Error(scex.Message, scex);
			}
			catch (InstrumentServerException isv)
			{
				message = isv.AllMessages;
			}

			if (!success)
			{
				throw new InstrumentControllerSchedulerException(message);
			}

			return result;
		}


		/// <inheritdoc />
		/// <summary>
		/// Upload data.
		/// </summary>
		/// <param name="parameters">Parameters of the upload.</param>
		/// <exception cref="InstrumentControllerSchedulerException">An error occurred when calling the scheduler.</exception>
		/// <exception cref="ArgumentNullException">A parameter is null.</exception>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The error is rethrown.")]
		public override string Upload(UploadParams parameters)
		{
			bool success = false;
			string result = string.Empty;
			string message = null;

			if (parameters == null)
				throw new ArgumentNullException("parameters");
			if (parameters.ControllerVaultItem == null)
				throw new ArgumentNullException("redirectedItemUrl");

			try
			{
				AssureServiceIsRunning();

				// As in SynchronizeRawData, the request goes to the audit trail before the
				// scheduler call, and only when a dispatcher is present.
				if (m_Dispatcher != null)
				{
					var logMessage = String.Format(
						CultureInfo.InvariantCulture,
						"Upload {0}",
						parameters.ControllerVaultItem);
					m_Dispatcher.LogAuditTrailMessage(parameters.InstrumentName, logMessage, AuditLevel.InformationMask);
				}

				result = base.Upload(parameters);
				if (string.IsNullOrEmpty(result))
				{
					message = Resources.ErrorEmptySchedulerTaskId;
				}
				else
				{
					success = true;
				}
			}
			catch (FaultException<_IServiceFault> faultException)
			{
				message = faultException.Detail.Message;
				sm_Log.Error(message, faultException);
			}
			catch (InstrumentServerException isv)
			{
				message = isv.AllMessages;
			}
			catch (Exception exception)
			{
				sm_Log.Error(exception.Message, exception);
				message = InstrumentServerException.AllErrorMessages(exception);
			}

			if (!success)
			{
				// The message can still be null if a fault carried no detail message, and the
				// exception then gets an empty text.
				string textMessage = message ?? string.Empty;
				throw new InstrumentControllerSchedulerException(textMessage);
			}

			return result;
		}


		/// <inheritdoc />
		/// <summary>
		/// Remove task.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		/// <exception cref="InstrumentControllerSchedulerException">The client can't remove a finished the task.</exception>
		/// <exception cref="ArgumentNullException">Taskinfo is null.</exception>
		public override bool RemoveTask(RemoveTaskParams parameters)
		{
			// The method returns removeResult, which stays false when the call fails and nothing
			// is thrown.
			bool success      = false;
			bool removeResult = false;
			string message    = null;

			if (parameters == null)
				throw new ArgumentNullException("parameters");

			try
			{
				AssureServiceIsRunning();

				sm_Log.Debug("RemoveTask: " + parameters.TaskIdentifier);

				// Success means only that the call completed; a false result from the base is
				// returned as is, with no error raised.
				removeResult = base.RemoveTask(parameters);
				success = true;
			}
			catch (FaultException<_IServiceFault> faultException)
			{
				message = faultException.Detail.Message;
				sm_Log.Error(message, faultException);
			}
			catch (SchedulerClientException scex)
			{
				message = InstrumentServerException.AllErrorMessages(scex);
				sm_Log.Error(scex.Message, scex);
			}
			catch (InstrumentServerException isv)
			{
				message = isv.AllMessages;
			}

			if (!success)
			{
				var textMessage = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ErrorRemoveSchedulerTaskFailedFormat,
					parameters.TaskIdentifier ?? string.Empty,
					message ?? string.Empty);
				// With a dispatcher, a failed removal is recorded at information level and the
				// method returns false; without one, the same text is thrown.
				if (m_Dispatcher != null)
				{
					m_Dispatcher.LogAuditTrailMessage(parameters.InstrumentName, textMessage, AuditLevel.Information);
				}
				else
				{
					throw new InstrumentControllerSchedulerException(textMessage);
				}
			}

			return removeResult;
		}


		/// <summary>
		/// The scheduler call is always followed by log-and-wrap handling for fault and scheduler
		/// exceptions; other exception types pass through unchanged.
		/// </summary>
		public override void SynchronizeCustomized(Chromeleon.Common.Scheduler.Contracts.Data.CustomizedSyncParameters customizedSyncParameters)
		{
			try
			{
				AssureServiceIsRunning();

				// The check keeps the two URL strings from being built when debug logging is off.
				if (sm_Log.IsDebugEnabled)
				{
					string debugMsg = String.Format(
						CultureInfo.InvariantCulture,
						"SynchronizeCustomized {0} to {1}",
						customizedSyncParameters.SourceUrl.ToString(),
						customizedSyncParameters.TargetUrl.ToString());
					sm_Log.Debug(debugMsg);
				}

				base.SynchronizeCustomized(customizedSyncParameters);
			}
			catch (FaultException<_IServiceFault> faultException)
			{
				sm_Log.Error(faultException.Detail.Message, faultException);
				throw new InstrumentControllerSchedulerException(faultException.Detail.Message);
			}
			catch (SchedulerClientException scex)
			{
				string message = InstrumentServerException.AllErrorMessages(scex);
				sm_Log.Error(scex.Message, scex);
				throw new InstrumentControllerSchedulerException(message);
			}
		}

		/// <summary>
		/// Unlike SynchronizeCustomized, this variant rejects null parameters before contacting the
		/// service.
		/// </summary>
		public override void RemovedSynchronizeCustomized(CustomizedSyncParameters customizedSyncParameters)
		{
			if (customizedSyncParameters == null)
			{
				throw new ArgumentNullException("customizedSyncParameters");
			}

			try
			{
				AssureServiceIsRunning();

				if (sm_Log.IsDebugEnabled)
				{
					// Logs whether the final upload should also remove the finished task, together
					// with the source URL.
					sm_Log.DebugFormat(
						"RemovedSynchronizeCustomized (Final Upload: {0}) {1}",
						customizedSyncParameters.UploadSourceItemsAndRemoveFinishedTask,
						customizedSyncParameters.SourceUrl);
				}

				base.RemovedSynchronizeCustomized(customizedSyncParameters);
			}
			catch (FaultException<_IServiceFault> faultException)
			{
				sm_Log.Error(faultException.Detail.Message, faultException);
				throw new InstrumentControllerSchedulerException(faultException.Detail.Message);
			}
			catch (SchedulerClientException scex)
			{
				string message = InstrumentServerException.AllErrorMessages(scex);
				sm_Log.Error(scex.Message, scex);
				throw new InstrumentControllerSchedulerException(message);
			}
		}

		#region Private Methods
		/// <summary>
		/// asserts that the scheduler service is running.
		/// </summary>
		internal void AssureServiceIsRunning()
		{
			// tryAgain is set only by a scheduler start failure that may still be retried, and it
			// keeps the loop below going.
			bool tryAgain = false;
			int i;
			const int numberOfAttempts = 3;

			// Outside service mode the method returns at once, and the scheduler service is
			// neither checked nor started.
			if (InstrumentServerServiceWorker.IsRunningAsService == false)
			{
				// Don't manage the service ourselves in debug mode
				return;
			}

			var starter = new ServiceControllerStarter();
			// The first pass always runs because i is 0; later passes run only after a retryable
			// failure. Trace: failures at i = 0, 1 and 2 each sleep one second and loop, a failure
			// at i = 3 throws, so there are at most four start attempts. A success clears tryAgain
			// and ends the loop.
			for (i = 0; i==0 || (tryAgain == true && i <= numberOfAttempts); i++)
			{
				tryAgain = false;

				try
				{
					// IsServiceCompletelyStarted is passed along with the service name when
					// starting the scheduler service.
					starter.Start("ChromeleonSchedulerServer", IsServiceCompletelyStarted);
				}
				catch (SchedulerClientException cfex)
				{
					string message = Resources.ErrorSchedulerServiceStartFailed;

					if (i<numberOfAttempts)
					{
						tryAgain = true;
						sm_Log.Warn(message, cfex);
						Thread.Sleep(1000);
					}
					else
					{
						sm_Log.Error(message, cfex);
						throw new InstrumentControllerSchedulerException(message, cfex);
					}
				}
				catch (Exception ex)
				{
					string message = Resources.ErrorSchedulerServiceStartFailed;
					sm_Log.Error(message, ex);
					throw new InstrumentControllerSchedulerException(message, ex);
				}
			}
		}
		#endregion

		#region Fields
		/// <summary>
		/// Static logger.
		/// </summary>
		private static readonly ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(InstrumentControllerSchedulerClient)));

		/// <summary>
		/// Object to dispatch messages to a pipe client.
		/// </summary>
		private PipeMessageDispatcher m_Dispatcher;
		#endregion
	}

}
