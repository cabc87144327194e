/*
 * Maps reference spectra for transfer through the shared spectrum mapper, supplying the
 * reference-spectrum type id and an empty ReferenceSpectrumTransferData.
 */
namespace Mivotor.Chromeleon.Data.DataTransfer
{
    using Common;

    class ReferenceSpectrumTransferMapper : SpectrumBaseTransferMapper
    {
        public ReferenceSpectrumTransferMapper() : base(ItemTypeId.ReferenceSpectrum)
        {
        }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new ReferenceSpectrumTransferData();
        }
    }
} // NSP
