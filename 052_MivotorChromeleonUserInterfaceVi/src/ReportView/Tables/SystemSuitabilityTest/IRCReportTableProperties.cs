using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    /// <summary>
    /// Properties of the IRC report table.
    /// </summary>
    [CmDataContract]
    internal class IRCReportTableProperties
        : ICmExtensibleDataObject, ICmFormattedSerializable
    {
        /// <summary>
        /// "CasesTypesToShow" is the stored member name. Renaming it stops saved tables from
        /// restoring their filter. The default is SSTCases.
        /// </summary>
        [CmDataMember(MemberName = "CasesTypesToShow")]
        EnumSerializationAdapter<IRCCaseTypesToShowEnum> m_caseTypesToShow =
            new EnumSerializationAdapter<IRCCaseTypesToShowEnum>(IRCCaseTypesToShowEnum.SSTCases);

        /// <summary>
        /// The setter raises Changed, which IRCReportTable handles by re-rendering.
        /// </summary>
        public IRCCaseTypesToShowEnum CaseTypesToShow
        {
            get
            {
                return m_caseTypesToShow.Value;
            }
            set
            {
                if (!((object)m_caseTypesToShow).Equals(value))
                {
                    m_caseTypesToShow.Value = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// UnknownEnumValue selects no cases in the table and no radio button on the page.
        /// </summary>
        public enum IRCCaseTypesToShowEnum
        {
            SSTCases,
            UnconditionalCases,
            AllCases,
            UnknownEnumValue,
        }

        #region Change notification

        /// <summary>
        /// This event is raised when any of this type's properties change.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// This method raises the <see cref="Changed"/> event. You typically do not call this
        /// method directly, but use one of the commands of <see cref="IRCReportTableCommands"/>.
        /// However, because of the very generic nature of such commands,
        /// one sometimes needs to call this method to inform the change mechanism
        /// that something has changed.
        /// </summary>
        /// <remarks>The implementation of this method is thread-safe.</remarks>
        private void OnChanged()
        {
            // The local copy keeps a handler removed between the check and the call from turning
            // into a null call.
            var handler = Changed;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        #endregion

        #region ICmSerializable Implementations

        CmExtensionDataObject Mivotor.Common.Serialization.ICmExtensibleDataObject.ExtensionData
        {
            get;
            set;
        }

        /// <summary>
        /// Writes the enum member name as it is, not a localized text.
        /// </summary>
        void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CaseTypesToShow_DisplayName,
                                 CaseTypesToShow.ToString());
        }

        #endregion
    }
}
