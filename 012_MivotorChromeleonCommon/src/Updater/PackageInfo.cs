/*
 * Data record for an update package: an id, a name, a numeric status, an optional total size and a
 * list of options. Every property carries both DataMember and CmDataMember, so it takes part in
 * both contract schemes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;
namespace Mivotor.Chromeleon.Common.Updater
{
    [CmDataContract]
    [DataContract]
    public class PackageInfo
    {
        [CmDataMember]
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        [CmDataMember]
        public string Name { get; set; }

        [DataMember]
        [CmDataMember]
        public double Status { get; set; }

        /// <summary>
        /// Nullable, so the size can be absent.
        /// </summary>
        [DataMember]
        [CmDataMember]
        public long? TotalSize { get; set; }

        [DataMember]
        [CmDataMember]
        public List<PackageOption> Options { get; set; }
    }
}
