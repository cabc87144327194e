using System;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.InstrumentMethod.Implementation
{
    /// <summary>
    /// The script (program text) of a method of the older data system, kept as a data block of the
    /// method it was imported into.
    /// </summary>
    [CmDataContract]
    public class LegacyMethodScriptData : IMethodDataBlock, ILegacyMethod
    {
        /// <summary>The id of the block in the method data.</summary>
        public const string DataId = "com.mivotor.cm6.script";

        [CmDataMember(MemberName = "Script")]
        private string m_Script;

        private LegacyMethodScriptData()
        {
        }

        public LegacyMethodScriptData(string script)
        {
            m_Script = script;
        }

        public string ID
        {
            get { return DataId; }
        }

        /// <summary>The lines of the program, each ending with a line break.</summary>
        public string Script
        {
            get { return m_Script; }
        }

        /// <summary>Adds the script to the method data, in place of a script it has.</summary>
        public void WriteTo(IMethodData methodData)
        {
            if (methodData == null)
                throw new ArgumentNullException(nameof(methodData));
            methodData.SetData(this);
        }

        public override string ToString()
        {
            return m_Script ?? string.Empty;
        }
    }
}
