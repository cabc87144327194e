/*
 * SupportedTaskVersion is a serializable data contract that carries one TaskCompatibility value.
 * The value lives in an enum serialization adapter, which the serializer writes as the required
 * "TaskCompatitbilty" member, and the public property reads and writes through that adapter.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    [CmDataContract]
    public class SupportedTaskVersion : ICmExtensibleDataObject
    {
        [CmDataMember(MemberName = "TaskCompatitbilty", IsRequired = true)]
        private readonly EnumSerializationAdapter<TaskCompatibility> m_EnumSerializationAdapterTaskCompatibility;

        public SupportedTaskVersion()
        {
            m_EnumSerializationAdapterTaskCompatibility = new EnumSerializationAdapter<TaskCompatibility>();
            // The adapter has to exist before this line, because the property setter writes
            // straight into it. A new instance therefore starts at TaskCompatibility.V1.
            TaskCompatibility = TaskCompatibility.V1;
        }

        /// <summary>
        /// Gets or sets the supported task compatibility mode.
        /// </summary>
        public TaskCompatibility TaskCompatibility
        {
            get
            {
                return m_EnumSerializationAdapterTaskCompatibility.Value;
            }
            set
            {
                m_EnumSerializationAdapterTaskCompatibility.Value = value;
            }
        }

        #region Implementation of ICmExtensibleDataObject
        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion
    }
}
