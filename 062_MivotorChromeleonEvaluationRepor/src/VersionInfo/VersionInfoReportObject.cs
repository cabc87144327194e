using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Time;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UserData;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.VersionInfo
{
    /// <summary>
    /// A version of a data item in a report: its number and the transaction log entry that created
    /// it (computer, data vault, time, operator and comment).
    /// </summary>
    public class VersionInfoReportObject : ReportObjectBase
    {
        private readonly bool m_HasVersion;
        private readonly int m_Number;
        private readonly ITransactionLogEntry m_CreationLogEntry;

        /// <summary>
        /// A version from the version list of a data item; null when there is none.
        /// </summary>
        public VersionInfoReportObject(IDataItemVersionInfo versionInfo)
        {
            if (versionInfo != null)
            {
                m_HasVersion = true;
                m_Number = versionInfo.Number;
                m_CreationLogEntry = versionInfo.CreationLogEntry;
            }
        }

        /// <summary>
        /// The version a data item stands at; null when there is no item.
        /// </summary>
        public VersionInfoReportObject(IDataItem dataItem)
        {
            if (dataItem != null)
            {
                m_HasVersion = true;
                m_Number = dataItem.VersionNumber;
                m_CreationLogEntry = dataItem.VersionCreationLogEntry;
            }
        }

        public override IReportObjectDescription Description => VersionInfoReportCategory.NeutralInstance;

        /// <summary>
        /// The default value is the version number.
        /// </summary>
        public override ReportValue GetDefaultValue()
        {
            return GetValue(VersionInfoReportCategory.NumberId, null);
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            string varName = ((VersionInfoReportCategory)VersionInfoReportCategory.NeutralInstance).TryGetIdCaseInsensitively(identifier);
            if (!m_HasVersion && varName != null)
                return ReportUtilities.Error(VersionInfoVariableResources.ERR_NO_VERSION_INFO);

            switch (varName)
            {
                case VersionInfoReportCategory.NumberId:
                    return new ReportValue(m_Number);
                case VersionInfoReportCategory.ComputerNameId:
                    return new ReportValue(m_CreationLogEntry?.ClientComputer ?? string.Empty);
                case VersionInfoReportCategory.DataVaultId:
                    return new ReportValue(m_CreationLogEntry?.DataSourceName ?? string.Empty);
                case VersionInfoReportCategory.TimeId:
                    return new ReportValue(new TimeReportObject(m_CreationLogEntry));
                case VersionInfoReportCategory.OperatorId:
                    return new ReportValue(new UserDataReportObject(m_CreationLogEntry?.User));
                case VersionInfoReportCategory.CommentId:
                    return new ReportValue(m_CreationLogEntry?.Comment ?? string.Empty);
                default:
                    return UnknownVariableError(VersionInfoVariableResources.NAME_VERSION_INFO_CATEGORY, identifier);
            }
        }
    }
}
