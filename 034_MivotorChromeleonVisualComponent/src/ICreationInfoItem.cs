/*
 * Read-only message text paired with a CreationLogLevel severity.
 */
namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public interface ICreationInfoItem
    {
        string CreationInfo { get; }

        CreationLogLevel Level { get; }
    }
}
