
namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// specific interface for signal and chromatogram
    /// </summary>
    internal interface IRawDataItem : IDataItem
    {
        /// <summary>
        /// RawFileDataSource and FileId may point into another mount point, so read raw data
        /// through them rather than through the item's own data source.
        /// </summary>
        IDataSource RawFileDataSource { get; set; }  // the data source of the raw file, could be different to the dataitem's one (cross mountpoint)
        string FileId { get; set; } // raw file id of this item (cross mountpoint)
        byte[] RawFileHash { get; set; }
        bool SkipIntegrityCheck { get; set; }
    }
}
