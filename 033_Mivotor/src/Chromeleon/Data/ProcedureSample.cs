/*
 * A sample of a procedure's sequence layout, with its values in ProcedureSampleData. New samples
 * are made from a name alone, or from a name and a parent, which also takes defaults from an
 * ISampleParent and moves the sample under it. Copies come in three kinds. A plain copy clones
 * data, parent link and children. A version copy clones only data and parent link. A cache-loading
 * form does neither. The CopyItemNoVersions and CopyVersion overrides are how callers of the base
 * class reach these private and internal constructors. The copies run inside a PerformanceTimer
 * and, except for the transaction-number copy, an UpdateFlagCopyScope.
 */
using System;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A sample of a sequence layout: the injections a sequence created from the procedure makes
    /// from it.
    /// </summary>
    [CmDataContract]
    public class ProcedureSample : SampleBase<ProcedureSampleData>, IProcedureSample
    {
        /// <summary>
        /// A new sample with the field types of its layout, appended to the layout's samples.
        /// </summary>
        public ProcedureSample(string name, IParentItem parent)
            : this(name)
        {
            // When the parent is not an ISampleParent, the defaults are skipped but the sample is
            // still moved under it.
            var sampleParent = parent as ISampleParent;
            if (sampleParent != null)
            {
                ApplySampleParentDefaults(sampleParent, true);
            }

            // Unlike the copy constructors, which keep the source's ParentRelation, a new sample
            // always joins as a general child.
            MoveToInternal(-1, parent, ParentChildRelationType.GeneralChild);
        }

        public ProcedureSample(string name)
            : base(name)
        {
            // Because the name-and-parent constructor chains here first, the data already exists
            // when the defaults are applied to it.
            CreateData();
        }

        private ProcedureSample(IProcedureSample other, string name, IParentItem parent, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted)
            : base(other, name)
        {
            // The scopes are disposed in reverse order after the children are copied, so the timer
            // covers the whole copy.
            using (new Common.PerformanceTimer("ProcedureSample.Copy", other.ToString(), PerformanceLog))
            using (new UpdateFlagCopyScope(this, other))
            {
                CloneData(other);
                MoveToInternal(-1, parent, other.ParentRelation);
                // This is the only constructor that copies children, passing on the filter,
                // progress callback and abort callback.
                CopyChildren(other, copyChild, progressCallback, copyAborted);
            }
        }

        internal ProcedureSample(IProcedureSample other, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo, bool recursionHint)
            : base(other, id, name, versionInfo)
        {
            using (new Common.PerformanceTimer("ProcedureSample.Copy", other.ToString(), PerformanceLog))
            using (new UpdateFlagCopyScope(this, other))
            {
                CloneData(other);
                // Only this version copy passes recursionHint on to MoveToInternal.
                MoveToInternal(-1, parent, other.ParentRelation, recursionHint);
            }
        }

        internal ProcedureSample(IProcedureSample other, long versionTransactionNumber, IParentItem parent)
            : base(other, versionTransactionNumber)
        {
            using (new Common.PerformanceTimer("ProcedureSample.Copy", other.ToString(), PerformanceLog))
            {
                // Unlike the other two copy constructors, no UpdateFlagCopyScope wraps this copy.
                CloneData(other);
                MoveToInternal(-1, parent, other.ParentRelation);
            }
        }

        /// <summary>
        /// Loading from the cache: neither CreateData nor CloneData runs here.
        /// </summary>
        internal ProcedureSample(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber, string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        {
        }

        public override string Extension
        {
            get { return "smp"; }
        }

        /// <summary>
        /// The number of injections a sequence makes from this sample.
        /// </summary>
        public INumericValue NumberOfInjections
        {
            get { return Data.NumberOfInjections; }
        }

        protected override void InitDataAfterNew()
        {
            base.InitDataAfterNew();
            // The base initialization runs first; then the data is initialized with this sample as
            // its owner.
            Data.Initialize(this);
        }

        protected override ProcedureSampleData NewData()
        {
            // Delegates to NewData(this), so both overloads build the same data type.
            return NewData(this);
        }

        protected override ProcedureSampleData NewData(DataItem item)
        {
            return new ProcedureSampleData(item);
        }

        internal override DataItem CopyItemNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            return new ProcedureSample(this, name, parent, copyChild, progressCallback, copyAborted);
        }

        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            // The overload without a hint delegates with recursionHint set to false.
            return CopyVersion(id, parent, name, versionInfo, false);
        }

        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo, bool recursionHint)
        {
            return new ProcedureSample(this, id, name, parent, versionInfo, recursionHint);
        }

        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new ProcedureSample(this, versionTransactionNumber, parent);
        }
    }
}
