/*
 * Reply to a revoke locks command. It holds a RevokeResultType outcome, serialized under the
 * member name RevokeResultType.
 */
using System;
using System.ServiceModel;
using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Data.Common.Commands
{
    /// <summary>
    /// Serializable data type that holds the structure/data for a returning revoke locks result operation over the network
    /// </summary>
    [CmDataContract]
    public class RevokeLocksResult : ResultBase
    {

        private RevokeLocksResult()
        {

        }

        /// <summary>
        /// Internal, so code outside this assembly cannot call it. The originating command goes to
        /// the base constructor.
        /// </summary>
        internal RevokeLocksResult(RevokeLocksCommand command, RevokeResultType resultType)
            : base(command)
        {
            Result = resultType;
        }

        public RevokeResultType Result
        {
            get
            {
                RevokeResultType result = m_Result.Value;
                // Maps UnknownEnumValue to Error so readers always get a defined outcome.
                if (result == RevokeResultType.UnknownEnumValue)
                {
                    result = RevokeResultType.Error;
                }

                return result;
            }
            set
            {
                m_Result.Value = value;
            }
        }

        /// <summary>
        /// Defaults to Error, so a result that is never assigned reports failure rather than
        /// success.
        /// </summary>
        [CmDataMember(MemberName = "RevokeResultType")]
        private readonly EnumSerializationAdapter<RevokeResultType> m_Result = new EnumSerializationAdapter<RevokeResultType>(RevokeResultType.Error);
    }


}
