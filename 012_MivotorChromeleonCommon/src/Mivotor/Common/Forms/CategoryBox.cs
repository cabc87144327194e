using System.Windows.Forms;

namespace Mivotor.Common.Forms
{
    /// <summary>
    /// A titled box that can be collapsed to its title.
    /// </summary>
    public class CategoryBox : Panel
    {
    }
}
