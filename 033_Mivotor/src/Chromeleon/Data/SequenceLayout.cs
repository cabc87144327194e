/*
 * A procedure's sequence layout item: its table layout, bracket limits and sample fields live in
 * SequenceLayoutData, and its samples are children. The settable properties share one pattern:
 * compare, SetChanged, store, then raise a property-changed notification with a public name
 * constant, so setting an equal value neither marks the item changed nor notifies. As the
 * ISampleParent of its samples, it gives ProcedureSample and ProcedureSampleList the same field
 * collections through explicit interface members. Its constructors and copy overrides mirror
 * ProcedureSample's. The static members supply the sample name wildcards and the default field set
 * of a new layout.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The layout of the sequences a procedure creates: the samples, their fields and the brackets
    /// they are placed in.
    /// </summary>
    [CmDataContract]
    public class SequenceLayout : ParentItem<SequenceLayoutData>, ISequenceLayout, ISampleParent
    {
        /// <summary>
        /// The names that the matching setters pass to OnPropertyChanged.
        /// </summary>
        public const string PropertyTableLayout = "TableLayout";
        public const string PropertyMaxSamplesPerBracket = "MaxSamplesPerBracket";
        public const string PropertyMaxBrackets = "MaxBrackets";
        public const string PropertyNumberOfAlternatingBrackets = "NumberOfAlternatingBrackets";

        /// <summary>
        /// Wrapped with AsReadOnly so callers cannot change the one shared list.
        /// </summary>
        private static readonly IList<IWildcard> s_SampleNameWildcards = new List<IWildcard>
        {
            new Wildcard("#n", "Injection number"),
            new Wildcard("#p", "Sampler position"),
            new Wildcard("#i", "Injection volume"),
            new Wildcard("#r", "Replicate number"),
            new Wildcard("#y", "Number of the sample type"),
            new Wildcard("#b", "Block number"),
            new Wildcard("##", "#")
        }.AsReadOnly();

        /// <summary>
        /// The wildcards a sample name of the layout may hold, replaced in this order when a sequence is created.
        /// </summary>
        public static IList<IWildcard> SampleNameWildcards
        {
            get { return s_SampleNameWildcards; }
        }

        /// <summary>
        /// Built once, when the type initializes, and the same instance is returned to every
        /// caller.
        /// </summary>
        private static readonly IFieldCollection s_OriginalDefaultFieldCollection = CreateOriginalDefaultFieldCollection();

        public SequenceLayout(string name)
            : base(name)
        {
            // The base constructor has already run with the name before this check.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            CreateData();
        }

        private SequenceLayout(SequenceLayout other, string name, IParentItem parent, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, DataItem.CopyAborted copyAborted)
            : base(other, name)
        {
            using (new Common.PerformanceTimer("SequenceLayout.Copy", other.ToString(), DataItem.PerformanceLog))
            using (new UpdateFlagCopyScope(this, other))
            {
                CloneData(other);
                // Unlike ProcedureSample copies, a layout copy always joins as a general child,
                // whatever the source's relation.
                MoveToInternal(-1, parent, ParentChildRelationType.GeneralChild);
                CopyChildren(other, copyChild, progressCallback, copyAborted);
            }
        }

        internal SequenceLayout(SequenceLayout other, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo)
            : base(other, id, name, versionInfo)
        {
            using (new Common.PerformanceTimer("SequenceLayout.Copy", other.ToString(), DataItem.PerformanceLog))
            using (new UpdateFlagCopyScope(this, other))
            {
                CloneData(other);
                // The version copy takes data and parent link but no children.
                MoveToInternal(-1, parent, ParentChildRelationType.GeneralChild);
            }
        }

        internal SequenceLayout(SequenceLayout other, long versionTransactionNumber, IParentItem parent)
            : base(other, versionTransactionNumber)
        {
            using (new Common.PerformanceTimer("SequenceLayout.Copy", other.ToString(), DataItem.PerformanceLog))
            {
                // Unlike the other copy constructors, no UpdateFlagCopyScope wraps this copy.
                CloneData(other);
                MoveToInternal(-1, parent, ParentChildRelationType.GeneralChild);
            }
        }

        internal SequenceLayout(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber, string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        {
        }

        /// <summary>
        /// The fields of the samples of a new layout: the sample fields and the number of
        /// injections made from each sample.
        /// </summary>
        public static IFieldCollection OriginalDefaultFieldCollection
        {
            get { return s_OriginalDefaultFieldCollection; }
        }

        public string TableLayout
        {
            get { return Data.TableLayout; }
            set
            {
                // Strings compare by value, so "" and null count as different and a change between
                // them notifies.
                if (Data.TableLayout != value)
                {
                    SetChanged();
                    Data.TableLayout = value;
                    OnPropertyChanged(PropertyTableLayout);
                }
            }
        }

        /// <summary>
        /// Has no setter here; the value comes only from the data.
        /// </summary>
        public bool UseBracketAfterSequenceHeader
        {
            get { return Data.UseBracketAfterSequenceHeader; }
        }

        public int MaxSamplesPerBracket
        {
            get { return Data.MaxSamplesPerBracket; }
            set
            {
                if (Data.MaxSamplesPerBracket != value)
                {
                    SetChanged();
                    Data.MaxSamplesPerBracket = value;
                    OnPropertyChanged(PropertyMaxSamplesPerBracket);
                }
            }
        }

        public int MaxBrackets
        {
            get { return Data.MaxBrackets; }
            set
            {
                if (Data.MaxBrackets != value)
                {
                    SetChanged();
                    Data.MaxBrackets = value;
                    OnPropertyChanged(PropertyMaxBrackets);
                }
            }
        }

        public int NumberOfAlternatingBrackets
        {
            get { return Data.NumberOfAlternatingBrackets; }
            set
            {
                if (Data.NumberOfAlternatingBrackets != value)
                {
                    SetChanged();
                    Data.NumberOfAlternatingBrackets = value;
                    OnPropertyChanged(PropertyNumberOfAlternatingBrackets);
                }
            }
        }

        public IFieldCollection Fields
        {
            get { return Data.Fields; }
        }

        public ICustomFieldCollection CustomFields
        {
            get { return Data.CustomFields; }
        }

        public IProcedureSampleList Samples
        {
            // Samples come from the child collections, while Fields and CustomFields come from the
            // data.
            get { return Children.ProcedureSamples; }
        }

        IFieldCollection ISampleParent.SampleFields
        {
            // These return the same collections as Fields and CustomFields, and are reachable only
            // through ISampleParent.
            get { return Data.Fields; }
        }

        ICustomFieldCollection ISampleParent.SampleCustomFields
        {
            get { return Data.CustomFields; }
        }

        protected override SequenceLayoutData NewData()
        {
            return new SequenceLayoutData(this);
        }

        internal override DataItem CopyItemNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, DataItem.CopyAborted copyAborted)
        {
            return new SequenceLayout(this, name, parent, copyChild, progressCallback, copyAborted);
        }

        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            return new SequenceLayout(this, id, name, parent, versionInfo);
        }

        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new SequenceLayout(this, versionTransactionNumber, parent);
        }

        internal override void WriteDataToHashStream(IHashWriter writer)
        {
            base.WriteDataToHashStream(writer);
            // The data is written after the base content, so the layout's hash covers its data
            // values.
            writer.WriteObject(Data);
        }

        private static IFieldCollection CreateOriginalDefaultFieldCollection()
        {
            // Clone leaves the shared SampleDefaults.OriginalPropertyFields unchanged by the adds
            // below. The cast throws InvalidCastException if Clone returns another collection
            // type.
            var fields = (FieldCollection)SampleDefaults.OriginalPropertyFields.Clone();
            // The number-of-injections field takes its value types from
            // ProcedureDefaults.CloneTypes.
            fields.Add(new Field(ProcedureSampleData.PropertyNumberOfInjections, "Number Of Injections", "Number Of Injections",
                ProcedureDefaults.CloneTypes(ProcedureSampleData.PropertyNumberOfInjections)));
            // The sample's name (the item's own, no typed value): 034's layout columns and launch name it.
            fields.Add(new Field("Name", "Name", "Name"));
            return fields;
        }
    }
}
