using System.Drawing;

namespace Mivotor.Chromeleon.CommonControls.TemplatePicker
{
    /// <summary>
    /// Entry shown in the template picker, grouped under its category.
    /// </summary>
    public interface ICategoryItem
    {
        string CategoryId { get; }

        string CategoryName { get; }

        /// <summary>
        /// Not localized name, used to find text resources for localized name and description
        /// </summary>
        string Name { get; }

        Image Image { get; }

        string Description { get; }
    }
}
