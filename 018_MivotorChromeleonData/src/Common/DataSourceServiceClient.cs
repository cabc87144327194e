/*
 * Sends locking, heartbeat, log-off, discovery and admin requests to a named data source through
 * the base client's UseServiceImpl, each time naming the service contract and result type and
 * passing a lambda that makes the call. Commands are wrapped in XmlSerializationAdapter before
 * sending, and results are unwrapped through DataObject. A client built from a name has no
 * Address, so IsInternalService is true and GetInternalService looks the service up by Name. A
 * client built from a Uri keeps the normalized address string, which CreateChannel uses.
 */
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Mivotor.Chromeleon.Data.Common
{
    public class DataSourceServiceClient : DataServiceClient
    {
        public DataSourceServiceClient(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new StringArgumentNullOrEmptyException("name");
            }
            Name = name;
        }

        public DataSourceServiceClient(Uri address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }
            var builder = new UriBuilder(address);
            builder.Host = UriHelper.GetDnsSafeHostName(builder.Host);
            address = builder.Uri;
            Address = address.ToString();
            string[] segments = address.Segments;
            Name = segments[segments.Length - 1];
        }

        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(DataSourceServiceClient)));

        public string Address
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        protected override int CommunicationErrorCachePeriod
        {
            get
            {
                return 180000;
            }
        }

        public void PublishDiscoveryInfo()
        {
            // The lambda returns 0 only because UseServiceImpl needs a result type; the value is
            // discarded.
            UseServiceImpl<IDataSourceService, int>(
                service =>
                {
                    service.PublishDiscoveryInfo();
                    return 0;
                });
        }

        protected override IDataService CreateChannel()
        {
            return CreateChannel<IDataSourceService>(Address);
        }

        protected override bool IsInternalService
        {
            get
            {
                return string.IsNullOrEmpty(Address);
            }
        }

        /// <summary>
        /// Casting through object lets the concrete vault service be cast to the generic TService;
        /// if it does not implement TService, the cast throws InvalidCastException at run time.
        /// </summary>
        protected override TService GetInternalService<TService>()
        {
            return (TService)(object)DataServiceController.GetInternalDataVaultService(Name);
        }

        public AcquireLocksResult AcquireLocks(AcquireLocksCommand command)
        {
            // The guard keeps the full XML serialization of the command, done only for the debug
            // log, from running when debug logging is off; the command is serialized again when it
            // is sent.
            if (s_Log.IsDebugEnabled)
            {
                s_Log.DebugFormat("[{0}] Sending AcquireLocksCommand logonId=\"{1}\"", command.Requester.InstanceId, command.Requester.UserName);
                var writer = new StringWriter();
                new XmlSerializationAdapter<AcquireLocksCommand>(command).WriteXml(new XmlTextWriter(writer));
                s_Log.Debug(writer.ToString());
            }
            var response = UseServiceImpl<ILockingService, XmlSerializationAdapter<AcquireLocksResult>>(service =>
                service.AcquireLocks(new XmlSerializationAdapter<AcquireLocksCommand>(command)));
            // DataObject unwraps the result from the adapter that came back through the service
            // call.
            return response.DataObject;
        }

        public ReleaseLocksResult ReleaseLocks(ReleaseLocksCommand command)
        {
            s_Log.DebugFormat("[{0}] Sending ReleaseLocksCommand logonId=\"{1}\"", command.Requester.InstanceId,
                              command.Requester.UserName);
            var response = UseServiceImpl<ILockingService, XmlSerializationAdapter<ReleaseLocksResult>>(service =>
                service.ReleaseLocks(new XmlSerializationAdapter<ReleaseLocksCommand>(command)));
            return response.DataObject;
        }

        public HeartBeatResult DoHeartBeat(HeartBeatCommand command)
        {
            s_Log.DebugFormat("[{0}] Sending HeartBeat logonId=\"{1}\"", command.Requester.InstanceId,
                              command.Requester.UserName);
            var response = UseServiceImpl<ILockingService, XmlSerializationAdapter<HeartBeatResult>>(service =>
                service.DoHeartBeat(new XmlSerializationAdapter<HeartBeatCommand>(command)));
            return response.DataObject;
        }

        public void LogOffClient(LogOffCommand command)
        {
            s_Log.DebugFormat("[{0}] Sending LogOff logonId=\"{1}\"", command.Requester.InstanceId,
                              command.Requester.UserName);
            // Returning null satisfies the object result type; the log-off call itself has no
            // result.
            UseServiceImpl<IDataSourceService, object>(service => 
                {
                    service.LogOffClient(new XmlSerializationAdapter<LogOffCommand>(command)); 
                    return null;
                });
        }

        public List<ResultBase> ExecuteCommandBulk(IEnumerable<CommandBase> commands)
        {
            s_Log.Debug("Sending Bulk");
            // All commands go in one BulkCommand and one service call, and the returned List holds
            // their results as ResultBase.
            var response = UseServiceImpl<ILockingService, XmlSerializationAdapter<BulkResult>>(service =>
                service.ExecuteCommandBulk(new XmlSerializationAdapter<BulkCommand>(new BulkCommand(commands))));
            return response.DataObject.List;
        }

        public RevokeLocksResult RevokeLocks(RevokeLocksCommand command)
        {
            // Revoking locks and GetInfo go through the admin contract ILockingAdminService rather
            // than ILockingService.
            var response = UseServiceImpl<ILockingAdminService, XmlSerializationAdapter<RevokeLocksResult>>(service =>
                service.RevokeLocks(new XmlSerializationAdapter<RevokeLocksCommand>(command)));
            return response.DataObject;
        }

        public GetInfoResult GetInfo(GetInfoCommand command)
        {
            var response = UseServiceImpl<ILockingAdminService, XmlSerializationAdapter<GetInfoResult>>(service =>
                service.GetInfo(new XmlSerializationAdapter<GetInfoCommand>(command)));
            return response.DataObject;
        }
    }
}
