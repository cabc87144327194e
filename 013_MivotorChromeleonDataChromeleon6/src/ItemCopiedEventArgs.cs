/*
 * Carries the source item and its newly created or reused target to ItemCopied handlers; the
 * constructor rejects a null for either, so handlers can rely on both properties being set.
 */
using System;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    ///     Provides data for the <see cref="Chromeleon6SignatureUpdater.ItemCopied" /> event.
    /// </summary>
    public class ItemCopiedEventArgs
    {
        public IDataItem SourceItemItem { get; private set; }

        public IDataItem TargetItemItem { get; private set; }

        public ItemCopiedEventArgs(IDataItem sourceItem, IDataItem targetItem)
        {
            if (sourceItem == null)
            {
                throw new ArgumentNullException("sourceItem");
            }

            if (targetItem == null)
            {
                throw new ArgumentNullException("targetItem");
            }

            SourceItemItem = sourceItem;
            TargetItemItem = targetItem;
        }
    }
}
