/*
 * Pairs a diagnostics request that carries no data with a serializable result that holds the
 * diagnostics text as one string member.
 */
#region Using Directives

using Mivotor.Common.Serialization;
using System.ServiceModel;

#endregion

namespace Mivotor.Chromeleon.Common.LicenseManagement.Commands
{
    [CmDataContract]
    class GetDiagnosticsCommand : ClientCommandBase
    {
        public GetDiagnosticsCommand()
            :base()
        {            
        }
    }

    [CmDataContract]
    class GetDiagnosticsResult : ICmExtensibleDataObject
    {
        /// <summary>
        /// Starts as an empty string, so a result built by the private constructor reports no
        /// diagnostics rather than null. The public constructor and the setter can still store
        /// null.
        /// </summary>
        [CmDataMember(MemberName = "Diagnostics")]
        string m_Diagnostics = string.Empty;

        GetDiagnosticsResult()
        {
        }

        public GetDiagnosticsResult(string diagnostics)
        {
            m_Diagnostics = diagnostics;
        }

        public string Diagnostics
        {
            get { return m_Diagnostics; }
            set { m_Diagnostics = value; }
        }

        #region ICmExtensibleDataObject Members
        public CmExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        #endregion
    }
}
