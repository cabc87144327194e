/*
 * Carries one smart-detection parameter name as a serializable enum. It is stored in an adapter
 * field that both contract serializers read and write under the name ParameterName.
 */
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Encapsulation of data that is currently not used data vault client
    /// </summary>
    [CmDataContract]
    [ProtoContract]
    public class SmartDetectionSettingTransferData : DetectionSettingTransferDataBase
    {
        /// <summary>
        /// The adapter is created with the object and the field is readonly, so the ParameterName
        /// property always works through this one instance.
        /// </summary>
        [CmDataMember(MemberName = "ParameterName")]
        [ProtoMember(1, IsRequired = false, Name = "ParameterName")]
        private readonly EnumSerializationAdapter<SmartDetectionParameterName> m_ParameterNameAdapter = new EnumSerializationAdapter<SmartDetectionParameterName>();

        public SmartDetectionParameterName ParameterName
        {
            get { return m_ParameterNameAdapter.Value; }
            set { m_ParameterNameAdapter.Value = value; }
        }
    }   
}
