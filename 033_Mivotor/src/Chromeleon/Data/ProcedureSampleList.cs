/*
 * A non-sortable list of procedure samples with no fields of its own. Fields and CustomFields are
 * read through SampleParent from the parent's sample fields on each access. SampleParent throws
 * InvalidOperationException when the list's parent is not an ISampleParent. The constructor passes
 * the count limits and the relation type to the base unchanged.
 */
using System;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The samples of a sequence layout; their fields are the layout's sample fields.
    /// </summary>
    public class ProcedureSampleList : NonSortableItemList<IProcedureSample>, IProcedureSampleList
    {
        internal ProcedureSampleList(ChildCollection masterCollection, int minCount, int maxCount, ParentChildRelationType relationType)
            : base(masterCollection, minCount, maxCount, relationType)
        {
        }

        public IFieldCollection Fields
        {
            get { return SampleParent.SampleFields; }
        }

        public ICustomFieldCollection CustomFields
        {
            get { return SampleParent.SampleCustomFields; }
        }

        private ISampleParent SampleParent
        {
            get
            {
                ISampleParent parent = Parent as ISampleParent;
                if (parent == null)
                {
                    throw new InvalidOperationException(ErrorMessages.InvalidInjectionParent);
                }
                return parent;
            }
        }
    }
}
