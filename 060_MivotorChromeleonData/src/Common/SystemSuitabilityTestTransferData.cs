using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Test payload for a system suitability test. The test content travels as a string in XmlData.
    /// </summary>
    [CmDataContract]
    [ProtoContract]
    public class SystemSuitabilityTestTransferData : SimpleVersionTransferData
    {
        /// <summary>
        /// Name of the test
        /// </summary>
        [CmDataMember(), ProtoMember(1, IsRequired=false)]
        public string TestName { get; set; }

        /// <summary>
        /// Serialized test data
        /// </summary>
        [CmDataMember(), ProtoMember(2, IsRequired = false)]
        public string XmlData { get; set; }
    }
}
