namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// Command implementation for validity checks of a given task identifier.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class IsValidTaskIdentifierCommand : CommandHeaderBase
    {
        /// <summary>
        /// In rare cases it is necessary to use this value as the 
        /// task id to detect clients which don't have a proper but
        /// still valid e.g. translation library.
        /// </summary>
        public const string DefaultValueTaskidentifierInvalid = "-I-N-V-A-L-I-D-";

        /// <summary>
        /// The task identifier string to be checked for validity.
        /// </summary>
        private string m_TaskIdentifier;

        /// <summary>
        /// Constructs an <see cref="IsValidTaskIdentifierCommand"/> command.
        /// </summary>
        public IsValidTaskIdentifierCommand()
        {
            // Starts with the invalid marker so the identifier is never null, even when the caller
            // never sets it.
            TaskIdentifier = DefaultValueTaskidentifierInvalid;
        }

        /// <summary>
        /// The full task identifier without additionallhy 
        /// send replication support data structures. 
        ///  
        /// Could be invalid
        /// if send from older clients which have not the correct 
        /// translation library shipped. 
        /// </summary>
        [DataMember]
        [ProtoMember(1, IsRequired = true)]
        public string TaskIdentifier
        {
            get { return m_TaskIdentifier; }
            set
            {
                // Null, including a null assigned during deserialization, is replaced by the
                // invalid marker. The getter therefore never returns null, and a missing
                // identifier is handled like an invalid one.
                if (value == null)
                {
                    m_TaskIdentifier = DefaultValueTaskidentifierInvalid;
                    return;
                }
                m_TaskIdentifier = value;
            }
        }
    }
}
