/*
 * Flag tests on a sequence's signature settings, done by bitwise masking of designated states and
 * the current electronic signature status.
 */
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    public static class SignatureExtensions
    {
        public static bool NeedSignatureState(this ISequence sequence, SignatureStates state)
        {
            // True only when every bit of state is designated, so a zero state always passes.
            return ((int)sequence.DesignatedSignatureStates & (int)state) == (int)state;
        }

        public static bool HasSignatureState(this ISequence sequence, SignatureStates state)
        {
            return ((int)sequence.ElectronicSignature.Status & (int)state) == (int)state;
        }

        public static bool HasDesignatedStatus(this ISequence sequence, SignatureStatus status)
        {
            // Keeps only the status bits also set in status, then requires exactly the designated
            // states to remain.
            return (sequence.ElectronicSignature.Status & status) == sequence.DesignatedSignatureStates;
        }

    }
}
