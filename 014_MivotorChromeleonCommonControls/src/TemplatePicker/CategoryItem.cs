/*
 * Immutable record of one picker entry: category id and name, item name, image and description.
 * Internal constructors set it once, and the ICategoryItem contract exposes it read-only.
 */
using System.Drawing;

namespace Mivotor.Chromeleon.CommonControls.TemplatePicker
{
    public class CategoryItem : ICategoryItem
    {
        /// <summary>
        /// Without a description, the entry stores an empty string rather than null.
        /// </summary>
        internal CategoryItem(string categoryId, string categoryName, string itemName, Image image) : this(categoryId, categoryName, itemName, image, string.Empty) { }

        internal CategoryItem(string categoryId, string categoryName, string itemName, Image image, string description)
        {
            CategoryId = categoryId;
            CategoryName = categoryName;
            Name = itemName;
            Image = image;
            Description = description;
        }

        public string CategoryId { get; private set; }

        public string CategoryName { get; private set; }

        public Image Image { get; private set; }

        public string Name { get; private set; }
        public string Description { get; private set; }
    }
}
