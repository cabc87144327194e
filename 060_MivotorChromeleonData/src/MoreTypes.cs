// Further types the data layer names and no file declared; members are those their callers use.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Data.Common.Replication.Client;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>One stored extensible value: property name and value.</summary>
    public class ExtensibleValueRecord
    {
        public ExtensibleValueRecord(string propertyName, object value)
        {
            PropertyName = propertyName;
            Value = value;
        }

        public string PropertyName { get; private set; }

        public object Value { get; private set; }
    }

    /// <summary>Tells the schema version of the database a mapper works on.</summary>
    public interface IDatabaseSchemaVersionProvider
    {
        Version PresentSchemaVersion { get; }
    }
}

namespace Mivotor.Chromeleon.Data.Common.Commands
{
    /// <summary>
    /// The child item infos of a locking request or result (serialized as a list), also looked up
    /// by item id (the data vault server's lock tree traversals).
    /// </summary>
    public class ItemInfoCollection<T> : List<T> where T : ItemInfoBase
    {
        public bool Contains(Guid id)
        {
            return Exists(item => item.Id == id);
        }

        /// <summary>The child with the given id; none throws <see cref="KeyNotFoundException"/>.</summary>
        public T this[Guid id]
        {
            get
            {
                T item = Find(child => child.Id == id);
                if (item == null)
                    throw new KeyNotFoundException(id.ToString());
                return item;
            }
        }
    }
}

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>Run header of an MS raw file as the raw file service sends it.</summary>
    [DataContract(Namespace = RawFileServiceDiscovery.Namespace)]
    public class CmRunHeader
    {
        [DataMember] public double StartTime { get; set; }
        [DataMember] public double EndTime { get; set; }
        [DataMember] public double ExpectedRuntime { get; set; }
        [DataMember] public int FirstSpectrum { get; set; }
        [DataMember] public int LastSpectrum { get; set; }
        [DataMember] public double LowMass { get; set; }
        [DataMember] public double HighMass { get; set; }
        [DataMember] public double MassResolution { get; set; }
        [DataMember] public double MaxIntegratedIntensity { get; set; }
        [DataMember] public int MaxIntensity { get; set; }
        [DataMember] public int ToleranceUnit { get; set; }
    }
}

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    /// <summary>Asks the transaction package execution service to remove the temporary data of an item.</summary>
    [DataContract]
    [ProtoContract]
    public class CleanUpTempDataCommand : CommandHeaderBase
    {
    }

    /// <summary>Answer to <see cref="CleanUpTempDataCommand"/>.</summary>
    [DataContract]
    [ProtoContract]
    public class CleanUpTempDataResult : CommandHeaderBase
    {
    }
}

namespace Mivotor.Chromeleon.Data.Common.Replication
{
    /// <summary>A transaction package execution client that picks its server through a data vault load balancer.</summary>
    public interface ILoadBalancedTxpExecutionClient : ITxpExecutionServiceClient, IDisposable
    {
    }
}

namespace Mivotor.Chromeleon.Data.Configuration.AuditTrail
{
    /// <summary>Base of the localizations of the objects an admin audit trail record describes.</summary>
    internal abstract class AuditTrailObjectLocalization : IAuditTrailObjectLocalization
    {
        protected AuditTrailObjectLocalization(string typeName)
        {
            TypeName = typeName;
        }

        public string TypeName { get; private set; }

        public abstract string GetLocalizedObjectName(string objectName);

        public abstract string GetLocalizedPropertyName(string propertyName);

        public abstract Func<string, string> GetPropertyValueLocalizer(string propertyName);
    }
}
