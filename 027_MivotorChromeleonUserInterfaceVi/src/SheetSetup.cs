using System.ComponentModel;
using System.Xml;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
    /// <summary>
    /// Setup data that is used when creating a sheet from a given worksheet definition.
    /// </summary>
    [CmDataContract(SerializeDataMember = false, SerializeInherit = false)]
    public class SheetSetup : ISetup, INotifyPropertyChanged, ICM6Deserializable, ICmSerializable
    {
        #region Fields

        private SetupCondition m_Condition;
        private bool m_IsActive;
        private string m_Name;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Copies a snapshot of another setup; the copy is read-only afterwards because its setters
        /// ignore the assigned value.
        /// </summary>
        public SheetSetup (ISetup setup)
        {
            m_Condition = setup.Condition;
            m_IsActive = setup.IsActive;
            m_Name = setup.Name;
        }

        /// <summary>
        /// Needed for serialization.
        /// </summary>
        private SheetSetup()
        {
            //Do nothing
        }
        #endregion Constructors

        #region ISetup Members

        /// <summary>
        /// Gets or sets the the conditions of the setup.
        /// </summary>
        public SetupCondition Condition
        {
            get { return m_Condition; }
            // The setter discards the value on purpose, so a stored setup keeps the condition it
            // was created or deserialized with.
            set { }
        }

        /// <summary>
        /// Evaluates the conditions of the setup.
        /// </summary>
        /// <returns><b>True</b> when all conditions apply, otherwise <b>false</b>.</returns>
        public bool Evaluate()
        {
            // Never matches, so this setup is never selected by evaluation.
            return false;
        }

        /// <summary>
        /// Evaluates the conditions of the setup for a given injection.
        /// </summary>
        /// <returns><b>True</b> when all conditions apply for that injection, otherwise <b>false</b>.</returns>
        public bool Evaluate(Data.IInjection injection)
        {
            return false;
        }

        /// <summary>
        /// Gets or sets <b>IsActive</b> state: <b>True</b> if the setup is active
        /// , otherwise <b>False</b>.
        /// </summary>
        public bool IsActive
        {
            get { return m_IsActive; }
            set { }
        }

        /// <summary>
        /// Gets or sets the IsModified state: <b>True</b> when any data of this
        /// setup were changed, otherwise <b>False</b>.
        /// </summary>
        public bool IsModified
        {
            // Always reports unmodified, and assignments are ignored.
            get { return false; }
            set { }
        }

        /// <summary>
        /// Gets the executing mode.
        /// </summary>
        public ExecutionMode Mode
        {
            get { return ExecutionMode.CurrentInjection; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }
        #endregion ISetup Members

        #region ICM6Deserializable Member
        /// <summary>
        /// Legacy XML import goes through CreateSheetSetup, so this deserializer leaves the object
        /// unchanged.
        /// </summary>
        void ICM6Deserializable.ReadXml(XmlNode node)
        {
            //Do nothing we have constructed everything in the CreateSheetSetup
        }
        #endregion ICM6Deserializable Member

        #region Cm6.5 Serialization

        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            source.ReadString("Name", out m_Name, true);
            m_Condition = source.ReadKnownObject<SetupCondition>("Condition", true);
            source.ReadBoolean("IsActive", out m_IsActive, true);
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            target.WriteString("Name", m_Name);
            target.WriteObject("Condition", m_Condition);
            target.WriteBoolean("IsActive", m_IsActive);
        }

        #endregion

        #region INotifyPropertyChange

        /// <summary>
        /// No change notifications are ever raised because the properties cannot change;
        /// subscriptions are discarded.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { }
            remove { }
        }

        #endregion

        #region ImportHelp

        internal static SheetSetup CreateSheetSetup(XmlNode sheetNode)
        {
            // Throws when the node has no SheetName attribute.
            SheetSetup newSetup = new SheetSetup()
            {
                m_Name = sheetNode.Attributes["SheetName"].Value,
                m_IsActive = Cm6Helper.ReadXmlSetupIsActive(sheetNode),
                m_Condition = Cm6Helper.ReadXmlSetupCondition(sheetNode)
            };

            return newSetup;
        }

        #endregion
    }
}
