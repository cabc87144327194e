using System;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.InstrumentMethod.Implementation
{
    /// <summary>
    /// Data of another program (a driver or plug-in) that a method carries as it is, known by the
    /// program's id; the instrument gets it with the method.
    /// </summary>
    [CmDataContract]
    public class PlugInBinaryDataBlock : IMethodDataBlock
    {
        [CmDataMember(MemberName = "ID")]
        private string m_Id;

        [CmDataMember(MemberName = "Data")]
        private byte[] m_Data;

        private PlugInBinaryDataBlock()
        {
        }

        public PlugInBinaryDataBlock(string id, byte[] data)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("A data block needs an id.", nameof(id));
            m_Id = id;
            m_Data = data;
        }

        public string ID
        {
            get { return m_Id; }
        }

        public byte[] Data
        {
            get { return m_Data; }
        }

        public override string ToString()
        {
            return string.Format("{0} ({1} bytes)", m_Id, m_Data == null ? 0 : m_Data.Length);
        }
    }
}
