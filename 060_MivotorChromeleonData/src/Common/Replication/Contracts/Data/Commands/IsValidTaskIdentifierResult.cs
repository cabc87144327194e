namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// Result contract for validity checks of a given task identifier.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class IsValidTaskIdentifierResult : CommandHeaderBase
    {
        /// <summary>
        /// Flag for validity.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private bool m_IsValid;

        /// <summary>
        /// Constructs an <see cref="IsValidTaskIdentifierResult"/> object. 
        /// </summary>
        public IsValidTaskIdentifierResult() : this(false)
        {
        }

        /// <summary>
        /// Constructs an <see cref="IsValidTaskIdentifierResult"/> object. 
        /// </summary>
        /// <param name="isValid">The flag if the task identifier string is valid or not.</param>
        public IsValidTaskIdentifierResult(bool isValid)
        {
            // Without a setter, the flag is fixed once it is constructed. Deserialization writes
            // the field directly.
            m_IsValid = isValid;
        }

        /// <summary>
        /// Flag for the validation state of the task 
        /// identifier string. Is true if task identifier 
        /// is valid and false if not.
        /// 
        /// Only the task id will be checked, nothing else. 
        /// </summary>
        public bool IsValid
        {
            // Defaults to false when built with the parameterless constructor.
            get { return m_IsValid; }
        }
    }
}
