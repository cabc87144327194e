namespace Mivotor.Chromeleon.Data
{
    using Mivotor.Common.Serialization;

    /// <summary>
    /// The data of the root item above the data vault hosts; it holds nothing beyond the common item data.
    /// </summary>
    [CmDataContract]
    public class RootItemData : ItemData
    {
        public RootItemData(DataItem item)
            : base(item)
        {
        }

        internal RootItemData(RootItemData data, DataItem item)
            : base(data, item)
        {
        }

        internal override ItemData Copy(DataItem newItem)
        {
            return new RootItemData(this, newItem);
        }
    }
}
