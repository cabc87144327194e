using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence
{
    /// <summary>
    /// The signature state and the log entries of its steps, as the sequence variables read them.
    /// </summary>
    public interface IElectronicSignatureData
    {
        SignatureStatus Status { get; }

        ITransactionLogEntry SubmitLogEntry { get; }

        ITransactionLogEntry ReviewLogEntry { get; }

        ITransactionLogEntry ApproveLogEntry { get; }
    }

    /// <summary>
    /// The signature data of a sequence's electronic signature; a sequence without a signature has the default
    /// status and no log entries.
    /// </summary>
    public class ElectronicSignatureData : IElectronicSignatureData
    {
        private readonly IElectronicSignature m_Signature;

        public ElectronicSignatureData(IElectronicSignature signature)
        {
            m_Signature = signature;
        }

        public SignatureStatus Status => m_Signature == null ? default(SignatureStatus) : m_Signature.Status;

        public ITransactionLogEntry SubmitLogEntry => m_Signature?.SubmitLogEntry;

        public ITransactionLogEntry ReviewLogEntry => m_Signature?.ReviewLogEntry;

        public ITransactionLogEntry ApproveLogEntry => m_Signature?.ApproveLogEntry;
    }
}
