using System;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    ///     Provides data for the <see cref="Chromeleon6SignatureUpdater.SignatureVerificationFailed" /> event.
    /// </summary>
    public class SignatureVerificationFailedEventArgs : EventArgs
    {
        public ISequence Sequence { get; private set; }

        /// <summary>
        /// Starts at Throw, the enum's default, until a handler sets it.
        /// </summary>
        private SignatureOption m_SignatureOption;
        /// <summary>
        ///     Get or set the signature action that should be performed when the signature verification
        ///     fails. The default is <see cref="SignatureOption.Throw" />. The value of this property cannot be set to
        ///     <see cref="SignatureOption.Ask" /> or else an <see cref="ArgumentException" /> exception will be
        ///     thrown.
        /// </summary>
        public SignatureOption SignatureOption
        {
            get { return m_SignatureOption; }
            set
            {
                // Ask would ask the question again without end, so it is rejected.
                if (value == SignatureOption.Ask)
                {
                    throw new ArgumentException();
                }
                m_SignatureOption = value;
            }
        }

        public SignatureVerificationFailedEventArgs(ISequence sequence)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException("sequence");
            }
            Sequence = sequence;
        }
    }
}
