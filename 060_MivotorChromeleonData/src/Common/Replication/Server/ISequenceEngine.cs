using System.Threading.Tasks;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Common.Replication.Server
{
    /// <summary>
    /// Provides method for saving, replicating and uploading x-vault sequences for the X-vault CM.
    /// </summary>
    public interface ISequenceEngine
    {
        void Save(TransactionPackage package);

        bool Upload();

        bool Replicate();

        /// <summary>
        /// Await the returned task before assuming the engine is stopped. The same applies to
        /// CleanUpAsync.
        /// </summary>
        Task StopAsync();

        EngineInformation GetInformation();

        /// <summary>
        /// Meaningful after State has become Error.
        /// </summary>
        EngineErrorInfo LastError { get; }

        EngineState State { get; }

        Task CleanUpAsync();
    }
}
