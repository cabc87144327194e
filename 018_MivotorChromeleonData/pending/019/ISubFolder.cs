// Type of namespace Mivotor.Chromeleon.Data (part 019, the item interfaces) that 018 needs; see pending/README.md.
namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A folder below a data vault or another folder.
    /// </summary>
    public interface ISubFolder : IFolder
    {
    }
}
