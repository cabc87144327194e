/*
 * Checks that a sequence report object reports signStatus from the signature data it is given.
 * Signature data with a Reviewed status is passed alongside the assay sequence's sequence. The
 * result is compared with the converter text of SignatureStates.Reviewed.
 */
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Processing.Tests;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    [Collection(AssaySequence.Collection)]
    public class SequenceReportObjectTests
    {
        /// <summary>
        /// Carries only a settable status, and all three of its log entries are null.
        /// </summary>
        private sealed class SignatureData : IElectronicSignatureData
        {
            public SignatureStatus Status { get; set; }

            public ITransactionLogEntry SubmitLogEntry => null;

            public ITransactionLogEntry ReviewLogEntry => null;

            public ITransactionLogEntry ApproveLogEntry => null;
        }

        /// <summary>A sequence that is reviewed but not yet approved reports its signature status as reviewed.</summary>
        [Fact]
        public void TheSignatureStatusOfAReviewedSequence_IsReviewed()
        {
            var sequence = new AssaySequence("U").Sequence;
            var signatureData = new SignatureData { Status = SignatureStatus.Reviewed };

            ReportValue value = new SequenceReportObject(sequence, signatureData, null, null).GetValue("signStatus", ReportVariableArguments.Empty);

            // The expected text comes from the SignatureStates type converter rather than a fixed
            // string.
            Assert.Equal(TypeDescriptor.GetConverter(typeof(SignatureStates)).ConvertToString(SignatureStates.Reviewed), value.StringValue);
        }
    }
}
