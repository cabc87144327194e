// Type of namespace Mivotor.Chromeleon.Data (part 019, next to IRedirectInfo) that 018 needs; see pending/README.md.
namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Redirect information of an item that was really redirected (as against an empty record).
    /// </summary>
    public interface IValidRedirectInfo : IRedirectInfo
    {
    }
}
