namespace Mivotor.Chromeleon.Data
{
    using System;

    /// <summary>
    /// A folder below a data vault or another folder.
    /// </summary>
    public class SubFolder : Folder<FolderData>, ISubFolder
    {
        /// <summary>
        /// Initializes a new folder with the specified name, not yet placed anywhere.
        /// </summary>
        public SubFolder(string name) : base(name)
        {
            CreateData();
        }

        /// <summary>
        /// Initializes a new folder with the specified name in the specified parent.
        /// </summary>
        public SubFolder(string name, IParentItem parent)
            : this(name)
        {
            MoveToInternal(-1, parent, ParentChildRelationType.Normal);
        }

        /// <summary>
        /// A folder without name, as the serializer makes it before it reads the folder (a restore
        /// of a backup).
        /// </summary>
        private SubFolder()
            : this(string.Empty)
        {
        }

        internal SubFolder(IFolder folder, Guid id, string name, IDataItemVersionInfo versionInfo)
            : base(folder, id, name, versionInfo)
        {
        }

        internal SubFolder(IFolder folder, long versionTransactionNumber) : base(folder, versionTransactionNumber)
        {
        }

        internal SubFolder(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber,
            string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        {
        }

        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            return new SubFolder(this, id, name, versionInfo);
        }

        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new SubFolder(this, versionTransactionNumber);
        }

        protected override FolderData NewData()
        {
            return new FolderData(this);
        }
    }
}
