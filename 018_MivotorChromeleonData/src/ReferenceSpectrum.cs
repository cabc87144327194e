using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Reference spectrum item needed for spectral search and matching
    /// </summary>
    [CmDataContract]
    public class ReferenceSpectrum : SelfContainedSpectrum<SpectrumData>, IReferenceSpectrum
    {
        #region Construction

        /// <summary>
        /// Create new reference spectrum item
        /// </summary>
        /// <param name="creationData">Instance of <see cref="SpectrumCreationData"/>, containing information for 
        /// searching reference spectra</param>
        /// <param name="points">Instance of <see cref="IDataPointList"/>, containing spectrum data points</param>
        /// <param name="name">name of this spectrum. Will be used as legend in overlay. The name must not be empty.</param>
        /// <param name="parent">parent item</param>
        /// <seealso cref="SpectrumCreationData"/>
        public ReferenceSpectrum(SpectrumCreationData creationData, IDataPointList points, string name, IParentItem parent)
            : this(creationData, points, name)
        {           
            // The item is built fully by the chained constructor before it is attached, so the
            // parent never sees a spectrum without data. -1 is passed as the position argument for
            // every new or copied item.
            MoveToInternal(-1, parent, ParentChildRelationType.Normal);
        }

        /// <summary>
        /// Create new reference spectrum item
        /// </summary>
        /// <param name="creationData">Instance of <see cref="SpectrumCreationData"/>, containing information for 
        /// searching reference spectra</param>
        /// <param name="points">Instance of <see cref="IDataPointList"/>, containing spectrum data points</param>
        /// <param name="name">name of this spectrum. Will be used as legend in overlay. The name must not be empty.</param>
        /// <seealso cref="SpectrumCreationData"/>
        public ReferenceSpectrum(SpectrumCreationData creationData, IDataPointList points, string name)
            : base(name)
        {            
            // Spectrum data must exist before any property such as Comment is read, since those
            // read through Data.
            CreateSpectrumData(creationData, points);
        }

        /// <summary>
        /// Create new reference spectrum item
        /// </summary>
        /// <param name="creationData">Instance of <see cref="SpectrumCreationData"/>, containing information for 
        /// searching reference spectra</param>
        /// <param name="points">Instance of <see cref="IDataPointList"/>, containing spectrum data points</param>
        /// <seealso cref="SpectrumCreationData"/>
        public ReferenceSpectrum(SpectrumCreationData creationData, IDataPointList points)
            : this(creationData, points, string.Empty)
        {            
        }

        /// <summary>
        /// Create as a copy of the given item.
        /// </summary>
        /// <param name="spectrum">spectrum to be copied</param>
        /// <param name="name">name of the new item</param>
        /// <remarks>The rest of the state of this instance will be identical
        /// to the state of <paramref name="spectrum"/> (except that the current transaction will
        /// be set).
        /// </remarks>
        public ReferenceSpectrum(ISelfContainedSpectrum spectrum, string name, IParentItem parent)
            : base(spectrum, name)
        {
            // The copy runs inside an update-flag scope built from this item and the source, and
            // CloneData runs before the move, so the copy carries the source's data when it is
            // attached to the parent.
            using (new PerformanceTimer("ReferenceSpectrum.Copy", spectrum.ToString(), PerformanceLog))
            using (UpdateFlagCopyScope updateScope = new UpdateFlagCopyScope(this, spectrum))
            {
                CloneData(spectrum);
                MoveToInternal(-1, parent, ParentChildRelationType.Normal);
            }
        }

        /// <summary>
        /// Create new instance as a copy of <paramref name="spectrum"/>, using certain specific data for this instance.
        /// </summary>
        /// <param name="spectrum">Instance to copy.</param>
        /// <param name="id">ID of this instance.</param>
        /// <param name="name">Name of this instance.</param>
        internal ReferenceSpectrum(IReferenceSpectrum spectrum, Guid id, string name,
            IParentItem parent, IDataItemVersionInfo versionInfo)
            : base(spectrum, id, name, versionInfo)
        {
            using (new PerformanceTimer("ReferenceSpectrum.Copy", spectrum.ToString(), PerformanceLog))
            using (UpdateFlagCopyScope updateScope = new UpdateFlagCopyScope(this, spectrum))
            {
                CloneData(spectrum);
                MoveToInternal(-1, parent, ParentChildRelationType.Normal);
            }
        }

        /// <summary>
        /// Unlike the other copy constructors, this one opens no update-flag copy scope, so update
        /// flags are not taken over from the source.
        /// </summary>
        internal ReferenceSpectrum(IReferenceSpectrum spectrum, long versionTransactionNumber, IParentItem parent)
            : base(spectrum, versionTransactionNumber)
        {
            using (new PerformanceTimer("ReferenceSpectrum.Copy", spectrum.ToString(), PerformanceLog))
            {
                CloneData(spectrum);
                MoveToInternal(-1, parent, ParentChildRelationType.Normal);
            }
        }

        /// <summary>
        /// The cache-based constructor creates no data; data is expected to be loaded later through
        /// the cache.
        /// </summary>
        internal ReferenceSpectrum(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber,
            string name,IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId,versionTransactionNumber, name, parent, relativeId, relationType)
        {}

        /// <summary>
        /// Parameterless constructor for serialization.
        /// </summary>
        public ReferenceSpectrum() : base(string.Empty)
        {
            // Serialization needs a usable instance, so empty creation data and an empty point
            // list are set up; the name is an empty string here.
            CreateSpectrumData(new SpectrumCreationData(), new DataPointList());
        }

        /// <summary>
        /// Return the most specialized extension recognized by Chromeleon for this type.
        /// </summary>
        public override string Extension
        {
            get { return "spec"; }
        }

        /// <summary>
        /// Create a new instance of the data associated with this data item.
        /// </summary>
        protected override SpectrumData NewData()
        {
            return new SpectrumData(this);
        }

        /// <summary>
        /// Clone data during construction
        /// </summary>
        /// <param name="item">item, whose data should be used to clone this item's data</param>
        protected override void CloneData(IDataItem item)
        {
            // The lambda builds each cloned SpectrumData bound to the new target item, so the copy
            // does not share its data object with the source.
            CloneData(item, (SpectrumData originalData, DataItem<SpectrumData> targetItem) => new SpectrumData(originalData, targetItem));
        }

        /// <summary>
        /// Copies this item (without versions).
        /// </summary>
        /// <param name="name">name of the copy</param>
        /// <param name="copyChild">callback for children to decide whether to copy them; can also be used for progress reporting</param>
        /// <param name="progressCallback">callback for progress reporting</param>
        /// <param name="copyAborted">to abort the copy operation, set to true</param>
        /// <returns>the copy; the returned instance will have the current version transaction number</returns>
        internal override DataItem CopyItemNoVersions(IParentItem parent, string name,
            Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, DataItem.CopyAborted copyAborted)
        {
            // Reference spectra have no children, so copyChild, progressCallback and copyAborted
            // are not used.
            return new ReferenceSpectrum(this, name, parent);
        }

        /// <summary>
        /// Copies this item (without children).
        /// </summary>
        /// <param name="id">the ID of the copy</param>
        /// <param name="parent">the parent of the copy; to be left unset on a non-root-item.</param>
        /// <param name="name">the name of the copy</param>
        /// <returns>the copy; the returned instance will have the current version transaction number.</returns>
        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            return new ReferenceSpectrum(this, id, name, parent, versionInfo);
        }
        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new ReferenceSpectrum(this, versionTransactionNumber, parent);
        }

        /// <summary>
        /// Feeds all data that should contribute to the data hash into the given callback.
        /// </summary>
        internal override void WriteDataToHashStream(IHashWriter writer)
        {
            base.WriteDataToHashStream(writer);
            // Data is written after the base fields, so the hash covers the spectrum data as well;
            // changing this order changes every stored hash.
            writer.WriteObject(Data);
        }

        #endregion Construction        

        /// <summary>
        /// Get or set arbitrary comment text for this item
        /// </summary>
        public override string Comment
        {
            get { return Data.Comment; }
            set
            {
                // SetChanged is called before the value is stored, then observers are notified
                // with the comment property name.
                SetChanged();
                Data.Comment = value;
                OnPropertyChanged(PropertyComment);
            }
        }
        
    }
}
