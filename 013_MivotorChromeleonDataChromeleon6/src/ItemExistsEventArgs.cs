using System;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    ///     Provides data for the <see cref="Chromeleon6SignatureUpdater.ItemExists" /> event.
    /// </summary>
    public class ItemExistsEventArgs : EventArgs
    {
        public IDataItem SourceItem { get; private set; }

        public IDataItem TargetItem { get; private set; }

        /// <summary>
        /// Starts at Throw, the enum's default, until a handler sets it.
        /// </summary>
        private OverwriteOption m_OverwriteOption;
        /// <summary>
        ///     Get or set the action that should be performed when an item about to be restored
        ///     already exists in the target data store. The default is <see cref="OverwriteOption.Throw" />. The value of this
        ///     property cannot be set to <see cref="OverwriteOption.Ask" /> or else an
        ///     <see cref="ArgumentException" /> exception  will be thrown.
        /// </summary>
        public OverwriteOption OverwriteOption
        {
            get { return m_OverwriteOption; }
            // Ask would ask the question again without end, so it is rejected.
            set
            {
                if (value == OverwriteOption.Ask)
                {
                    throw new ArgumentException();
                }
                m_OverwriteOption = value;
            }
        }

        public ItemExistsEventArgs(IDataItem sourceItem, IDataItem targetItem)
        {
            if (sourceItem == null)
            {
                throw new ArgumentNullException("sourceItem");
            }

            if (targetItem == null)
            {
                throw new ArgumentNullException("targetItem");
            }

            SourceItem = sourceItem;
            TargetItem = targetItem;
        }
    }
}
