using System;
using System.ServiceModel;
using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Data.Common.Commands
{
    /// <summary>
    /// Serializable data type that holds the structure/data for a returning release locks result operation over the network
    /// </summary>
    [CmDataContract]
    public class ReleaseLocksResult : ResultBase
    {

        private ReleaseLocksResult()
        {
        }

        /// <summary>
        /// Internal, so only this assembly builds release results.
        /// </summary>
        internal ReleaseLocksResult(ReleaseLocksCommand command, ReleaseLocksResultType resultType) : base(command)
        {
            Result = resultType;
        }

        public ReleaseLocksResultType Result
        {
            get
            {
                // Unknown wire values read as Error, the same value a freshly created object
                // defaults to.
                ReleaseLocksResultType result = m_Result.Value;
                if (result == ReleaseLocksResultType.UnknownEnumValue)
                {
                    result = ReleaseLocksResultType.Error;
                }
                return result;
            }
            set
            {
                m_Result.Value = value;
            }
        }
        /// <summary>
        /// Serialized under the name ReleaseResultType.
        /// </summary>
        [CmDataMember(MemberName = "ReleaseResultType")]
        private readonly EnumSerializationAdapter<ReleaseLocksResultType> m_Result = new EnumSerializationAdapter<ReleaseLocksResultType>(ReleaseLocksResultType.Error);
    }
}
