namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A folder below a data vault or another folder.
    /// </summary>
    public interface ISubFolder : IFolder
    {
    }
}
