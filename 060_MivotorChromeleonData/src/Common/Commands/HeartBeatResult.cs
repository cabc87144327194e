/*
 * Reply to a heart beat command. Its outcome is held in an enum adapter and serialized under the
 * member name HeartBeatResultType.
 */
using System;
using System.ServiceModel;
using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Data.Common.Commands
{
    /// <summary>
    /// Serializable data type that holds the structure/data for a returning heart beat result operation over the network
    /// </summary>
    [CmDataContract]
    public class HeartBeatResult : ResultBase
    {

        private HeartBeatResult()
        {

        }

        /// <summary>
        /// Accepts any CommandBase, not only a heart beat command, and passes it to the base
        /// constructor before storing the outcome.
        /// </summary>
        public HeartBeatResult(CommandBase command, HeartBeatResultType resultType)
            : base(command)
        {
            Result = resultType;
        }

        public HeartBeatResultType Result
        {
            get
            {
                HeartBeatResultType result = m_Result.Value;
                // A stored UnknownEnumValue reads back as Error, the adapter's starting value, so
                // callers never see UnknownEnumValue from this getter.
                if (result == HeartBeatResultType.UnknownEnumValue)
                {
                    result = HeartBeatResultType.Error;
                }
                return result;
            }
            set
            {
                m_Result.Value = value;
            }
        }

        /// <summary>
        /// Starts at Error, so a result whose outcome is never assigned reports Error rather than
        /// success.
        /// </summary>
        [CmDataMember(MemberName = "HeartBeatResultType")]
        private readonly EnumSerializationAdapter<HeartBeatResultType> m_Result = new EnumSerializationAdapter<HeartBeatResultType>(HeartBeatResultType.Error);

    }

}
