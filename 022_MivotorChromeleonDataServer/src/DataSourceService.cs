/*
 * Serves the locking endpoints of one data vault over WCF by forwarding each request to the host's
 * LockingService. Each public operation unwraps its XmlSerializationAdapter, runs a private helper
 * that works on the plain command, and wraps the result again. ExecuteCommandBulk runs the same
 * helpers in order over a list of commands. An exception inside a helper's try block is logged and
 * turned into a failure result carrying ServerTechnicalProblem, and the successful results carry
 * the configured heartbeat interval. The vault itself reports no child items.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Xml.Serialization;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Interfaces.Configuration;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Server
{
    // IncludeExceptionDetailInFaults has to be "true" in order to deliver
    // meaningful exceptions to the client
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    internal class DataSourceService : DataSourceServiceBase
    {
        #region Constructor
        
        public DataSourceService()
        {
        }

        public DataSourceService(IDataServerServiceCompatibleServiceHost compatibleServiceHost)
            : base(compatibleServiceHost)
        {
        }
        #endregion
        /// <summary>
        /// Resolved from the host on every access rather than cached, so the helpers always use the
        /// instance the host currently holds.
        /// </summary>
        private LockingService LockingService
        {
            get { return CompatibleServiceHost.LockingService; }
        }

        #region IDataSourceService members

        /// <summary>
        /// Returns all DataItems provided by this DataSource. 
        /// </summary>
        /// <param name="parentId">the id of the parent object</param>
        /// <returns>An IDataItemInfo object for each item provided</returns>
        public override ICollection<DataItemInfo> GetChildren(Guid parentId)
        {
            s_Log.DebugFormat("[{0}] GetChildren ParentId=\"{1}\"", InstanceId, parentId);

            // Returns a new empty list whatever the parent id, unlike the server node, which
            // rejects ids other than its own.
            return new List<DataItemInfo>();
        }

        #region LockingService

        /// <summary>
        /// Acquires locks.
        /// </summary>
        public override XmlSerializationAdapter<AcquireLocksResult> AcquireLocks(XmlSerializationAdapter<AcquireLocksCommand> xmlSerializationAdapter)
        {
            // Unwrap, delegate to the private overload and rewrap: the same pattern that
            // ReleaseLocks, DoHeartBeat, RevokeLocks and GetInfo follow below.
            var command = xmlSerializationAdapter.DataObject;
            var result = AcquireLocks(command);
            return new XmlSerializationAdapter<AcquireLocksResult>(result);
        }

        /// <summary>
        /// Releases locks.
        /// </summary>
        public override XmlSerializationAdapter<ReleaseLocksResult> ReleaseLocks(XmlSerializationAdapter<ReleaseLocksCommand> xmlSerializationAdapter)
        {
            var command = xmlSerializationAdapter.DataObject;
            var result = ReleaseLocks(command);
            return new XmlSerializationAdapter<ReleaseLocksResult>(result);
        }

        /// <summary>
        /// Does heart beat.
        /// </summary>
        public override XmlSerializationAdapter<HeartBeatResult> DoHeartBeat(XmlSerializationAdapter<HeartBeatCommand> xmlSerializationAdapter)
        {
            HeartBeatCommand command = xmlSerializationAdapter.DataObject;
            var result = DoHeartBeat(command);
            return new XmlSerializationAdapter<HeartBeatResult>(result);
        }

        /// <summary>
        /// Instructs the server to clean the lock information of a client
        /// that has logged off.
        /// </summary>
        /// <param name="xmlSerializationAdapter">logoff information</param>
        public override void LogOffClient(XmlSerializationAdapter<LogOffCommand> xmlSerializationAdapter)
        {
            var command = xmlSerializationAdapter.DataObject;

            // Cleanup failures are logged and swallowed; the method returns void, so the client
            // gets no sign that the cleanup failed.
            try
            {
                LockingService.CleanUpUser(command.Requester);
            }
            catch (Exception ex)
            {
                s_Log.Error("", ex);
            }
        }

        /// <summary>
        /// Execute multiple commands in single batch.
        /// </summary>
        /// <param name="xmlSerializationAdapter">commands to be executed</param>
        /// <returns>results of the commands</returns>
        public override XmlSerializationAdapter<BulkResult> ExecuteCommandBulk(XmlSerializationAdapter<BulkCommand> xmlSerializationAdapter)
        {
            // Each command adds exactly one entry to results, in order, so a client can pair every
            // result with its command by index.
            var commands = xmlSerializationAdapter.DataObject.List;

            var results = new List<ResultBase>();

            // Commands run one at a time in list order, so a later command sees any lock state
            // changed by an earlier one in the same batch.
            foreach (var command in commands)
            {
                if (command is AcquireLocksCommand)
                {
                    var result = AcquireLocks(command as AcquireLocksCommand);
                    results.Add(result);
                }
                else if (command is ReleaseLocksCommand)
                {
                    var result = ReleaseLocks(command as ReleaseLocksCommand);
                    results.Add(result);
                }
                else if (command is HeartBeatCommand)
                {
                    var result = DoHeartBeat(command as HeartBeatCommand);
                    results.Add(result);
                }
                else if (command is GetInfoCommand)
                {
                    var result = GetInfo(command as GetInfoCommand);
                    results.Add(result);
                }
                else if (command is RevokeLocksCommand)
                {
                    var result = RevokeLocks(command as RevokeLocksCommand);
                    results.Add(result);
                }
                else
                {
                    // An unrecognized command type gets a null placeholder, which keeps the
                    // results aligned with the commands.
                    results.Add(null);
                }
            }

            return new XmlSerializationAdapter<BulkResult>(new BulkResult(results));
        }

        /// <summary>
        /// Revokes locks at node and all its children.
        /// </summary>
        public override XmlSerializationAdapter<RevokeLocksResult> RevokeLocks(XmlSerializationAdapter<RevokeLocksCommand> xmlSerializationAdapter)
        {
            var command = xmlSerializationAdapter.DataObject;
            var result = RevokeLocks(command);
            return new XmlSerializationAdapter<RevokeLocksResult>(result);
        }

        /// <summary>
        /// Gets information about
        /// 1) number of requester within requester tree being members of a security group
        /// 2) size of whole owner tree
        /// </summary>
        public override XmlSerializationAdapter<GetInfoResult> GetInfo(XmlSerializationAdapter<GetInfoCommand> xmlSerializationAdapter)
        {
            var command = xmlSerializationAdapter.DataObject;
            var result = GetInfo(command);
            return new XmlSerializationAdapter<GetInfoResult>(result);
        }

        #region Helpers

        private AcquireLocksResult AcquireLocks(AcquireLocksCommand command)
        {
            s_Log.DebugFormat("[{0}] AcquireLocks requesterId=[{1}] logonId=\"{2}\"", InstanceId, command.Requester.InstanceId, command.Requester.UserName);

            try
            {
                // The InvalidArgument given here is always replaced by the value
                // LockingService.AcquireLocks returns, unless that call throws, in which case the
                // catch builds a new result.
                var result = new AcquireLocksResult(command, AcquireLocksResultType.InvalidArgument);
                // Locking.LockingService names the type and its static configuration; the
                // unqualified LockingService is the instance property that this class declares.
                result.HearBeatIntervalSec = Locking.LockingService.s_Configuration.HeartBeatIntervalSec;

                AcquireResultItem tree;
                LockingIdentity owner;
                // The locking service decides the outcome, and its two out values, the result tree
                // and the lock owner, are copied onto the result.
                result.Result = LockingService.AcquireLocks(command.Requester, command.CommandTree, command.RevokeOwnLocks, out tree, out owner);
                result.Tree = tree;
                result.Owner = owner;
                return result;
            }
            catch (Exception ex)
            {
                s_Log.Error("exception occurred in AcquireLocks ", ex);
                // The catch builds a new result, so the interval, tree and owner set before the
                // failure are dropped; the client gets InvalidArgument with
                // ServerTechnicalProblem.
                var result = new AcquireLocksResult(command, AcquireLocksResultType.InvalidArgument);
                result.ErrorCode = DataVaultError.ServerTechnicalProblem;
                return result;
            }
        }

        private ReleaseLocksResult ReleaseLocks(ReleaseLocksCommand command)
        {
            s_Log.DebugFormat("[{0}] ReleaseLocks requesterId=\"{1}\", logonId=\"{2}\"", InstanceId, command.Requester.InstanceId, command.Requester.UserName);

            try
            {
                // Success is set in advance because LockingService.ReleaseLocks returns nothing;
                // reaching the return means only that the release did not throw.
                var result = new ReleaseLocksResult(command, ReleaseLocksResultType.Success);
                result.HearBeatIntervalSec = Locking.LockingService.s_Configuration.HeartBeatIntervalSec;

                LockingService.ReleaseLocks(command.Requester, command.CommandTree);
                return result;
            }
            catch (Exception ex)
            {
                s_Log.Error("exception occurred in ReleaseLocks ", ex);
                // The failure result is built without the heartbeat interval, unlike the success
                // path.
                var result = new ReleaseLocksResult(command, ReleaseLocksResultType.InvalidArgument);
                result.ErrorCode = DataVaultError.ServerTechnicalProblem;
                return result;
            }
        }

        private HeartBeatResult DoHeartBeat(HeartBeatCommand command)
        {
            s_Log.DebugFormat("[{0}] DoHeartBeat requesterId=\"{1}\", logonId=\"{2}\"", InstanceId, command.Requester.InstanceId, command.Requester.UserName);
            try
            {
                var result = new HeartBeatResult(command, HeartBeatResultType.Success);
                // Refreshes the requester's heartbeat first; the interval is set afterward, and
                // both happen before the return, so the order does not change a successful result.
                LockingService.DoHeartBeat(command.Requester);

                result.HearBeatIntervalSec = Locking.LockingService.s_Configuration.HeartBeatIntervalSec;

                return result;
            }
            catch (Exception ex)
            {
                s_Log.Error("", ex);
                // A failed heartbeat is always reported as HeartBeatExpired, whatever the
                // exception was, rather than as an argument error.
                var result = new HeartBeatResult(command, HeartBeatResultType.HeartBeatExpired);
                result.ErrorCode = DataVaultError.ServerTechnicalProblem;
                return result;
            }
        }

        private RevokeLocksResult RevokeLocks(RevokeLocksCommand command)
        {
            s_Log.DebugFormat("[{0}] RevokeRecursive requesterId=\"{1}\", logonId=\"{2}\"", InstanceId, command.Requester.InstanceId, command.Requester.UserName);

            try
            {
                // Like a release, a revocation is assumed to succeed and only an exception changes
                // that; it takes CommandItems rather than a command tree.
                var result = new RevokeLocksResult(command, RevokeResultType.Success);
                result.HearBeatIntervalSec = Locking.LockingService.s_Configuration.HeartBeatIntervalSec;

                LockingService.RevokeLocks(command.Requester, command.CommandItems);

                return result;
            }
            catch (Exception ex)
            {
                s_Log.Error("exception occurred in RevokeRecursive ", ex);
                // Revocation failures use RevokeResultType.InvalidArguments, plural, unlike the
                // InvalidArgument of acquire and release.
                var result = new RevokeLocksResult(command, RevokeResultType.InvalidArguments);
                result.ErrorCode = DataVaultError.ServerTechnicalProblem;
                return result;
            }
        }

        private GetInfoResult GetInfo(GetInfoCommand command)
        {
            s_Log.DebugFormat("[{0}] GetInfo requesterId=\"{1}\", logonId=\"{2}\"", InstanceId, command.Requester.InstanceId, command.Requester.UserName);

            try
            {
                var result = new GetInfoResult(command, GetInfoResultType.Success);
                result.HearBeatIntervalSec = Locking.LockingService.s_Configuration.HeartBeatIntervalSec;

                // The whole answer is the tree that the locking service builds from the requester
                // and the command tree.
                var getInfoResultItem = LockingService.GetInfo(command.Requester, command.CommandTree);
                result.Tree = getInfoResultItem;
                return result;
            }
            catch (Exception ex)
            {
                s_Log.Error("exception occurred in RevokeRecursive ", ex);
                // As in the other helpers, the failure result carries only the error type and
                // code, with no tree.
                var result = new GetInfoResult(command, GetInfoResultType.InvalidArguments);
                result.ErrorCode = DataVaultError.ServerTechnicalProblem;
                return result;
            }
        }
        #endregion

        #endregion IDataSourceService
        #endregion

        /// <summary>
        /// Named by LogNames.ShortName of this type, so its entries are kept apart from the base
        /// class logger's.
        /// </summary>
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(LogNames.ShortName(typeof(DataSourceService)));
    }
}
