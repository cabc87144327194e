/*
 * Sends each spectral field request to one of two mappers by looking up the item's stored object
 * location. Library locations go to the library mapper, and all other locations go to the raw 3D
 * data mapper. Both mappers live as long as this instance, so state the raw 3D mapper keeps
 * between calls is preserved.
 */
namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    internal class SpectralFieldMapper:BaseChromeleon6Mapper, ISpectralFieldMapper
    {
        private RawData3dToSpectralFieldMapper m_RawData3DToSpectralFieldMapper;
        private LibraryToSpectralFieldMapper m_LibraryToSpectralFieldMapper;

        public SpectralFieldMapper(Chromeleon6ConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof (ISpectralField))
        {
            m_RawData3DToSpectralFieldMapper = new RawData3dToSpectralFieldMapper(connectionAdapter);
            m_LibraryToSpectralFieldMapper = new LibraryToSpectralFieldMapper(connectionAdapter);
        }

        /// <summary>
        /// The lookup runs again on every call, keyed by item.Id. A location of any other type,
        /// including null, selects the raw 3D mapper.
        /// </summary>
        private ISpectralFieldMapper GetSpectralFieldMapper(IDataItem item)
        {
            IObjLocation objLocation = ConnectionAdapter.ObjLocationGuidMapping.GetObjLocation(item.Id);
            if (objLocation is LibraryToSpectralFieldObjLocation)
            {
                return m_LibraryToSpectralFieldMapper;
            }
            return m_RawData3DToSpectralFieldMapper;

        }

        public override void LoadData(IDataItem item)
        {
            ISpectralFieldMapper mapper = GetSpectralFieldMapper(item);
            mapper.LoadData(item);
        }

        public ValuePair<int> LoadFieldSpectra(ISpectralField field, int required)
        {
            ISpectralFieldMapper mapper = GetSpectralFieldMapper(field);
            return mapper.LoadFieldSpectra(field, required);
        }

        public void LoadSpectraRetentionTimes(ISpectralField field)
        {
            ISpectralFieldMapper mapper = GetSpectralFieldMapper(field);
            mapper.LoadSpectraRetentionTimes(field);
        }
    }
}
