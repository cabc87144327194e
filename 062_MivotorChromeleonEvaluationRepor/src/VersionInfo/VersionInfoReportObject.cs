using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UserData;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.VersionInfo
{
    /// <summary>
    /// The version of a data item: its number, and the computer, data vault, time, operator and comment of the
    /// transaction that created it.
    /// </summary>
    public class VersionInfoReportObject : ReportObjectBase
    {
        private readonly IDataItem m_DataItem;

        public VersionInfoReportObject(IDataItem dataItem)
        {
            m_DataItem = dataItem;
        }

        public override IReportObjectDescription Description
        {
            get { return VersionInfoReportCategory.NeutralInstance; }
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            string id = Description.GetIdCaseInsensitively(identifier);
            if (m_DataItem == null)
                return ReportUtilities.Error(global::Mivotor.Chromeleon.Evaluation.ReportCategories.DataItem.DataItemVariableResources.ERR_NO_DATA_ITEM);
            if (id == VersionInfoReportCategory.NumberId)
                return new ReportValue(m_DataItem.VersionNumber);

            ITransactionLogEntry entry = m_DataItem.VersionCreationLogEntry;
            if (entry == null)
                return new ReportValue(ReportUtilities.MissingNumericValueException());
            switch (id)
            {
                case VersionInfoReportCategory.ComputerNameId:
                    return new ReportValue(entry.ClientComputer);
                case VersionInfoReportCategory.DataVaultId:
                    return new ReportValue(entry.DataSourceName);
                case VersionInfoReportCategory.TimeId:
                    return new ReportValue(entry.StartTime);
                case VersionInfoReportCategory.OperatorId:
                    return new ReportValue(new UserDataReportObject(entry.User));
                case VersionInfoReportCategory.CommentId:
                    return new ReportValue(entry.Comment);
            }
            return UnknownVariableError(Description.ObjectName, identifier);
        }
    }
}
