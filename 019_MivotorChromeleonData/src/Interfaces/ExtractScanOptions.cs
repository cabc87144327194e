namespace Mivotor.Chromeleon.Data.Interfaces
{
    ///<summary>
    /// Options to control the scan type extraction from a raw MS file.
    ///</summary>
    public enum ExtractScanOptions
    {
        /// Extract centroid stream if available otherwise extract profile or segmented data.
        PreferCentroidStream = 0,
        
        /// Force extracting segmented data over the profile or centroid data.
        ForceSegmentedScan = 1,

        /// Extract both centroid and profile/segmented data.
        Both = 2,
    }
}
