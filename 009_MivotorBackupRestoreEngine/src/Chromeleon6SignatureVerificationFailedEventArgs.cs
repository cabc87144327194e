using System;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// The handler writes back Result and ApplyToAll; ApplyToAll marks the answer as valid for
    /// later items that also fail.
    /// </summary>
    public class Chromeleon6SignatureVerificationFailedEventArgs : EventArgs
    {
        /// <summary>
        /// Name of the item which failed the verify
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// A flag whether the result can be applied to all results that fail the verification
        /// </summary>
        public bool ApplyToAll { get; set; }

        /// <summary>
        /// How should restore process go
        /// </summary>
        public FailedSignatureResult Result { get; set; }
    }
}
