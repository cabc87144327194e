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

        // The names the MS raw item uses: the default extraction, the segmented scan, and both merged.
        None = PreferCentroidStream,

        FillScans = ForceSegmentedScan,

        MergeScans = Both,
    }
}
