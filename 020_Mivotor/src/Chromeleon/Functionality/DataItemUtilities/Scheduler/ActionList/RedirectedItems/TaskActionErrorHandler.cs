/*
 * Translates an exception caught while running task actions into a TaskInstanceErrorExceptionBase
 * and keeps it in TaskInstanceErrorException for the caller to read after Catch. Each call
 * overwrites the previous result, so the property holds only the last translation.
 */
using System;
using System.Transactions;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
	class TaskActionErrorHandler
	{
		/// <summary>
		/// Catch the exceptions and get last known error tranlated to a framework exception
		/// </summary>
		/// <param name="exception">The last known exception thrown</param>
		/// <param name="breakAsFatalErrors">If the property is true, the exceptions will be translated to fatal errors</param>
		public void Catch(Exception exception, bool breakAsFatalErrors)
		{
			// The order of the checks matters. Framework exceptions pass through unchanged, and
			// cache or aborted transaction failures become DatabaseTransactionException. Every
			// other type ends as UnknownErrorException or NotSupportedErrorException.
			if (exception is TaskInstanceErrorExceptionBase)
			{
				TaskInstanceErrorException = (TaskInstanceErrorExceptionBase) exception;
			}
			else if (exception is CacheTransactionException)
			{
				TaskInstanceErrorException = new DatabaseTransactionException((CacheTransactionException)exception);
			}
			else if (exception is TransactionAbortedException)
			{
				TaskInstanceErrorException = new DatabaseTransactionException((TransactionAbortedException)exception);
			}
			else if (exception is DataAdapterException)
			{
				// A data adapter failure backed by a SqlException is logged first, and number 4060
				// adds an extra info line. The stored result is UnknownErrorException either way.
				if (exception.InnerException is System.Data.SqlClient.SqlException)
				{
					var sqlException = exception.InnerException as System.Data.SqlClient.SqlException;
					if (sqlException != null && sqlException.Number == 4060)
					{
						TaskInterpreterLogHelper.LogInfo("Sql Database Connection Failed");
					}
					TaskInterpreterLogHelper.LogError(sqlException);
				}
				TaskInstanceErrorException = new UnknownErrorException(exception);
			}

			else if (exception is NotSupportedException)
			{
				TaskInstanceErrorException = new NotSupportedErrorException(exception);
			}
			else
			{
				TaskInstanceErrorException = new UnknownErrorException(exception);
			}

			// When fatal handling is requested, a non-fatal translation is wrapped in
			// FatalErrorException; one that is already fatal is kept as is.
			if (breakAsFatalErrors && TaskInstanceErrorException.ErrorCode.IsFatal == false)
			{
				TaskInstanceErrorException = new FatalErrorException(TaskInstanceErrorException);
			}
		}
		/// <summary>
		/// The translated framework exception
		/// </summary>
		public TaskInstanceErrorExceptionBase TaskInstanceErrorException { get; private set; }
		
	}
}
