using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    /// <summary>The item types of items this data source makes up from several version 6 objects.</summary>
    internal static class ItemTypes
    {
        /// <summary>A spectral field gathered from the library spectra taken from one injection.</summary>
        public const ItemTypeId LibraryToSpectralField = ItemTypeId.SpectralField;
    }
}
