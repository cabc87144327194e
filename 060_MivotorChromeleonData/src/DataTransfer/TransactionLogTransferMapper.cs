/*
 * Flattens a transaction log entry into its transfer record by copying its scalar fields,
 * replacing the user with its id, and storing the data source name under DataVaultName.
 */
using Mivotor.Chromeleon.Data.Common;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    public class TransactionLogTransferMapper
    {
		public TransactionLogTransferMapper()
		{
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public TransactionLogData ObjectToTransfer(ITransactionLogEntry log)
		{
			if (log == null)
				throw new ArgumentNullException("log");

			// log.User must be set, since only its Id is kept; TransactionLogDataMapper resolves
			// that id back into an identity.
			var data = new TransactionLogData
			{
				Id = log.Id,
				Number = log.Number,
				UserId = log.User.Id,
				StartTime = log.StartTime,
				Duration = log.Duration,
				Comment = log.Comment,

				DataVaultName = log.DataSourceName,

				ClientComputer = log.ClientComputer
			};

			return data;
		}
	}
}
