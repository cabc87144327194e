using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common.Commands;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Exceptions
{
    /// <summary>
    /// Defines entries for different errors that the <see cref="DataVaultException"/> provides
    /// </summary>
    public enum DataVaultError
    {
        /// <summary>
        /// None is the default value and marks the absence of an error.
        /// </summary>
        [EnumMember]
        None,
        [EnumMember]
        UnknownError,
        [EnumMember]
        ServerInternalError,
        [EnumMember]
        CommunicationException,
        /// <summary>
        /// Without EnumMember; stands for error codes this side does not recognise.
        /// </summary>
        UnknownEnumValue,
        // Names the service clients use for the same errors.
        CommunicationError = CommunicationException,
        ServiceError = ServerInternalError,
        GenericError = UnknownError,
        ServerTechnicalProblem = ServerInternalError
    }
}
