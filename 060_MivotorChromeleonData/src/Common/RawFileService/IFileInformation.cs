/*
 * Read-only facts about a stored raw file: whether it exists, its integrity check outcome, hash,
 * size, item count and location.
 */
namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    public interface IFileInformation
    {
        bool Exists { get; }
        bool IntegrityCheckFailed { get; }
        byte[] RawFileHash { get; }
        long Size { get; }
        int ItemCount { get; }
        string Location { get; }
    }
}
