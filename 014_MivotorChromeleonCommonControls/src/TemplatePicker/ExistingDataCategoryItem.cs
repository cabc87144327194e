/*
 * Entry wrapping an existing data item, with a null category id, category name "DataItems", and
 * the item's name as its name.
 */
using System.Drawing;

namespace Mivotor.Chromeleon.CommonControls.TemplatePicker
{
    internal class ExistingDataCategoryItem : CategoryItem
    {
        internal ExistingDataCategoryItem(Data.IDataItem dataItem, Image image) : base(null, "DataItems", dataItem.Name, image)
        {
            DataItem = dataItem;
        }

        public Data.IDataItem DataItem { get; private set; }
    }
}
