using System;
using Mivotor.Chromeleon.Data.Properties;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An exception to indicate invalid types of data items were inserted into a folder.
    /// </summary>
    public class InvalidItemTypeException : ArgumentException
    {
        /// <summary>
        /// Stays null when a constructor without a type argument was used.
        /// </summary>
        private Type m_InvalidType;

        /// <summary>
        /// Initializes a new instance of the InvalidItemTypeException class.
        /// </summary>
        public InvalidItemTypeException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the InvalidItemTypeException class with a message.
        /// </summary>
        /// <param name="message">the message of the exception</param>
        public InvalidItemTypeException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the InvalidItemTypeException class with a message
        /// and an inner exception.
        /// </summary>
        /// <param name="message">the message of the exception</param>
        /// <param name="innerException">inner exception</param>
        public InvalidItemTypeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the InvalidItemTypeException class with a message
        /// and the invalid type.
        /// </summary>
        /// <param name="invalidType">the invalid type that was encountered</param>
        public InvalidItemTypeException(Type invalidType)
            : base(string.Format(Resources.ErrorTypeInvalidFormat, invalidType))
        {
            // The type is kept apart from the message so callers can inspect it without parsing
            // text.
            m_InvalidType = invalidType;
        }

        /// <summary>
        /// Initializes a new instance of the InvalidItemTypeException class with a message
        /// and invalid type.
        /// </summary>
        /// <param name="message">the message of the exception</param>
        /// <param name="invalidType">the invalid type that was encountered</param>
        public InvalidItemTypeException(string message, Type invalidType) : base(message)
        {
            m_InvalidType = invalidType;
        }

        /// <summary>
        /// Initializes a new instance of the InvalidItemTypeException class with a message,
        /// inner exception and invalid type.
        /// </summary>
        /// <param name="message">the message of the exception</param>
        /// <param name="invalidType">the invalid type that was encountered</param>
        /// <param name="innerException">inner exception</param>
        public InvalidItemTypeException(string message, Type invalidType, Exception innerException) : base(message, innerException)
        {
            m_InvalidType = invalidType;
        }

        /// <summary>
        /// Gets the invalid type that was encountered.
        /// </summary>
        public Type InvalidType
        {
            get { return m_InvalidType; }
        }
    }
}
