/*
 * Defines the command that carries a LicenseServerConfigurationChange and its result, which holds
 * no data of its own. The command starts with either a new empty change or the instance passed in,
 * and the Change setter can replace it later.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement.Commands
{
    [CmDataContract]
    class ChangeServerConfigurationCommand : ClientCommandBase
    {
        [CmDataMember(MemberName = "ServerConfigurationChange")]
        LicenseServerConfigurationChange m_Change;

        public ChangeServerConfigurationCommand()
            : base()
        {
            // Gives the parameterless command an empty change rather than null.
            m_Change = new LicenseServerConfigurationChange();
        }

        public ChangeServerConfigurationCommand(LicenseServerConfigurationChange change)
            : base()
        {
            m_Change = change;
        }

        public LicenseServerConfigurationChange Change
        {
            get
            {
                return m_Change;
            }
            set
            {
                m_Change = value;
            }
        }
    }

    [CmDataContract]
    class ChangeServerConfigurationResult : ICmExtensibleDataObject
    {
        public ChangeServerConfigurationResult()
            : base()
        {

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
