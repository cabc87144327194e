/*
 * Exposes a single flag telling whether sequence replication support is enabled.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    public interface ISequenceReplicationSupportCheck
    {
        bool IsEnabled { get; }
    }
}
