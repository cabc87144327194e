/*
 * Header type for file information results; its members all come from ResultHeaderBase.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class MSFileInformationResultHeader : ResultHeaderBase
    {
    }
}
