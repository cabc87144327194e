/*
 * Runs DatabaseCommand objects on commands made by the connection manager. Select returns the
 * rows, with each column converted by the type converter for its expected type, and Execute
 * returns the affected-row count. Both methods follow the same steps. They step out of any ambient
 * transaction, create a command with the resolved timeout, and turn the "{n}" placeholders into
 * prefixed parameter markers. They then add parameters named P0, P1 and so on through
 * DbParameterFactory, and trace, time and count the statement. One converter dictionary serves
 * both for reading results and for building parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Data.Common;
using log4net;

namespace Mivotor.Chromeleon.Data.Server
{
	#region Using directives.

	#endregion

	internal class CommandExecution : ICommandExecution
	{
		public CommandExecution(
		 IConnectionManager connectionManager,
		 DatabaseAttributes attributes,
		 IReadOnlyDictionary<Type, ICommandTypeConverter> typeConverters,
		 int defaultTimeout)
		{
			if (connectionManager == null)
			{
				throw new ArgumentNullException(nameof(connectionManager));
			}
			if (attributes == null)
			{
				throw new ArgumentNullException(nameof(attributes));
			}
			if (typeConverters == null)
			{
				throw new ArgumentNullException(nameof(typeConverters));
			}
			// Rejecting null converters here means later lookups can use the converter they find
			// without checking it for null.
			if (typeConverters.Any(pair => pair.Value == null))
			{
				throw new ArgumentException();
			}

			ConnectionManager = connectionManager;
			DatabaseAttributes = attributes;
			TypeConverters = typeConverters;
			CommandTimeout = defaultTimeout;
			// The factory gets the same dictionary, so parameter types and result types are
			// resolved against one set of converters.
			ParameterFactory = new DbParameterFactory(typeConverters);
		}

		#region Properties

		public IConnectionManager ConnectionManager { get; private set; }

		#endregion

		#region Public methods

		/// <summary>
		/// Each inner list holds one row, with one converted value per entry of resultTypes.
		/// </summary>
		public IList<IList<object>> Select(
		 DatabaseCommand command,
		 IEnumerable<Type> resultTypes,
		 int timeout = -1)
		{
			if (command == null)
			{
				throw new ArgumentNullException(nameof(command));
			}
			if (resultTypes == null)
			{
				throw new ArgumentNullException(nameof(resultTypes));
			}

			//
			// I'm not sure if this is the right solution to ignore the closest TransactionScope,
			// but it's the least intrusive solution to fix the current problem ISTDNT-34062.
			// This ensures the server sql queries are not associated with a transaction in the process
			// and the data is always saved even if the outer code is in a transaction that's been abandoned
			// because of an exception.
			// This is especially required for SQL Server, where an exception occurs if the server statements
			// are run in an abandoned transaction.
			//
			using (var ts = new TransactionScope(TransactionScopeOption.Suppress))
			{
				// Made into an array once, because it is walked again for every row.
				var resultDataTypes = resultTypes.ToArray();
				var dbCommand = CreateCommand(timeout);
				using (dbCommand)
				{
					// The array fixes the order, so placeholder {i} in the text and the parameter
					// named Pi refer to the same value.
					var parameters = command.Parameters.ToArray();
					dbCommand.CommandText = FormatStatement(command.CommandText, parameters.Length);
					AddCommandParameters(dbCommand, parameters);

					TraceCommand(dbCommand, null);
					// The timer spans both running the query and reading every row, not just the
					// execute call.
					using (new PerformanceTimer("Select", ConnectionManager.ConnectionId, PerformanceLog))
					{
						try
						{
							IDataReader reader;
							try
							{
								reader = dbCommand.ExecuteReader();
								// A select is counted only after the reader has opened.
								StatementCounter.AddSelect();
							}
							catch (InvalidOperationException ex)
							{
								throw new DbCommandInvalidOperationException(ErrorMessages.InvalidCommandOperation, ex);
							}

							using (reader)
							{
								var resultValues = new List<IList<object>>();
								while (ReadRow(reader))
								{
									var columnNumber = 0;
									TraceReaderResult(reader);

									var values = new List<object>();
									// This check runs for each row. With no result types it is
									// skipped, and each row then yields an empty list.
									if (resultDataTypes.Length != 0 && resultDataTypes.Length != reader.FieldCount)
									{
										throw new DataException(ErrorMessages.UnexpectedNumberOfColumns);
									}

									foreach (var resultDataType in resultDataTypes)
									{
										// Columns are matched to result types by position, so
										// resultTypes must list the types in column order.
										var value = reader[columnNumber++];
										ICommandTypeConverter converter;
										if (!TypeConverters.TryGetValue(resultDataType, out converter))
										{
											// A type with no converter ends up in the general
											// catch below, which wraps it in a
											// DataAdapterException.
											throw new InvalidOperationException();
										}
										value = converter.ConvertFromDatabase(value);
										values.Add(value);
									}

									resultValues.Add(values);
								}
								return resultValues;
							}
						}
						catch (DbCommandInvalidOperationException e)
						{
							TraceCommand(dbCommand, e);
							throw;
						}
						catch (Exception e)
						{
							var e2 = new DataAdapterException(
							 string.Format(CultureInfo.CurrentCulture, ErrorMessages.CommandFailed, command.CommandText),
							 e);
							TraceCommand(dbCommand, e2);
							throw e2;
						}
					} // PerformanceTimer
				}
			}
		}

		/// <summary>
		/// Returns whatever ExecuteNonQuery reports as the affected-row count.
		/// </summary>
		public int Execute(DatabaseCommand command, int timeout = -1)
		{
			if (command == null)
			{
				throw new ArgumentNullException(nameof(command));
			}

			int res;
			//
			// I'm not sure if this is the right solution to ignore the closest TransactionScope,
			// but it's the least intrusive solution to fix the current problem ISTDNT-34062.
			// This ensures the server sql queries are not associated with a transaction in the process
			// and the data is always saved even if the outer code is in a transaction that's been abandoned
			// because of an exception.
			// This is especially required for SQL Server, where an exception occurs if the server statements
			// are run in an abandoned transaction.
			//
			using (var ts = new TransactionScope(TransactionScopeOption.Suppress))
			{
				var dbCommand = CreateCommand(timeout);
				using (dbCommand)
				{
					var parameters = command.Parameters.ToArray();
					dbCommand.CommandText = FormatStatement(command.CommandText, parameters.Length);
					AddCommandParameters(dbCommand, parameters);

					TraceCommand(dbCommand, null);
					try
					{
						// Unlike in Select, the timer measures only the ExecuteNonQuery call.
						using (new PerformanceTimer("Execute", ConnectionManager.ConnectionId, PerformanceLog))
						{
							res = dbCommand.ExecuteNonQuery();
							StatementCounter.AddExecute();
						}
					}
					catch (InvalidOperationException e)
					{
						var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CommandFailed, command.CommandText);
						var e2 = new DbCommandInvalidOperationException(msg, e);
						TraceCommand(dbCommand, e2);
						throw e2;
					}
					catch (Exception e)
					{
						var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CommandFailed, command.CommandText);
						var e2 = new DataException(msg, e);
						TraceCommand(dbCommand, e2);
						throw e2;
					}
				}
			}
			return res;
		}

		#endregion

		#region Members

		private DatabaseAttributes DatabaseAttributes { get; set; }

		private DbParameterFactory ParameterFactory { get; set; }

		private IReadOnlyDictionary<Type, ICommandTypeConverter> TypeConverters { get; set; }

		private int CommandTimeout { get; set; }

		/// <summary>
		/// A timeout of -1 means "use the default". For example, -1 with a default of 30 gives 30,
		/// while 60 is passed through as 60.
		/// </summary>
		private IDbCommand CreateCommand(int timeout)
		{
			var dbCommand = ConnectionManager.CreateCommand();

			if (timeout == -1)
			{
				timeout = CommandTimeout;
			}
			dbCommand.CommandTimeout = timeout;

			return dbCommand;
		}

		/// <summary>
		/// Wraps InvalidOperationException from Read in the same exception type that Select lets
		/// through unwrapped.
		/// </summary>
		private static bool ReadRow(IDataReader reader)
		{
			try
			{
				return reader.Read();
			}
			catch (InvalidOperationException ex)
			{
				throw new DbCommandInvalidOperationException(ErrorMessages.InvalidCommandOperation, ex);
			}
		}

		/// <summary>
		/// Fills placeholder {i} with the marker prefix plus "P" and i. For example, with prefix
		/// ":" and two parameters, "a = {0} AND b = {1}" becomes "a = :P0 AND b = :P1". Because
		/// string.Format is used, literal braces must be doubled, and a placeholder index of
		/// paramCount or more throws FormatException.
		/// </summary>
		private string FormatStatement(string statement, int paramCount)
		{
			if (statement == null)
			{
				throw new ArgumentNullException(nameof(statement));
			}

			var parameterNames = new object[paramCount];
			for (var columnNumber = 0; columnNumber < paramCount; columnNumber++)
			{
				parameterNames[columnNumber] = DatabaseAttributes.ParameterMarkerPrefix + ParameterFormatter.FormatName(columnNumber);
			}
			return string.Format(statement, parameterNames);
		}

		/// <summary>
		/// The running offset gives each parameter the same index that FormatStatement used for its
		/// marker.
		/// </summary>
		private void AddCommandParameters(IDbCommand command, IEnumerable<CommandParameter> parameters)
		{
			// Create parameters

			var columnNumber = 0;
			foreach (var parameter in parameters)
			{
				var dbParameter = ParameterFactory.CreateDataParameter(command, parameter, columnNumber);
				command.Parameters.Add(dbParameter);
				columnNumber++;
			}
		}

		/// <summary>
		/// Turns a value into text for the trace logs. Strings and byte arrays longer than 255
		/// elements are replaced by a short label unless traceLong is set.
		/// </summary>
		private string FormatTraceValue(object value, bool traceLong)
		{
			string text;
			if (value is DBNull)
			{
				text = "NULL";
			}
			else if (value is string)
			{
				var textValue = (string)value;
				if (textValue.Length > 255 && !traceLong)
				{
					text = "(string data)";
				}
				else
				{
					text = "'" + value + "'";
				}
			}
			else if (value is Guid)
			{
				var guidValue = (Guid)value;
				text = "'" + guidValue.ToString("B") + "'";
			}
			else if (value is DateTime)
			{
				text = "'" + value + "'";
			}
			else if (value is double)
			{
				text = ((double)value).ToString(CultureInfo.InvariantCulture);
			}
			else if (value is byte[])
			{
				var dataValue = (byte[])value;
				if (dataValue.Length > 255 && !traceLong)
				{
					text = "(binary data)";
				}
				else
				{
					var tmp = "";
					foreach (var b in dataValue)
					{
						// "X" adds no leading zero, so the bytes 0x0A and 0x01 render as "A1".
						tmp += b.ToString("X");
					}
					text = "'" + tmp + "'";
				}
			}
			else
			{
				text = value.ToString();
			}

			return text;
		}

		/// <summary>
		/// An error forces the parameter values to be logged at error level, even when the
		/// parameter logger's debug level is off.
		/// </summary>
		private void TraceParameters(IDbCommand command, bool error)
		{
			if (error || ParameterLog.IsDebugEnabled)
			{
				var params_formatted = string.Empty;
				foreach (IDbDataParameter parameter in command.Parameters)
				{
					if (params_formatted.Length != 0)
					{
						params_formatted += @", ";
					}

					var value = parameter.Value;
					var text = FormatTraceValue(value, LongParameterLog.IsDebugEnabled);
					params_formatted += text;
				}

				if (error)
				{
					Log.ErrorFormat("[{0}] Parameters Values=({1})", ConnectionManager.ConnectionId, params_formatted);
				}
				else
				{
					Log.DebugFormat("[{0}] Parameters Values=({1})", ConnectionManager.ConnectionId, params_formatted);
				}
			}
		}

		/// <summary>
		/// Called for each row before conversion, so the raw values from the database are what gets
		/// logged.
		/// </summary>
		private void TraceReaderResult(IDataReader reader)
		{
			if (ResultLog.IsDebugEnabled)
			{
				var params_formatted = string.Empty;
				for (var columnNumber = 0; columnNumber < reader.FieldCount; columnNumber++)
				{
					if (params_formatted.Length != 0)
					{
						params_formatted += @", ";
					}

					var value = reader[columnNumber];
					var text = FormatTraceValue(value, LongResultLog.IsDebugEnabled);
					params_formatted += text;
				}

				Log.DebugFormat("[{0}] Result Values=({1})", ConnectionManager.ConnectionId, params_formatted);
			}
		}

		/// <summary>
		/// On failure the command text and its parameters are always logged at error level.
		/// Otherwise they are logged only when debug logging is enabled.
		/// </summary>
		private void TraceCommand(IDbCommand command, Exception exception)
		{
			if (exception != null || Log.IsDebugEnabled)
			{
				if (exception != null)
				{
					Log.Error(string.Format("[{0}] Execute CommandText=\"{1}\"", ConnectionManager.ConnectionId, command.CommandText), exception);
				}
				else
				{
					Log.DebugFormat("[{0}] Execute CommandText=\"{1}\"", ConnectionManager.ConnectionId, command.CommandText);
				}
				TraceParameters(command, exception != null);
			}
		}

		#endregion

		#region Variables

		private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(CommandExecution)));
		private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(CommandExecution)));
		/// <summary>
		/// The child logger names let parameter, long-parameter, result and long-result tracing
		/// each be switched on separately in the logging configuration.
		/// </summary>
		private static readonly ILog s_ParameterLog = LogManager.GetLogger(LogNames.ShortName(typeof(CommandExecution)) + ".Parameter");
		private static readonly ILog s_LongParameterLog = LogManager.GetLogger(LogNames.ShortName(typeof(CommandExecution)) + ".Parameter.Long");
		private static readonly ILog s_ResultLog = LogManager.GetLogger(LogNames.ShortName(typeof(CommandExecution)) + ".Result");
		private static readonly ILog s_LongResultLog = LogManager.GetLogger(LogNames.ShortName(typeof(CommandExecution)) + ".Result.Long");

		private static ILog Log
		{
			get { return s_Log; }
		}

		private static ILog PerformanceLog
		{
			get { return s_PerformanceLog; }
		}

		private static ILog ParameterLog
		{
			get { return s_ParameterLog; }
		}

		private static ILog LongParameterLog
		{
			get { return s_LongParameterLog; }
		}

		private static ILog ResultLog
		{
			get { return s_ResultLog; }
		}

		private static ILog LongResultLog
		{
			get { return s_LongResultLog; }
		}

		#endregion
	}
}
