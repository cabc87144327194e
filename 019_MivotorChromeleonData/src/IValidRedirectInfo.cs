namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Redirect information of an item that was really redirected (as against an empty record).
    /// </summary>
    public interface IValidRedirectInfo : IRedirectInfo
    {
    }
}
