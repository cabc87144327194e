/*
 * Handles injection items by reusing the sample mapping in SampleBaseTransferMapper and supplying
 * InjectionTransferData as the object that mapping fills.
 */
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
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
