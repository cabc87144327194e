/*
 * Header type for scan statistics results; every member it carries comes from ResultHeaderBase.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class ExtractScanStatisticsResultHeader : ResultHeaderBase
    {
    }
}
