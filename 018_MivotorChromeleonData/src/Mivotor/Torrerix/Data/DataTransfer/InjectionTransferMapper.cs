using Mivotor.Torrerix.Data.Common;
using Mivotor.Torrerix.Data;

namespace Mivotor.Torrerix.Data.DataTransfer
{
    /// <summary>
    /// Injection items use every sample mapping from the base class; only the transfer record type
    /// is specific here.
    /// </summary>
    internal class InjectionTransferMapper : SampleBaseTransferMapper
    {
        public InjectionTransferMapper() : base(ItemTypeId.Injection)
        {
        }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new InjectionTransferData();
        }
    }
}
