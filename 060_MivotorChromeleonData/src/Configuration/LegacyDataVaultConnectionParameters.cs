/*
 * Holds the connection settings of a legacy data vault, which it knows only by Name, the one
 * serialized member it adds; its ConnectionAdapter is fixed. Clone calls the protected copy
 * constructor, so the base copy constructor copies the inherited settings and this class copies
 * Name.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Configuration
{
    /// <summary>
    /// Connection settings of a legacy data store: it is known by its name only.
    /// </summary>
    [CmDataContract]
    public class LegacyDataVaultConnectionParameters : DataVaultConnectionParameters
    {
        private string m_Name;

        public LegacyDataVaultConnectionParameters()
        {
        }

        protected LegacyDataVaultConnectionParameters(LegacyDataVaultConnectionParameters parameters)
            : base(parameters)
        {
            m_Name = parameters.Name;
        }

        public override string ConnectionAdapter
        {
            get { return "Chromeleon6Legacy"; }
        }

        [CmDataMember]
        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                // Raises the notification on every set, even when the new value equals the old
                // one.
                OnPropertyChanged("Name");
            }
        }

        public override object Clone()
        {
            return new LegacyDataVaultConnectionParameters(this);
        }
    }
}
