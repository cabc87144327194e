namespace Mivotor.Chromeleon.Data.Common.Utilities
{
    public static class RecycleBinConstants
    {
        /// <summary>
        /// Recycle bin name must be unique, it is highly unlikely that the user
        /// will name a folder this weird while still wanting it to show up in a tree.
        /// </summary>
        public static readonly string FolderName = "$RecycleBin$";

        /// <summary>
        /// Separator between the items and the attributes.
        /// </summary>
        public static readonly char DataSeparator = '\t';

        /// <summary>
        /// Separator between the individual attributes within the package.
        /// </summary>
        public static readonly char DataFieldSeparator = '|';
        /// <summary>
        /// This is the most items the recycle bin keeps for one parent.
        /// </summary>
        public static readonly int MaxRecycledItemPerParent = 100;
        internal static readonly int ContainerFolderCleanupChunkSize = 500;
    }
}
