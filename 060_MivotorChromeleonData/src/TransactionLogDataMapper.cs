/*
 * Converts transaction log entries between objects and transfer records. Writing is delegated to
 * TransactionLogTransferMapper. Reading resolves the stored user id back into an identity through
 * the injected IdentityMapper and copies the remaining fields.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.DataTransfer;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
	class TransactionLogDataMapper
    {
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public TransactionLogDataMapper(IdentityMapper userMapper)
		{
			if (userMapper == null)
				throw new ArgumentNullException("userMapper");

			UserMapper = userMapper;
			TransferMapper = new TransactionLogTransferMapper();
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public TransactionLogEntry TransferToObject(TransactionLogData data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			
			// GetIdentity throws KeyNotFoundException when the id is found in no source, so a log
			// whose user cannot be resolved fails to read rather than getting a null user.
			IIdentity user = UserMapper.GetIdentity(data.UserId);

			// DataVaultName maps back to DataSourceName, the reverse of the rename done on write.
			var log = new TransactionLogEntry
			{
				Id = data.Id,
				Number = data.Number,
				DataSourceName = data.DataVaultName,
				User = user,
				ClientComputer = data.ClientComputer,
				StartTime = data.StartTime,
				Duration = data.Duration,
				Comment = data.Comment
			};

			return log;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public TransactionLogData ObjectToTransfer(ITransactionLogEntry log)
		{
			// The same TransactionLogTransferMapper instance, created in the constructor, serves
			// every call.
			return TransferMapper.ObjectToTransfer(log);
		}

		private IdentityMapper UserMapper { get; set; }
		private TransactionLogTransferMapper TransferMapper { get; set; }
	}
}
