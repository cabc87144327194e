/*
 * Marks the header of scan extraction results; all of its members come from ResultHeaderBase.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class ExtractScanResultHeader:ResultHeaderBase
    {
    }
}
