/*
 * Wraps calls on a remote sequence client so any exception is logged and turned into a false
 * return, and flattens transaction chunks into one comma-separated string for logging. The out
 * values are set before each call, so on failure callers get Guid.Empty or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using log4net;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
	public static class ReplicationExtensions
	{
		private static readonly ILog s_Log = LogManager.GetLogger(typeof (ReplicationExtensions));

		internal static bool TryGetLastUploadedTxp(this IRemoteSequenceClientWcfExecutor client, out Guid id)
		{
			id = Guid.Empty;
			try
			{
				id = client.GetLastUploadedTxp();
				return true;
			}
			catch (Exception e)
			{
				s_Log.Error("Failed to get the last uploaded txp", e);
			}
			return false;
		}

		internal static string ToDebugString(this List<List<ReplicationTransactionInfo>> chunkList)
		{
			// Chunks and items share the same separator, so chunk boundaries are lost: [[a,b],[c]]
			// gives "a,b,c".
			var strLis = chunkList.Select(chunk => string.Join(",", chunk)).ToList();
			var result = string.Join(",", strLis);
			return result;
		}

		internal static bool TryGetUploadedTxp(this IRemoteSequenceClientWcfExecutor client, out IList<Guid> uploadedIds)
		{
			// The cast two lines down relies on this being a List<Guid>.
			uploadedIds = new List<Guid>();
			try
			{
				IList<Guid> ids = client.GetUploadedTxp();
				((List<Guid>)uploadedIds).AddRange(ids);
				return true;
			}
			catch (Exception e)
			{
				s_Log.Error("Failed to get the uploaded txp's", e);
			}
			return false;
		}
	}
}
