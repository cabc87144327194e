/*
 * Contract for a download command that carries a settable chunk count.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    public interface IDownloadCommand
    {
        int NumberOfChunks { get; set; }
    }
}
