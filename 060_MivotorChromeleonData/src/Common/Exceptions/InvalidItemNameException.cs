namespace Mivotor.Chromeleon.Data.Common.Exceptions
{
    /// <summary>
    /// This exception is supposed to be thrown when the name of an IDataVaultItem is in-valid.
    /// </summary>
    public class InvalidItemNameException : System.ArgumentException
    {
        /// <summary>
        /// Constructs an <see cref="InvalidItemNameException"/> object.
        /// </summary>
        public InvalidItemNameException()
            : base()
        {
        }
        /// <summary>
        /// Constructs an <see cref="InvalidItemNameException"/> object with a description of the error.
        /// </summary>
        /// <param name="message">The description of the error.</param>
        public InvalidItemNameException(string message)
            : base(message)
        {
        }
        /// <summary>
        /// Constructs an <see cref="InvalidItemNameException"/> object with a description of the error
        /// and the System.Exception instance that represents the exception that is reported.
        /// </summary>
        /// <param name="message">The description of the error.</param>
        /// <param name="innerException">The System.Exception instance that represents the exception that is reported.</param>
        public InvalidItemNameException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
