/*
 * Data record for one package option: a numeric code, a name and an identifier, each marked for
 * both contract schemes.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Updater
{
    [CmDataContract]
    [DataContract]
    public class PackageOption
    {
        [DataMember]
        [CmDataMember]
        public long Code { get; set; }

        [CmDataMember]
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        [CmDataMember]
        public string Identifier { get; set; }
    }
}
