using System;
using ProtoBuf;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.ProtoBuf;


namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    [CmDataContract]
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class AdminAuditTrailCustomField
    {
        public AdminAuditTrailCustomField()
        {
            //Nothing.
        }


        public AdminAuditTrailCustomField(string name, string value)
        {
            m_Name = name;
            m_Value = value;
        }


        /// <summary>
        ///     A unique name that identifies the property.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            // The setter turns null into "", but the constructor and protobuf write m_Name
            // directly, so Name can still be null.
            set { m_Name = value ?? String.Empty; }
        }


        /// <summary>
        ///     An arbitrary string value, possibly multiline.
        ///
        ///     An empty string means in effect the same as null.
        /// </summary>
        public string Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public override string ToString()
        {
            // The brackets and quotes make a null value distinguishable from an empty one. For
            // example, Action="" is shown as [Action]="", while a null value is shown as
            // [Action]=(null).
            return
                (m_Name == null ? "[(null)]" : "[" + m_Name + "]") + "="
                + (m_Value == null ? "(null)" : "\"" + m_Value + "\"");
        }

        [ProtoMember(1)]
        [CmDataMember(MemberName = "Name")]
        private string m_Name;
        [ProtoMember(2)]
        [CmDataMember(MemberName = "Value")]
        private string m_Value;
    }

}//ns
